using System;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using weldeRel.Settings;
using weldeRel.Util;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// The local settings databases: what UserSettings and ClientSettings save is what a new start
    /// of the program loads.
    /// </summary>
    public class SettingsTests
    {
        public SettingsTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void UserSettingsKeepTheLocalSettingsOnDisk()
        {
            string name = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
            UserSettings.Instance.DefaultUserName = name;
            UserSettings.Instance.AttemptAutoLogin = true;
            UserSettings.Instance.FishbowlUsername = "not kept locally";
            UserSettings.Instance.SaveSettingsToDisk();

            var loaded = new UserSettings();

            Assert.Equal(name, loaded.DefaultUserName);
            Assert.True(loaded.AttemptAutoLogin);
            // Settings that belong to the server copy are not read back from the local file.
            Assert.Equal(string.Empty, loaded.FishbowlUsername);
        }

        [Fact]
        public void ChangingTheTreeLevelsLockLeavesTheCheckOutReminderAsSet()
        {
            var settings = new UserSettings();
            settings.ShowCheckOutReminder = true;

            settings.LockLevelsToDisplay = false;

            Assert.True(settings.ShowCheckOutReminder);
            Assert.False(settings.LockLevelsToDisplay);
        }

        [Fact]
        public void UserSettingsTravelToTheServerAsXml()
        {
            var settings = new UserSettings();
            settings.SpecifiedUser = new weldeRel.Data.AldenoUser { UserID = 12, Name = "ann" };
            settings.FishbowlUsername = "fb user";
            settings.ShareFileAccessToken = new aldenoShareFileApi.Classes.AccessTokensModel { AccessToken = "token-1" };

            var copy = new UserSettings();
            copy.CacheDisabled = true;
            copy.PopulateFromXML(settings.ToXML());

            Assert.Equal(12, copy.SpecifiedUser.UserID);
            Assert.Equal("fb user", copy.FishbowlUsername);
            Assert.Equal("token-1", copy.ShareFileAccessToken.AccessToken);
        }

        [Fact]
        public void ClientSettingsAreSavedAndLoadedAgain()
        {
            int pause = new Random().Next(100, 10000);
            ClientSettings.Instance.PauseSmallTime = pause;
            ClientSettings.Instance.DoPauseSmall = true;

            // A second instance reads the database as the next start of the program does.
            var loaded = (ClientSettings)Activator.CreateInstance(typeof(ClientSettings), true);

            Assert.Equal(pause, loaded.PauseSmallTime);
            Assert.True(loaded.DoPauseSmall);
            Assert.Equal("16.3.215", loaded.ClientVersion);
        }

        [Fact]
        public void ADatabaseCopiedInChunksKeepsEveryRowAndColumn()
        {
            string from = Path.Combine(Path.GetTempPath(), "copy" + Guid.NewGuid().ToString("N"));
            string to = Path.Combine(Path.GetTempPath(), "copy" + Guid.NewGuid().ToString("N"));
            SQLiteSharedDAO.CreateDBAndTables(from, false, true, "Data", "Items", "ID INTEGER, Amount REAL, Name TEXT");
            SQLiteSharedDAO.CreateDBAndTables(to, false, true, "Data", "Items", "ID INTEGER, Amount REAL, Name TEXT");
            using (var con = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString("Data", true, from)))
            {
                con.Open();
                using (var trans = con.BeginTransaction())
                {
                    var insert = new SQLiteCommand("INSERT INTO Items VALUES (@id, 2.5, 'item')", con, trans);
                    var id = insert.Parameters.Add("@id", System.Data.DbType.Int64);
                    // One row more than a chunk, so the copy takes two chunks.
                    for (int i = 0; i <= 100000; i++)
                    {
                        id.Value = i;
                        insert.ExecuteNonQuery();
                    }
                    trans.Commit();
                }
            }

            SQLiteSharedDAO.SetDbTables(to, "Data", (limit, offset) => SQLiteSharedDAO.GetDbTables(from, "Data", true, limit, offset));

            using (var con = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString("Data", true, to)))
            {
                con.Open();
                Assert.Equal(100001L, new SQLiteCommand("SELECT COUNT(*) FROM Items", con).ExecuteScalar());
                Assert.Equal(2.5, new SQLiteCommand("SELECT Amount FROM Items WHERE ID = 7", con).ExecuteScalar());
                Assert.Equal("item", new SQLiteCommand("SELECT Name FROM Items WHERE ID = 7", con).ExecuteScalar());
            }
        }
    
        [Fact]
        public void AFileWithoutAPasswordGetsOneOnFirstUse()
        {
            string dir = Path.Combine(Path.GetTempPath(), "settings" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var plain = new SQLiteConnection("Data Source=" + Path.Combine(dir, "Old.edb")))
            {
                plain.Open();
                new SQLiteCommand("CREATE TABLE Kept (Value TEXT); INSERT INTO Kept VALUES ('old value')", plain).ExecuteNonQuery();
            }

            using (var protectedFile = new SQLiteConnection(SQLiteSharedDAO.CreateSQLiteConnectionString(dir, "Old")))
            {
                protectedFile.Open();
                Assert.Equal("old value", new SQLiteCommand("SELECT Value FROM Kept", protectedFile).ExecuteScalar());
            }
            using (var plain = new SQLiteConnection("Data Source=" + Path.Combine(dir, "Old.edb")))
            {
                plain.Open();
                Assert.Throws<SQLiteException>(() => new SQLiteCommand("SELECT Value FROM Kept", plain).ExecuteScalar());
            }
        }
    }
}
