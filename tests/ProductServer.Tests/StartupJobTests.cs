using System;
using System.Collections.Generic;
using System.Linq;
using BusinessLogic.Login;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.FolderTemplates;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// What the main client asks the server for from sign-in until its main window shows the
    /// cabinets, and in its client task loop; and ZonalOCR's sign-in with a Windows account.
    /// </summary>
    public class StartupJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();

        public StartupJobTests()
        {
            _server.MakeMostRecentServer();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void AWindowsSignInIsRefusedAsTheFeatureIsNotEnabled()
        {
            var result = DesktopLoginManager.Login(string.Empty, string.Empty, "127.0.0.1", _server.Port, Guid.NewGuid().ToString());

            Assert.Equal(LogInResultStatus.LoginMethodDisabled, result.Result);
        }

        [Fact]
        public void TheCabinetTreeRefreshGetsTheListedCabinets()
        {
            var accounts = _server.Store.AddCabinet("Accounts");
            var deleted = _server.Store.AddCabinet("Old");
            _server.Store.Cabinets[deleted.CabinetID].DateDeleted = DateTime.Now;
            _server.SignInAsRoot();

            // As the cabinet tree refreshes the cabinets it lists.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var ids = client.CabinetGetList(true, GetCabinetsOption.OpenIfAdmin).Select(c => c.CabinetID).ToList();
                var cabinets = client.CabinetsRetrieve(ids.Concat(new[] { deleted.CabinetID }).ToList()).ToDictionary(c => c.CabinetID, c => c);

                Assert.Equal(new[] { accounts.CabinetID }, cabinets.Keys);
                Assert.Equal("Accounts", cabinets[accounts.CabinetID].Name);
            }
        }

        [Fact]
        public void TheStartLooksAtTheActiveTemplateLibraries()
        {
            _server.Store.TemplateLibraries.Add(new TemplateLibrary(1, "Clients", true, new List<Template> { new Template(1, "Client", "<Template />", 1, false, 0) }));
            _server.Store.TemplateLibraries.Add(new TemplateLibrary(2, "Retired", false));
            _server.SignInAsRoot();

            var libraries = AldenoTemplateLibraryDecorator.TemplateLibraries;

            Assert.Equal(new[] { "Clients" }, libraries.Select(l => l.DisplayName));
            Assert.Single(libraries[0].Library.Templates);
        }
    }
}
