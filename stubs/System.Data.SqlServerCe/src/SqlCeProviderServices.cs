// Stand-in for System.Data.Entity.SqlServerCompact.SqlCeProviderServices (EntityFramework.SqlServerCompact, not served
// here): the Entity Framework provider registered as "System.Data.SqlServerCe.4.0". SQL generation and the provider
// manifest are System.Data.SQLite.EF6's; commands come back as SqlCeCommand for the SqlCeConnection.
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Data.SqlServerCe;
using System.IO;

namespace System.Data.Entity.SqlServerCompact
{
    public sealed class SqlCeProviderServices : DbProviderServices
    {
        private static readonly DbProviderServices SQLite =
            (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices));

        public static SqlCeProviderServices Instance { get; } = new SqlCeProviderServices();

        private SqlCeProviderServices()
        {
        }

        protected override string GetDbProviderManifestToken(DbConnection connection) =>
            SQLite.GetProviderManifestToken(((SqlCeConnection)connection).Inner);

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken) =>
            SQLite.GetProviderManifest(manifestToken);

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree) =>
            CreateCommandDefinition(new SqlCeCommand((SQLiteCommand)SQLite.CreateCommandDefinition(providerManifest, commandTree).CreateCommand()));

        /// <summary>As with SQL CE, the database exists when its file does.</summary>
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection) =>
            File.Exists(((SqlCeConnection)connection).FilePath);
    }
}
