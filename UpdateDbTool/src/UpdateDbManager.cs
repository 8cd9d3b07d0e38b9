/*
 * Upgrades the schema of a SQL Server Compact database file kept under the shared documents
 * folder. Construction probes INFORMATION_SCHEMA once per upgrade stage and, for every stage whose
 * marker table or column is absent, appends that stage's statements to the queries list, stages 2
 * through 6 in order. Update then runs the list on one connection, records a CommandResult per
 * statement, hands each to the optional callback, and keeps going after failures. All probes run
 * before any statement executes.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.IO;

namespace UpdateDbTool
{
    public class UpdateDbManager
    {
        #region Constants

        /// <summary>
        /// Stage 2 renames tables to plural names; they are queued ahead of the stage's ALTER
        /// statements because those target the new names.
        /// </summary>
        private const string RenameForms = @"sp_rename 'Form', 'Forms' ";
        private const string RenameFields = @"sp_rename 'Field', 'Fields' ";
        private const string RenameConfigurations = @"sp_rename 'Configuration', 'Configurations' ";
        private const string RenameLogins = @"sp_rename 'Login', 'Logins' ";
        private const string RenameRouteField = @"sp_rename 'RouteField', 'RouteFields' ";
        private const string RenameRoute = @"sp_rename 'Route', 'Routes' ";
        private const string RenameTemplateImage = @"sp_rename 'TemplateImage', 'TemplateImages' ";
        /// <summary>
        /// Each added column is NOT NULL with a DEFAULT, which lets it be added to a table that
        /// already holds rows; existing rows receive the default.
        /// </summary>
        private const string AlterFormsAddIsActive = @"ALTER TABLE [Forms] ADD COLUMN [IsActive] bit NOT NULL DEFAULT 1";
        private const string AlterFieldsAddIsTemplateDropOut = @"ALTER TABLE [Fields] ADD COLUMN [IsTemplateDropOut] bit  NOT NULL DEFAULT 1";
        private const string AlterFieldsAddType = @"ALTER TABLE [Fields] ADD COLUMN  [Type] int  NOT NULL DEFAULT 0";
        private const string AlterFieldsAddCharacterSet = @"ALTER TABLE [Fields] ADD COLUMN  [CharacterSet] int  NOT NULL DEFAULT 0";
        private const string AlterFieldsAddLanguage = @"ALTER TABLE [Fields] ADD COLUMN  [Language] int  NOT NULL DEFAULT 0";
        private const string AlterFormsAddOcrMode = @"ALTER TABLE [Forms] ADD COLUMN [OcrMode] int  NOT NULL DEFAULT 0";
        private const string AlterFieldsAddFieldType = @"ALTER TABLE [Fields] ADD COLUMN  [FieldType] int  NOT NULL DEFAULT 0";
        private const string AlterFormsAddExcludeFirstPage = @"ALTER TABLE [Forms] ADD COLUMN [ExcludeFirstPage] bit NOT NULL DEFAULT 0";
        private const string AlterRoutesAddStoreAsNewVersion = @"ALTER TABLE [Routes] ADD COLUMN [StoreAsNewVersion] bit NOT NULL DEFAULT 0";
        private const string AlterRoutesAddUpdateProfile = @"ALTER TABLE [Routes] ADD COLUMN [UpdateProfile] bit NOT NULL DEFAULT 0";
        /// <summary>
        /// Each probe returns a count of matching schema rows: 0 means the stage is missing and its
        /// statements get queued. Stage 2's marker is the renamed table Forms; later stages look
        /// for a column that stage adds.
        /// </summary>
        private const string CheckVersion2Installed = @"SELECT Count(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'Forms'";
        private const string CheckVersion3Installed = @"SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE [TABLE_NAME] = 'Forms' AND [COLUMN_NAME] = 'OcrMode'";
        private const string CheckVersion4Installed = @"SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE [TABLE_NAME] = 'Fields' AND [COLUMN_NAME] = 'FieldType'";
        private const string CheckVersion5Installed = @"SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE [TABLE_NAME] = 'Routes' AND [COLUMN_NAME] = 'StoreAsNewVersion'";
        private const string CheckVersion6Installed = @"SELECT Count(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE [TABLE_NAME] = 'Forms' AND [COLUMN_NAME] = 'ExcludeFirstPage'";
        private const string Version2 = @"2.0.0";

        #endregion

        #region Fields

        /// <summary>
        /// Optional per-statement callback; stays null with the one-argument constructor, and
        /// Update then reports nothing while it runs.
        /// </summary>
        private Action<CommandResult> PrintResult; 

        #endregion

        #region Properties

        public static string DbFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "ZonalOCR"); }
        }

        /// <summary>
        /// Points at ZonalOcrDb.sdf inside DbFolder and sets the engine's maximum database size to
        /// 2048 (megabytes for SQL Server Compact).
        /// </summary>
        private string ConnectionString
        {
            get { return String.Format(@"data source={0}\ZonalOcrDb.sdf;Max Database Size=2048", DbFolder); }
        }

        /// <summary>
        /// Statements to run, in order; filled only by the constructor and never cleared, so a
        /// second call to Update reruns the same list.
        /// </summary>
        List<string> queries = new List<string>(); 


        #endregion

        #region Constructors

        /// <summary>
        /// Probing happens here, so constructing the manager already opens the database; a missing
        /// or unopenable file throws from the constructor.
        /// </summary>
        public UpdateDbManager(string previousVersion)
        {
            PrepareUpdateQueries(previousVersion);
        }
        public UpdateDbManager(string previousVersion, Action<CommandResult> printResult)
        {
            PrepareUpdateQueries(previousVersion);
            PrintResult = printResult;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Opens a fresh connection per probe and reads the scalar count. An exception while
        /// executing or casting the result returns false, so that stage counts as missing and is
        /// queued; a failure in Open is not caught and propagates. Example: if Forms has an OcrMode
        /// column the count is 1, this returns true and stage 3 is skipped.
        /// </summary>
        private bool CheckVersionInstalled(string checkQuery)
        {
            using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
            {
                try
                {
                    conn.Open();
                    using (SqlCeCommand cmd = new SqlCeCommand(checkQuery, conn))
                    {
                        try
                        {
                            int count = (int)cmd.ExecuteScalar();
                            return count > 0;
                        }
                        catch (Exception exc)
                        {
                            return false;
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Stages are checked independently rather than stopping at the first installed one.
        /// Example: Forms and OcrMode present but FieldType, StoreAsNewVersion and ExcludeFirstPage
        /// absent queues stages 4, 5 and 6 in that order. Because probes see the schema before
        /// anything runs, a database from before stage 2 queues every stage.
        /// </summary>
        private void PrepareUpdateQueries(string previousVersion)
        {
            if(!CheckVersionInstalled(CheckVersion2Installed))
            {
                PrepareUpdateQueriesVersion2();
            }
            if(!CheckVersionInstalled(CheckVersion3Installed))
            {
                PrepareUpdateQueriesVersion3();
            }
            if (!CheckVersionInstalled(CheckVersion4Installed))
            {
                PrepareUpdateQueriesVersion4();
            }
            if (!CheckVersionInstalled(CheckVersion5Installed))
            {
                PrepareUpdateQueriesVersion5();
            }
            if (!CheckVersionInstalled(CheckVersion6Installed))
            {
                PrepareUpdateQueriesVersion6();
            }
        }
        private void PrepareUpdateQueriesVersion2()
        {
            queries.Add(UpdateDbManager.RenameForms);
            queries.Add(UpdateDbManager.RenameConfigurations);
            queries.Add(UpdateDbManager.RenameFields);
            queries.Add(UpdateDbManager.RenameLogins);
            queries.Add(UpdateDbManager.RenameRoute);
            queries.Add(UpdateDbManager.RenameRouteField);
            queries.Add(UpdateDbManager.RenameTemplateImage);
            queries.Add(UpdateDbManager.AlterFormsAddIsActive);
            queries.Add(UpdateDbManager.AlterFieldsAddIsTemplateDropOut);
            queries.Add(UpdateDbManager.AlterFieldsAddType);
            queries.Add(UpdateDbManager.AlterFieldsAddCharacterSet);
            queries.Add(UpdateDbManager.AlterFieldsAddLanguage);
        }
        private void PrepareUpdateQueriesVersion3()
        {
            queries.Add(UpdateDbManager.AlterFormsAddOcrMode);
        }
        private void PrepareUpdateQueriesVersion4()
        {
            queries.Add(UpdateDbManager.AlterFieldsAddFieldType);
        }
        private void PrepareUpdateQueriesVersion5()
        {
            queries.Add(UpdateDbManager.AlterRoutesAddStoreAsNewVersion);
            queries.Add(UpdateDbManager.AlterRoutesAddUpdateProfile);
        }
        private void PrepareUpdateQueriesVersion6()
        {
            queries.Add(UpdateDbManager.AlterFormsAddExcludeFirstPage);
        }

        /// <summary>
        /// Returns true with an empty result list when nothing is queued. Otherwise each
        /// statement's CommandResult is added before it executes, so results line up with queries
        /// one to one. There is no transaction: a failed statement is recorded, the overall result
        /// becomes false, and the loop continues with earlier changes left in place.
        /// </summary>
        public bool Update(out List<CommandResult> commandResults)
        {
            bool success = true;
            commandResults = new List<CommandResult>();

            if(queries.Count==0)
            {
                return true;
            }

            using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
            {
                try
                {
                    // If Open throws, the exception leaves Update with commandResults still empty.
                    conn.Open();
                    foreach(var item in queries)
                    {
                        CommandResult commandResult = new CommandResult() { Command = item };
                        commandResults.Add(commandResult);
                        using (SqlCeCommand cmd = new SqlCeCommand(item, conn))
                        {
                            // Later statements can depend on earlier ones: if RenameForms fails,
                            // the ALTER statements on [Forms] fail too.
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch (Exception exc)
                            {
                                commandResult.Exception = exc;
                                success = false;
                            }
                        }
                        // Called after every statement, whether it succeeded or failed.
                        if(PrintResult!=null)
                        {
                            PrintResult(commandResult);
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return success;
        }
        #endregion
    }
}
