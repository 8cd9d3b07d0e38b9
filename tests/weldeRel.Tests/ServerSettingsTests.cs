using System.Collections.Generic;
using weldeRel.Data;
using weldeRel.Settings;
using Xunit;

namespace weldeRel.Tests
{
    public class ServerSettingsTests
    {
        [Fact]
        public void SettingsSentToTheServerComeBackTheSame()
        {
            var settings = new ServerSettings(null);
            settings.LicenseKey = "4123-4567-8901-2345";
            settings.KeyEnabledHIPAACompliance = true;
            settings.TrackUserActionsInAuditLogs = true;
            settings.QuickBooksUserIds = new List<long> { 3, 9 };
            settings.LegacyDrawerAttributeMappings = new Dictionary<long, DrawerField> { { 5, DrawerField.City } };
            settings.SelectedPreviewProvider = AldenoPreviewProvider.CefSharp;

            var received = new ServerSettings(settings.ToXML());

            Assert.Equal("4123456789012345", received.LicenseKeyNoDash);
            Assert.True(received.CanTrackAuditLogs());
            Assert.Equal(new List<long> { 3, 9 }, received.QuickBooksUserIds);
            Assert.Equal(DrawerField.City, received.LegacyDrawerAttributeMappings[5]);
            Assert.Equal(AldenoPreviewProvider.CefSharp, received.SelectedPreviewProvider);
            // Features the server has not stored are off.
            Assert.False(received.KeyEnabledWorkflow);
            Assert.False(received.AutomatedWorkflowAvailable(3));
        }
    }
}
