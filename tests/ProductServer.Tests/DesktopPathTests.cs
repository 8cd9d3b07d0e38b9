using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessLogic;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Enums;
using BusinessLogic.File;
using BusinessLogic.Folder;
using BusinessLogic.Login;
using BusinessLogic.Profile;
using DataAccess.EntityModel;
using DataTransmission;
using Newtonsoft.Json.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Settings;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The desktop path of BusinessLogic against the server: sign in, browse and create drawers
    /// and folders, profiles, storing a file, and exporting and importing a template.
    /// </summary>
    public class DesktopPathTests : IDisposable
    {
        private const string Address = "127.0.0.1";
        private readonly TestServer _server = new TestServer();
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "ProductServer.Tests." + Guid.NewGuid().ToString("N"));

        public DesktopPathTests()
        {
            Directory.CreateDirectory(_directory);
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_directory, true);
        }

        /// <summary>
        /// Signs in as the ZonalOCR log-in does on the desktop path.
        /// </summary>
        private void SignIn()
        {
            var result = DesktopLoginManager.Login("root", TestServer.RootPassword, Address, _server.Port);
            Assert.Equal(LogInResultStatus.OK, result.Result);
            AldenoUser.Current.UserID = result.UserID;
            ServerConnection.Address = Address;
            ServerConnection.Port = _server.Port;
        }

        [Fact]
        public void AUserSignsInWithThePasswordHashAndAWrongPasswordIsRefused()
        {
            Assert.Equal(aldenoSettings.Version, DesktopLoginManager.GetServerVersion(Address, _server.Port));
            Assert.Equal(LogInResultStatus.InvalidPassword, DesktopLoginManager.Login("root", "wrong", Address, _server.Port).Result);

            var result = DesktopLoginManager.Login("root", TestServer.RootPassword, Address, _server.Port);

            Assert.Equal(LogInResultStatus.OK, result.Result);
            // Root is in the Administrators group, which may administer profiles.
            Assert.True(DesktopLoginManager.UserCanAdminProfiles(result.UserID, Address, _server.Port));
            AldenoUser.Current.UserID = result.UserID;
            DesktopLoginManager.Logout(Address, _server.Port);
            Assert.False(DesktopLoginManager.UserCanAdminProfiles(result.UserID, Address, _server.Port));
        }

        [Fact]
        public void CabinetsAreListedAndDrawersAndFoldersCreatedOnceWithTheirParentsRights()
        {
            var cabinet = _server.Store.AddCabinet("Invoices");
            _server.Store.AddCabinet("Receipts");
            _server.Store.CabinetPermissions[cabinet.CabinetID] = new List<AldenoCabinetPermissions>
            {
                new AldenoCabinetPermissions { UserID = 1, UserCanView = true, UserCanOpen = true, UserCanEdit = true }
            };
            SignIn();

            var cabinets = CabinetAccessorManager.GetInstance(LoginMode.Desktop).GetAvailableCabinets().ToList();
            var drawers = DrawerAccessorManager.GetInstance(LoginMode.Desktop);
            var drawer = drawers.CreateByName(cabinet.CabinetID, "Acme", false, null, null);
            var again = drawers.CreateByName(cabinet.CabinetID, "Acme", false, null, null);
            var folders = FolderAccessorManager.GetInstance(LoginMode.Desktop);
            var folder = folders.CreateByName(drawer.DocID, "2024");

            Assert.Equal(new[] { "Invoices", "Receipts" }, cabinets.Select(c => c.Name));
            Assert.Equal(drawer.DocID, again.DocID);
            Assert.Equal(new[] { "Acme" }, drawers.GetDrawersByCabinetId(cabinet.CabinetID).Select(d => d.DisplayName));
            Assert.Equal(cabinet.CabinetID, folder.CabinetID);
            Assert.Equal(new[] { folder.DocID }, folders.GetDirectoriesByParentDocId(drawer.DocID).Select(d => d.DocID));
            // The drawer takes the cabinet's rights, the folder the drawer's.
            var folderRights = _server.Store.Docs[folder.DocID].AllUserPermissions.Single();
            Assert.Equal(1, folderRights.UserID);
            Assert.True(folderRights.UserCanEdit);
            Assert.False(folderRights.UserCanDelete);
        }

        [Fact]
        public void AProfileIsSavedAndReadBackWithADrawersValues()
        {
            var cabinet = _server.Store.AddCabinet("Invoices");
            SignIn();
            var profiles = ProfileAccessorManager.GetInstance(LoginMode.Desktop);
            var invoice = new AldenoProfile
            {
                DisplayName = "Invoice",
                Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Vendor" }, new AldenoAttribute { DisplayName = "Total", Type = AldenoAttributeType.Number } }
            };

            profiles.SaveProfile(invoice);
            var saved = profiles.GetProfileByName("Invoice");
            saved.Attributes[0].Value = "Acme Ltd";
            var drawer = DrawerAccessorManager.GetInstance(LoginMode.Desktop).CreateByName(cabinet.CabinetID, "Acme", false, null, null);
            using (var client = _server.Client())
            {
                var doc = client.DocGetAldenoDoc(drawer.DocID);
                doc.ProfileID = saved.ProfileID;
                doc.Profile = saved;
                client.DocSaveDrawerToDB((AldenoDrawer)doc);
            }
            var drawerProfile = profiles.GetDocProfile(drawer.DocID);

            Assert.True(invoice.ProfileID > 0);
            Assert.Equal(new[] { "Vendor", "Total" }, saved.Attributes.Select(a => a.DisplayName));
            // The default profile (ProfileID 2) is left out of the list.
            Assert.Equal(new[] { "Invoice" }, profiles.GetAllProfiles().Select(p => p.DisplayName));
            Assert.Equal(new[] { "Acme Ltd", "" }, drawerProfile.Attributes.Select(a => a.Value));
        }

        [Fact]
        public void TheNoProfileProfileIsTheServersDefault()
        {
            SignIn();

            Assert.Equal(2, ProfileAccessorManager.GetInstance(LoginMode.Desktop).GetNoProfile().ProfileID);
        }

        [Fact]
        public void AMissingPathForUnidentifiedFilesIsNotCreated()
        {
            var cabinet = _server.Store.AddCabinet("Legal");
            SignIn();

            Assert.Null(new RoutingManager(LoginMode.Desktop).DefineNotIndetifiedFilesRoute(Path.Combine("Legal", "Scans")));
            Assert.Empty(DrawerAccessorManager.GetInstance(LoginMode.Desktop).GetDrawersByCabinetId(cabinet.CabinetID));
        }

        [Fact]
        public void AFileIsStoredBesideOneOfTheSameNameOrAsItsNewVersion()
        {
            var cabinet = _server.Store.AddCabinet("Invoices");
            SignIn();
            var drawer = DrawerAccessorManager.GetInstance(LoginMode.Desktop).CreateByName(cabinet.CabinetID, "Acme", false, null, null);
            var folder = FolderAccessorManager.GetInstance(LoginMode.Desktop).CreateByName(drawer.DocID, "2024");
            var path = Path.Combine(_directory, "scan.pdf");
            var files = FileAccessorManager.GetInstance(LoginMode.Desktop);

            File.WriteAllText(path, "first");
            Assert.True(files.StoreFileWithoutDialog(path, null, folder, new StoreFileOptions()));
            File.WriteAllText(path, "second");
            Assert.True(files.StoreFileWithoutDialog(path, null, folder, new StoreFileOptions()));
            File.WriteAllText(path, "third");
            Assert.True(files.StoreFileWithoutDialog(path, null, folder, new StoreFileOptions { StoreAsNewVersion = true }));

            var stored = FolderAccessorManager.GetInstance(LoginMode.Desktop).GetFilesByFolderDocId(folder.DocID);
            Assert.Equal(new[] { "scan(1).pdf", "scan.pdf" }, stored.Select(f => f.DisplayName).OrderBy(n => n));
            using (var client = _server.Client())
            {
                var file = (AldenoFile)stored.Single(f => f.DisplayName == "scan.pdf");
                var contents = client.DocGetFile(new AldenoFileMessage(_server.Port, file, AldenoUser.Current.UserID));
                Assert.Equal("third", new StreamReader(contents.Stream).ReadToEnd());
            }
            Assert.Equal(2, _server.Store.FileVersions[stored.Single(f => f.DisplayName == "scan.pdf").DocID].Count);
        }

        [Fact]
        public void ATemplateRoutedToADrawerIsExportedWithItsNameAndImportedBackToItsDrawer()
        {
            var cabinet = _server.Store.AddCabinet("Legal");
            var receipt = _server.Store.SaveProfile(new AldenoProfile { DisplayName = "Receipt", Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Total" } } });
            var invoice = _server.Store.SaveProfile(new AldenoProfile { DisplayName = "Invoice", Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Customer" } } });
            SignIn();
            CabinetAccessorManager.GetInstance(LoginMode.Desktop);
            ProfileAccessorManager.GetInstance(LoginMode.Desktop);
            var drawer = DrawerAccessorManager.GetInstance(LoginMode.Desktop).CreateByName(cabinet.CabinetID, "Invoices 2024", false, null, null);
            var form = new Form(true) { Name = "Invoice", ProfileId = (int)invoice.ProfileID, CheckedAutomatedRouting = true };
            form.Fields.Add(new Field { Name = "Customer" });
            form.Fields.Add(new Field { Name = "Total" });
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Cabinet, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = cabinet.CabinetID });
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Drawer, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = drawer.DocID });
            var path = Path.Combine(_directory, "templates.json");

            ExportManager.Export(new[] { form }, path);
            var exported = JArray.Parse(File.ReadAllText(path));
            var drawerRoute = exported.Single()["Routes"].Single(r => (int)r["RouteTypeId"] == (int)RouteType.Drawer);
            Assert.Equal("Invoices 2024", (string)drawerRoute["Name"]);
            // An id another server would not share: the import finds the drawer again by name.
            drawerRoute["AldenoRouteId"] = 0;
            File.WriteAllText(path, exported.ToString());
            var imported = ImportManager.Import(path).Single();

            Assert.Empty(imported.Exceptions);
            Assert.Equal(drawer.DocID, imported.Form.Routes.Single(r => r.RouteTypeId == (int)RouteType.Drawer).AldenoRouteId);
            // The field the profile lacks is given the server's attribute of that name.
            Assert.Equal(new[] { invoice.Attributes[0].AttributeID, receipt.Attributes[0].AttributeID }, _server.Store.Profiles[invoice.ProfileID].Attributes.Select(a => a.AttributeID));
        }
    }
}
