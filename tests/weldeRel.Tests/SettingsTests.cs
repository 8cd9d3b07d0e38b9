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
    }
}
