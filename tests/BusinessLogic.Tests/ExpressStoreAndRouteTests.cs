using System.IO;
using System.Linq;
using BusinessLogic.Enums;
using BusinessLogic.File;
using BusinessLogic.Profile;
using DataAccess.EntityModel;
using ExpressApiClient.Models;
using weldeRel.Data;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// Storing a file and routing a recognised form, in express (Utopia) mode.
    /// </summary>
    [Collection("express")]
    public class ExpressStoreAndRouteTests
    {
        private readonly ExpressSession session;
        private ExpressStandIn Api { get { return session.Api; } }
        private static readonly char Sep = Path.DirectorySeparatorChar;

        public ExpressStoreAndRouteTests(ExpressSession session)
        {
            this.session = session;
        }

        [Fact]
        public void StoreFile_UnderAFreeNameWithItsProfileThenTheBytes()
        {
            Api.AddNode(69, "Post", ExpressNodeType.Cabinet, 1, 501);
            Api.AddNode(70, "Inbox", ExpressNodeType.Drawer, 69, 501);
            Api.AddNode(71, "scan.pdf", ExpressNodeType.File, 70, 501);
            string file = Path.Combine(Path.GetTempPath(), "scan.pdf");
            System.IO.File.WriteAllBytes(file, new byte[] { 37, 80, 68, 70, 1, 2, 3 });
            var profile = ProfileAccessorManager.GetInstance(LoginMode.Utopia).GetProfileById(300);
            profile.Attributes.Single(a => a.DisplayName == "Customer").Value = "Contoso";
            var inbox = new AldenoDrawer { DocID = 70, CabinetID = 69 };

            bool stored = new FileAccessorManager(LoginMode.Utopia).StoreFileWithoutDialog(file, profile, inbox, new StoreFileOptions());

            Assert.True(stored);
            var node = Api.ChildrenOf(70).Single(n => n.id != "71");
            Assert.Equal(new object[] { "scan(1).pdf", ExpressNodeType.File, "pdf" }, new object[] { node.name, node.systemType, node.fileInfo.fileExtension });
            long id = long.Parse(node.id);
            Assert.Equal(300, Api.NodeProfiles[id].profileID);
            Assert.Equal("Contoso", Api.NodeProfiles[id].profileItems.Single(i => i.name == "Customer").value);
            Assert.Equal(System.IO.File.ReadAllBytes(file), Api.Uploads[id].ToArray());
            Assert.Contains(Api.Server.Requests, r => r.Path == "/api/FileUpload" && r.Query["complete"] == "True" && r.Query["index"] == "7");
            System.IO.File.Delete(file);
        }

        [Fact]
        public void StoreFile_AsNewVersion_UploadsToTheExistingNode()
        {
            Api.AddNode(72, "Versions", ExpressNodeType.Drawer, 69, 501);
            Api.AddNode(73, "report.pdf", ExpressNodeType.File, 72, 501);
            string file = Path.Combine(Path.GetTempPath(), "report.pdf");
            System.IO.File.WriteAllBytes(file, new byte[] { 9, 8, 7 });

            bool stored = new FileAccessorManager(LoginMode.Utopia).StoreFileWithoutDialog(file, null, new AldenoDrawer { DocID = 72, CabinetID = 69 }, new StoreFileOptions { StoreAsNewVersion = true });

            Assert.True(stored);
            Assert.Equal("73", Api.ChildrenOf(72).Single().id);
            Assert.Equal(new byte[] { 9, 8, 7 }, Api.Uploads[73].ToArray());
            System.IO.File.Delete(file);
        }

        /// <summary>
        /// Account, cabinet by exact location, drawer found by a form field (created from
        /// %Customer% when missing), a folder created under it, then store and default routes.
        /// </summary>
        private static Form RoutedForm(long cabinetId)
        {
            var form = new Form { Name = "Invoice", ProfileId = 300 };
            var customer = new Field { Id = 1, Name = "Customer", OcrText = "Contoso" };
            form.Fields.Add(customer);
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Account, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = 1 });
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Cabinet, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = cabinetId });
            var drawer = new Route { RouteTypeId = (int)RouteType.Drawer, ActionTypeId = (int)ActionType.Find, SearchMethodId = (int)SearchMethod.ByFormFields, CreateNonExistent = true, DefaultName = "%Customer%" };
            drawer.RouteFields.Add(new RouteField { FieldId = 1, Field = customer });
            form.Routes.Add(drawer);
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Folder, ActionTypeId = (int)ActionType.Create, Name = "2024", Index = 1 });
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Store });
            form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Default, IsEnabled = true, Path = "Acme" + Sep + "Legal" + Sep + "Invoices 2024" });
            return form;
        }

        [Fact]
        public void Route_RecognisedFormReachesItsDrawerAndFolder()
        {
            Api.AddNode(80, "Suppliers", ExpressNodeType.Cabinet, 1, 501);

            AldenoDoc target;
            bool routed = new RoutingManager(LoginMode.Utopia).GetRoute(RoutedForm(80), out target);

            Assert.True(routed);
            var folder = Api.Nodes[target.DocID];
            var drawer = Api.Nodes[long.Parse(folder.parentID)];
            Assert.Equal(new[] { "2024", "Contoso" }, new[] { folder.name, drawer.name });
            Assert.Equal(new object[] { ExpressNodeType.Folder, ExpressNodeType.Drawer, "80" }, new object[] { folder.systemType, drawer.systemType, drawer.parentID });
        }

        [Fact]
        public void Route_ACabinetRouteThatCreatesMakesTheCabinetByName()
        {
            var form = RoutedForm(0);
            var cabinetRoute = form.Routes.Single(r => r.RouteTypeId == (int)RouteType.Cabinet);
            cabinetRoute.ActionTypeId = (int)ActionType.Create;
            cabinetRoute.AldenoRouteId = null;
            cabinetRoute.Name = "Vendors";

            AldenoDoc target;
            bool routed = new RoutingManager(LoginMode.Utopia).GetRoute(form, out target);

            Assert.True(routed);
            var drawer = Api.Nodes[long.Parse(Api.Nodes[target.DocID].parentID)];
            var cabinet = Api.Nodes[long.Parse(drawer.parentID)];
            Assert.Equal(new object[] { "Vendors", ExpressNodeType.Cabinet }, new object[] { cabinet.name, cabinet.systemType });
        }

        [Fact]
        public void Route_AMissingCabinetFallsBackToTheDefaultPath()
        {
            AldenoDoc target;
            bool routed = new RoutingManager(LoginMode.Utopia).GetRoute(RoutedForm(999), out target);

            Assert.True(routed);
            Assert.Equal(20, target.DocID);
        }
    }
}
