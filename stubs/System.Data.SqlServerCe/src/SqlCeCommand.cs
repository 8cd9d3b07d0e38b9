// Stand-in for System.Data.SqlServerCe.SqlCeCommand (SQL Server Compact 4.0, not served here): runs the command on
// SQLite, translating the few SQL CE forms the product's SQL uses (sp_rename, INFORMATION_SCHEMA, COUNT as int).
using System.Data.Common;
using System.Data.SQLite;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand, ICloneable
    {
        private static readonly Regex Rename = new Regex(@"^\s*sp_rename\s+'([^']+)'\s*,\s*'([^']+)'\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex Tables = new Regex(@"INFORMATION_SCHEMA\.TABLES\b", RegexOptions.IgnoreCase);
        private static readonly Regex Columns = new Regex(@"INFORMATION_SCHEMA\.COLUMNS\b", RegexOptions.IgnoreCase);
        private static readonly Regex Count = new Regex(@"^\s*SELECT\s+COUNT\s*\(", RegexOptions.IgnoreCase);

        private readonly SQLiteCommand inner;
        private SqlCeConnection connection;
        private SqlCeTransaction transaction;
        private string commandText;

        public SqlCeCommand() : this(new SQLiteCommand())
        {
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
        {
            CommandText = commandText;
            Connection = connection;
        }

        internal SqlCeCommand(SQLiteCommand inner)
        {
            this.inner = inner;
            commandText = inner.CommandText;
        }

        /// <summary>SQL CE forms that SQLite lacks, rewritten: a table rename, and the schema views as queries on sqlite_master.</summary>
        internal static string Translate(string sql)
        {
            if (sql == null)
                return null;
            sql = Rename.Replace(sql, "ALTER TABLE [$1] RENAME TO [$2]");
            sql = Tables.Replace(sql, "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type = 'table')");
            return Columns.Replace(sql, "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME FROM sqlite_master m JOIN pragma_table_info(m.name) c WHERE m.type = 'table')");
        }

        public override string CommandText
        {
            get { return commandText; }
            set
            {
                commandText = value;
                inner.CommandText = Translate(value);
            }
        }

        public override int CommandTimeout
        {
            get { return inner.CommandTimeout; }
            set { inner.CommandTimeout = value; }
        }

        public override CommandType CommandType
        {
            get { return inner.CommandType; }
            set { inner.CommandType = value; }
        }

        public override bool DesignTimeVisible
        {
            get { return inner.DesignTimeVisible; }
            set { inner.DesignTimeVisible = value; }
        }

        public override UpdateRowSource UpdatedRowSource
        {
            get { return inner.UpdatedRowSource; }
            set { inner.UpdatedRowSource = value; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set
            {
                connection = (SqlCeConnection)value;
                inner.Connection = connection?.Inner;
            }
        }

        protected override DbParameterCollection DbParameterCollection => inner.Parameters;

        protected override DbTransaction DbTransaction
        {
            get { return transaction; }
            set
            {
                transaction = (SqlCeTransaction)value;
                ((DbCommand)inner).Transaction = transaction?.Inner;
            }
        }

        public override void Cancel() => inner.Cancel();

        protected override DbParameter CreateDbParameter() => inner.CreateParameter();

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => inner.ExecuteReader(behavior);

        public override int ExecuteNonQuery() => inner.ExecuteNonQuery();

        /// <summary>SQLite gives every integer as Int64; SQL CE gives COUNT(*) as Int32.</summary>
        public override object ExecuteScalar()
        {
            object result = inner.ExecuteScalar();
            return result is long && Count.IsMatch(commandText) ? Convert.ToInt32(result) : result;
        }

        public override void Prepare() => inner.Prepare();

        public object Clone() =>
            new SqlCeCommand((SQLiteCommand)inner.Clone()) { commandText = commandText, connection = connection, transaction = transaction };

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
