using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Linq;
using DataAccess.AccessClasses;
using DataAccess.EntityModel;
using UpdateDbTool;
using Xunit;

namespace UpdateDbTool.Tests
{
    /// <summary>
    /// Each test works in a new folder made the working directory: under Mono the common documents folder is
    /// empty, so UpdateDbManager.DbFolder is "ZonalOCR" below it.
    /// </summary>
    public class UpdateDbTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "UpdateDbTool.Tests." + Guid.NewGuid().ToString("N"));
        private readonly string previousDirectory = Directory.GetCurrentDirectory();

        public UpdateDbTests()
        {
            Directory.CreateDirectory(DbFolder);
            Directory.SetCurrentDirectory(root);
        }

        public void Dispose()
        {
            Directory.SetCurrentDirectory(previousDirectory);
            Directory.Delete(root, true);
        }

        private string DbFolder => Path.Combine(root, UpdateDbManager.DbFolder);

        private string ConnectionString => "Data Source=" + Path.Combine(DbFolder, "ZonalOcrDb.sdf");

        private void Execute(params string[] statements)
        {
            using (var conn = new SqlCeConnection(ConnectionString))
            {
                conn.Open();
                foreach (string statement in statements)
                    using (var cmd = new SqlCeCommand(statement, conn))
                        cmd.ExecuteNonQuery();
            }
        }

        private object Scalar(string query)
        {
            using (var conn = new SqlCeConnection(ConnectionString))
            {
                conn.Open();
                using (var cmd = new SqlCeCommand(query, conn))
                    return cmd.ExecuteScalar();
            }
        }

        private void CreateStore(params string[] statements)
        {
            using (var engine = new SqlCeEngine(ConnectionString))
                engine.CreateDatabase();
            Execute(statements);
        }

        [Fact]
        public void ToolUpgradesAStoreMadeByDataAccessAndASecondRunFindsNothingToDo()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", DbFolder);
            int formId;
            using (var access = new FormAccess())
            {
                var form = new Form { Name = "Invoice" };
                form.Fields.Add(new Field { Name = "Total", PageNumber = 1 });
                form.Routes.Add(new Route { Name = "Drawer", RouteTypeId = 1, ActionTypeId = 1 });
                access.SaveForm(form);
                formId = form.Id;
            }
            // Back to the schema before versions 3 to 6.
            Execute("ALTER TABLE [Forms] DROP COLUMN [OcrMode]", "ALTER TABLE [Fields] DROP COLUMN [FieldType]",
                    "ALTER TABLE [Routes] DROP COLUMN [StoreAsNewVersion]", "ALTER TABLE [Routes] DROP COLUMN [UpdateProfile]",
                    "ALTER TABLE [Forms] DROP COLUMN [ExcludeFirstPage]");

            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateDbTool.exe") + "\"")
            {
                WorkingDirectory = root,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process tool = Process.Start(start))
            {
                string output = tool.StandardOutput.ReadToEnd();
                tool.WaitForExit();
                Assert.Contains("Database update finished successfully.", output);
            }

            using (var access = new FormAccess())
            {
                Form form = access.GetForm(formId);
                Assert.Equal((int)ArgusOcrMode.MachinePrint, form.OcrMode);
                Assert.False(form.ExcludeFirstPage);
                Assert.Equal((int)ArgusOCRFieldElementType.OCR_FIELD, form.Fields.Single().FieldType);
                Assert.False(form.Routes.Single().UpdateProfile);
            }

            List<CommandResult> results;
            Assert.True(new UpdateDbManager("1.0.0").Update(out results));
            Assert.Empty(results);
        }

        [Fact]
        public void VersionOneStoreGetsPluralTablesAndTheNewColumns()
        {
            CreateStore("CREATE TABLE [Form] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] nvarchar(4000) NULL)",
                        "CREATE TABLE [Field] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [FormId] int NOT NULL REFERENCES [Form] ([Id]))",
                        "CREATE TABLE [Configuration] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT)",
                        "CREATE TABLE [Login] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT)",
                        "CREATE TABLE [Route] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT, [FormId] int NOT NULL REFERENCES [Form] ([Id]))",
                        "CREATE TABLE [RouteField] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT)",
                        "CREATE TABLE [TemplateImage] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT)",
                        "INSERT INTO [Form] ([Name]) VALUES ('Invoice')",
                        "INSERT INTO [Field] ([FormId]) VALUES (1)");

            Assert.True(UpdateDbUtil.UpdateDb());

            Assert.Equal(true, Scalar("SELECT [IsActive] FROM [Forms] WHERE [Name] = 'Invoice'"));
            Assert.Equal(true, Scalar("SELECT [IsTemplateDropOut] FROM [Fields] WHERE [FormId] = 1"));
            Assert.Equal(7, Scalar("SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME IN ('Forms', 'Fields', 'Configurations', 'Logins', 'Routes', 'RouteFields', 'TemplateImages')"));
        }

        [Fact]
        public void AFailingStepDoesNotStopTheLaterOnesButFailsTheUpdate()
        {
            // Version 2 is in place, but without a Routes table the version 5 columns cannot be added.
            CreateStore("CREATE TABLE [Forms] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT)",
                        "CREATE TABLE [Fields] ([Id] INTEGER PRIMARY KEY AUTOINCREMENT)");

            List<CommandResult> results;
            Assert.False(new UpdateDbManager("1.0.0").Update(out results));

            Assert.Equal(new[] { true, true, false, false, true }, results.Select(r => r.Success));
            Assert.Equal(1, Scalar("SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE [TABLE_NAME] = 'Forms' AND [COLUMN_NAME] = 'ExcludeFirstPage'"));
        }

        [Fact]
        public void MissingStoreFailsAndNoEmptyStoreIsLeft()
        {
            Assert.ThrowsAny<Exception>(() => UpdateDbUtil.UpdateDb());
            Assert.False(File.Exists(Path.Combine(DbFolder, "ZonalOcrDb.sdf")));
        }
    }
}
