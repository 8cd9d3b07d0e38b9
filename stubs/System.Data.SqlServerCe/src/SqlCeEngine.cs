// Stand-in for System.Data.SqlServerCe.SqlCeEngine (SQL Server Compact 4.0, not served here): creates a new, empty
// database file, here a SQLite one.
using System.Data.SQLite;
using System.IO;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Like SQL CE, refuses to replace an existing database file.</summary>
        public void CreateDatabase()
        {
            string path = SqlCeConnection.GetFilePath(connectionString);
            if (File.Exists(path))
                throw new IOException("The database file already exists: " + path);
            SQLiteConnection.CreateFile(path);
        }

        public void Dispose()
        {
        }
    }
}
