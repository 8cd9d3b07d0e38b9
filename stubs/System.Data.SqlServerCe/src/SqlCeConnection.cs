// Stand-in for System.Data.SqlServerCe.SqlCeConnection (SQL Server Compact 4.0), which NuGet does not serve here:
// it takes the SQL CE connection string and opens the same file as a SQLite database.
using System.Data.Common;
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        internal readonly SQLiteConnection Inner = new SQLiteConnection();
        private string connectionString = String.Empty;

        public SqlCeConnection()
        {
            Inner.StateChange += (sender, e) => OnStateChange(e);
        }

        public SqlCeConnection(string connectionString) : this()
        {
            ConnectionString = connectionString;
        }

        /// <summary>The database file named by "Data Source", with |DataDirectory| expanded.</summary>
        internal string FilePath { get; private set; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? String.Empty;
                FilePath = GetFilePath(connectionString);
                // Like SQL CE, opening a file that does not exist fails (SqlCeEngine.CreateDatabase makes one);
                // foreign keys are enforced as SQL CE does. Other SQL CE keywords have no SQLite meaning.
                Inner.ConnectionString = new SQLiteConnectionStringBuilder { DataSource = FilePath, FailIfMissing = true, ForeignKeys = true }.ToString();
            }
        }

        internal static string GetFilePath(string sqlCeConnectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = sqlCeConnectionString };
            object value;
            string path = builder.TryGetValue("Data Source", out value) ? (string)value : String.Empty;
            const string dataDirectory = "|DataDirectory|";
            if (path.StartsWith(dataDirectory, StringComparison.OrdinalIgnoreCase))
                path = Path.Combine(AppDomain.CurrentDomain.GetData("DataDirectory") as string ?? AppDomain.CurrentDomain.BaseDirectory,
                                    path.Substring(dataDirectory.Length).TrimStart('\\', '/'));
            // SQL CE paths are Windows paths; the native SQLite engine needs this system's separator.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public override string Database => String.Empty;

        public override string DataSource => FilePath;

        public override string ServerVersion => SQLiteConnection.SQLiteVersion;

        public override ConnectionState State => Inner.State;

        public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);

        public override void Open() => Inner.Open();

        public override void Close() => Inner.Close();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) =>
            new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));

        protected override DbCommand CreateDbCommand() => new SqlCeCommand { Connection = this };

        protected override DbProviderFactory DbProviderFactory => SqlCeProviderFactory.Instance;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
