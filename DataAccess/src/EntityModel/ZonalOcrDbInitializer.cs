using System.Data.Entity;
using System.Data.SqlServerCe;

namespace DataAccess.EntityModel {

    /// <summary>
    /// Makes the store when its file does not exist yet: an empty database file, then the tables of
    /// the ZonalOcrDb model at the current schema version (the one UpdateDbTool upgrades to). An
    /// existing store is left as it is.
    /// </summary>
    public class ZonalOcrDbInitializer : IDatabaseInitializer<ZonalOcrDb> {

        private static readonly string[] Schema = {
            @"CREATE TABLE [Forms] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [ProfileId] int NULL, [Name] nvarchar(4000) COLLATE NOCASE NULL,
                [CheckedAutomatedRouting] bit NULL, [IsActive] bit NOT NULL DEFAULT 1, [OcrMode] int NOT NULL DEFAULT 0, [ExcludeFirstPage] bit NOT NULL DEFAULT 0)",
            @"CREATE TABLE [Fields] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [FormId] int NOT NULL REFERENCES [Forms] ([Id]), [ProfileItemId] int NULL,
                [Name] nvarchar(4000) NULL, [X] int NULL, [Y] int NULL, [Width] int NULL, [Height] int NULL, [PageNumber] int NOT NULL,
                [IsTemplateDropOut] bit NOT NULL DEFAULT 1, [Type] int NOT NULL DEFAULT 0, [CharacterSet] int NOT NULL DEFAULT 0,
                [Language] int NOT NULL DEFAULT 0, [FieldType] int NOT NULL DEFAULT 0)",
            @"CREATE TABLE [TemplateImages] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [FormId] int NOT NULL REFERENCES [Forms] ([Id]),
                [Image] image NULL, [ImageExtension] nvarchar(4000) NULL, [ImageName] nvarchar(4000) NULL)",
            @"CREATE TABLE [Logins] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [Username] nvarchar(4000) NULL, [Password] nvarchar(4000) NULL,
                [LastServerAddress] nvarchar(4000) NULL, [LastServerPort] int NOT NULL, [IsManualServer] bit NOT NULL, [AutoLogin] bit NOT NULL)",
            @"CREATE TABLE [Routes] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [FormId] int NOT NULL REFERENCES [Forms] ([Id]), [RouteTypeId] int NOT NULL,
                [ActionTypeId] int NOT NULL, [SearchMethodId] int NULL, [Name] nvarchar(4000) NULL, [Path] nvarchar(4000) NULL, [RecursiveSearch] bit NULL,
                [CreateNonExistent] bit NULL, [DefaultName] nvarchar(4000) NULL, [Index] int NULL, [ProfileId] bigint NULL, [AldenoRouteId] bigint NULL,
                [IsEnabled] bit NOT NULL, [SaveProfileFieldsInDrawer] bit NULL, [IsRenameFileRequired] bit NULL, [RenameTemplate] nvarchar(4000) NULL,
                [StoreAsNewVersion] bit NOT NULL DEFAULT 0, [UpdateProfile] bit NOT NULL DEFAULT 0)",
            @"CREATE TABLE [RouteFields] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [RouteId] int NOT NULL REFERENCES [Routes] ([Id]),
                [FieldId] int NOT NULL REFERENCES [Fields] ([Id]), [AttributeId] bigint NULL)",
            @"CREATE TABLE [Configurations] ([Id] INTEGER NOT NULL PRIMARY KEY AUTOINCREMENT, [name] nvarchar(4000) COLLATE NOCASE NULL, [value] nvarchar(4000) NULL)"
        };

        public void InitializeDatabase(ZonalOcrDb context) {
            if (context.Database.Exists())
                return;
            using (var engine = new SqlCeEngine(context.Database.Connection.ConnectionString))
                engine.CreateDatabase();
            foreach (string statement in Schema)
                context.Database.ExecuteSqlCommand(statement);
        }
    }
}
