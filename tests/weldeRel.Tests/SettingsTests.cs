using System;
using System.Reflection;
using weldeRel.Settings;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// The local settings databases: what UserSettings and ClientSettings save is what a new start
    /// of the program loads.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// Both settings databases are opened with the product's password. The one SQLite set the
        /// product uses (System.Data.SQLite 1.0.115.5) opens password-protected files only with the
        /// SQLite Encryption Extension licence, which is not here.
        /// </summary>
        private const string NeedsSQLiteEncryption = "Needs a System.Data.SQLite build with database passwords (the settings files are password protected).";

        public SettingsTests()
        {
            TestEnvironment.Init();
        }

        [Fact(Skip = NeedsSQLiteEncryption)]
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

        [Fact(Skip = NeedsSQLiteEncryption)]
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

        [Fact(Skip = NeedsSQLiteEncryption)]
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
    }
}
