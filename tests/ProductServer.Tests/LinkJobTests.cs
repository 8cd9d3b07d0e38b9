using System;
using System.Collections.Generic;
using System.Linq;
using e4Classes;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The server lookups of the integration jobs the client runs without a licence key: the
    /// legacy API's open-drawer command and the Fishbowl data panel's profiles.
    /// </summary>
    public class LinkJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();

        public LinkJobTests()
        {
            _server.MakeMostRecentServer();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ALegacyOpenDrawerCommandFindsTheNamedDrawerOfTheNamedCabinet()
        {
            var cabinet = _server.Store.AddCabinet("Accounts");
            _server.SignInAsRoot();
            var command = new OpenDrawerCommand("<OpenDrawer update=\"true\"><CabinetName>accounts</CabinetName><DrawerName>Acme</DrawerName></OpenDrawer>");

            // As winMainWindow.HandleOpenDrawerCommand, with the command the client API parsed.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var acme = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = cabinet.CabinetID, DisplayName = "Acme", ProfileID = -1 });
                var response = client.DocGetDrawerFromLegacyApiCommand(command);

                Assert.True(string.IsNullOrEmpty(response.ErrorMessage));
                Assert.Equal(cabinet.CabinetID, response.OpenDrawer.CUID);
                Assert.True(response.OpenDrawer.UpdateIfExists);
                Assert.Equal(acme.DocID, response.Drawer.DocID);
            }
        }

        [Fact]
        public void TheFishbowlDataPanelGetsTheFishbowlProfileByName()
        {
            var customer = _server.Store.SaveProfile(new AldenoProfile
            {
                DisplayName = "FishbowlCustomer",
                Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Name" } }
            });
            _server.SignInAsRoot();

            // As UserControlFishbowlGetData.GetProfile for a customer got from Fishbowl.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var profile = client.DocGetFishbowlProfile("FishbowlCustomer");

                Assert.Equal(customer.ProfileID, profile.ProfileID);
                Assert.Equal(new[] { "Name" }, profile.Attributes.Select(a => a.DisplayName));
            }
        }
    }
}
