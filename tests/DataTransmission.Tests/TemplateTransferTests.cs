using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BusinessLogic.Account;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Enums;
using BusinessLogic.Folder;
using BusinessLogic.Profile;
using BusinessLogic.Tests;
using DataAccess.AccessClasses;
using DataAccess.EntityModel;
using DataTransmission.Exceptions;
using ExpressApiClient.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DataTransmission.Tests
{
    /// <summary>
    /// A new template store, and an express sign-in with the managers set up the way ZonalOCR's
    /// DataService sets them up: account "Acme" (node 1), cabinet "Legal" (10), drawer
    /// "Invoices 2024" (20), profile "Invoice" (300) with Customer (301) and Total (302).
    /// </summary>
    public class SignedInStore : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "DataTransmission.Tests." + Guid.NewGuid().ToString("N"));
        public readonly ExpressSession Session;

        public SignedInStore()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            // The store is opened first: under Mono, System.Web (which the express client uses
            // for query strings) swaps the configuration system and hides the connection string.
            using (var access = new FormAccess())
            {
                access.GetAllForms();
            }
            Session = new ExpressSession();
            AccountAccessorManager.GetInstance(LoginMode.Utopia);
            CabinetAccessorManager.GetInstance(LoginMode.Utopia);
            DrawerAccessorManager.GetInstance(LoginMode.Utopia);
            FolderAccessorManager.GetInstance(LoginMode.Utopia);
            ProfileAccessorManager.GetInstance(LoginMode.Utopia);
        }

        public void Dispose()
        {
            Session.Dispose();
            Directory.Delete(Folder, true);
        }
    }

    public class TemplateTransferTests : IClassFixture<SignedInStore>
    {
        private readonly SignedInStore store;
        private static readonly char Sep = Path.DirectorySeparatorChar;

        public TemplateTransferTests(SignedInStore store)
        {
            this.store = store;
        }

        /// <summary>Saves a routed template and exports it; returns the exported JSON.</summary>
        private JArray SaveAndExport(string name)
        {
            string file = Path.Combine(store.Folder, name + ".json");
            using (var access = new FormAccess())
            {
                var form = new Form(true) { Name = name, ProfileId = 300, CheckedAutomatedRouting = true };
                var customer = new Field { Name = "Customer", PageNumber = 1, X = 10, Y = 20, Width = 200, Height = 30 };
                form.Fields.Add(customer);
                form.Fields.Add(new Field { Name = "Total", PageNumber = 1 });
                form.TemplateImages.Add(new TemplateImage { Image = new byte[] { 1, 2, 3 }, ImageExtension = ".png", ImageName = "page1" });
                form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Account, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = 1, Name = "Acme" });
                form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Cabinet, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = 10 });
                form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Drawer, ActionTypeId = (int)ActionType.ExactLocation, AldenoRouteId = 20 });
                var folder = new Route { RouteTypeId = (int)RouteType.Folder, ActionTypeId = (int)ActionType.Find, SearchMethodId = (int)SearchMethod.ByProfileFields, ProfileId = 300, Index = 1 };
                folder.RouteFields.Add(new RouteField { Field = customer, AttributeId = 301 });
                form.Routes.Add(folder);
                form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Store });
                form.Routes.Add(new Route { RouteTypeId = (int)RouteType.Default, IsEnabled = true, Path = "Acme" + Sep + "Legal" + Sep + "Invoices 2024" });
                access.SaveForm(form);
            }
            using (var access = new FormAccess())
            {
                ExportManager.Export(new[] { access.GetForm(name) }, file);
            }
            return JArray.Parse(File.ReadAllText(file));
        }

        private static JObject RouteOf(JToken form, RouteType type)
        {
            return (JObject)form["Routes"].Single(r => (int)r["RouteTypeId"] == (int)type);
        }

        private IEnumerable<ImportFormResult> Import(JArray exported, string name)
        {
            string file = Path.Combine(store.Folder, name + ".imported.json");
            File.WriteAllText(file, exported.ToString());
            return ImportManager.Import(file);
        }

        [Fact]
        public void ExportWritesNames_ImportResolvesThemToThisSystemsIds()
        {
            JArray exported = SaveAndExport("Invoice");
            var form = exported.Single();
            Assert.Equal("Invoice", (string)form["ProfileName"]);
            Assert.Equal("Legal", (string)RouteOf(form, RouteType.Cabinet)["Name"]);
            Assert.Equal("Invoices 2024", (string)RouteOf(form, RouteType.Drawer)["Name"]);
            var routeField = RouteOf(form, RouteType.Folder)["RouteFields"].Single();
            Assert.Equal(new[] { "Customer", "Customer" }, new[] { (string)routeField["FieldName"], (string)routeField["AttributeName"] });
            Assert.Equal("Invoice", (string)RouteOf(form, RouteType.Folder)["ProfileName"]);

            // Ids another system would not share: the import must find them again by name.
            RouteOf(form, RouteType.Drawer)["AldenoRouteId"] = 0;
            RouteOf(form, RouteType.Default)["AldenoRouteId"] = 0;
            var result = Import(exported, "Invoice").Single();

            Assert.Empty(result.Exceptions);
            var imported = result.Form;
            Assert.Equal(new object[] { "Invoice", 300, true }, new object[] { imported.Name, imported.ProfileId, imported.CheckedAutomatedRouting });
            Assert.Equal(new[] { "Customer", "Total" }, imported.Fields.Select(f => f.Name));
            Assert.Equal(new byte[] { 1, 2, 3 }, imported.TemplateImages.Single().Image);
            Func<RouteType, Route> route = type => imported.Routes.Single(r => r.RouteTypeId == (int)type);
            Assert.Equal(new long?[] { 1, 10, 20, 20 }, new[] { route(RouteType.Account).AldenoRouteId, route(RouteType.Cabinet).AldenoRouteId, route(RouteType.Drawer).AldenoRouteId, route(RouteType.Default).AldenoRouteId });
            var folder = route(RouteType.Folder);
            Assert.Equal(300, folder.ProfileId);
            var link = folder.RouteFields.Single();
            Assert.Equal(301, link.AttributeId);
            Assert.Same(link, imported.Fields.Single(f => f.Name == "Customer").RouteFields.Single());

            // ZonalOCR then keeps the imported template in its store.
            imported.Name = "Invoice (imported)";
            using (var access = new FormAccess())
            {
                access.SaveForm(imported);
            }
            using (var access = new FormAccess())
            {
                Assert.Equal(6, access.GetForm("Invoice (imported)").Routes.Count);
            }
        }

        [Fact]
        public void ImportWithADrawerMissingHere_KeepsTheFormAndSwitchesAutomatedRoutingOff()
        {
            JArray exported = SaveAndExport("Receipt");
            RouteOf(exported.Single(), RouteType.Drawer)["Name"] = "Archive 1999";

            var result = Import(exported, "Receipt").Single();

            var error = Assert.IsType<RoutingImportException>(Assert.Single(result.Exceptions));
            Assert.Equal("Drawer Archive 1999 is not found", error.Message);
            Assert.False(result.Form.CheckedAutomatedRouting);
            var kept = result.Form.Routes.Single(r => r.RouteTypeId == (int)RouteType.Drawer);
            Assert.Null(kept.AldenoRouteId);
            Assert.Equal(20, result.Form.Routes.Single(r => r.RouteTypeId == (int)RouteType.Default).AldenoRouteId);
        }

        [Fact]
        public void ImportFromAnotherSystem_LooksTheDrawerUpInThisSystemsCabinet()
        {
            JArray exported = SaveAndExport("Order");
            // The exporting system numbered its cabinet and drawer differently.
            RouteOf(exported.Single(), RouteType.Cabinet)["AldenoRouteId"] = 77;
            RouteOf(exported.Single(), RouteType.Drawer)["AldenoRouteId"] = 78;

            var result = Import(exported, "Order").Single();

            Assert.Empty(result.Exceptions);
            Assert.Equal(20, result.Form.Routes.Single(r => r.RouteTypeId == (int)RouteType.Drawer).AldenoRouteId);
        }
    }
}
