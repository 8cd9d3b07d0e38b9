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
