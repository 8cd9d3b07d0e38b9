// Stand-in for System.Data.SqlServerCe.SqlCeTransaction (SQL Server Compact 4.0, not served here): a SQLite transaction
// that names the SqlCeConnection it was begun on.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        internal readonly DbTransaction Inner;
        private readonly SqlCeConnection connection;

        internal SqlCeTransaction(SqlCeConnection connection, DbTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        public override IsolationLevel IsolationLevel => Inner.IsolationLevel;

        protected override DbConnection DbConnection => connection;

        public override void Commit() => Inner.Commit();

        public override void Rollback() => Inner.Rollback();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
