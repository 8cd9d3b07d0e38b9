using System.Collections.Generic;
using System.Linq;
using BusinessLogic.Account;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Enums;
using BusinessLogic.Folder;
using DataAccess.EntityModel;
using ExpressApiClient.Models;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// Accounts, cabinets, drawers and folders through the managers in express (Utopia) mode.
    /// </summary>
    [Collection("express")]
    public class ExpressBrowseTests
    {
        private readonly ExpressSession session;
        private ExpressStandIn Api { get { return session.Api; } }

        public ExpressBrowseTests(ExpressSession session)
        {
            this.session = session;
        }

        private static Form InvoiceForm()
        {
            var form = new Form { Name = "Invoice", ProfileId = 300 };
            form.Fields.Add(new Field { Id = 1, Name = "Customer", OcrText = "Contoso" });
            form.Fields.Add(new Field { Id = 2, Name = "Total", OcrText = "12.50" });
            return form;
        }

        [Fact]
        public void ListsAccountsCabinetsAndDrawers()
        {
            var account = Assert.Single(new AccountAccessorManager(LoginMode.Utopia).GetAccounts());
            Assert.Equal(new object[] { 1L, 501L, "Acme" }, new object[] { account.Id, account.AccountId, account.Name });

            // Other tests add cabinets of their own; only cabinets are listed, never the drawers.
            var cabinets = new CabinetAccessorManager(LoginMode.Utopia).GetAvailableCabinets(account.Id).ToList();
            var cabinet = Assert.Single(cabinets, c => c.Name == "Legal");
            Assert.All(cabinets, c => Assert.Equal(ExpressNodeType.Cabinet, Api.Nodes[c.CabinetID].systemType));

            var drawers = new DrawerAccessorManager(LoginMode.Utopia).GetDrawersByCabinetId(cabinet.CabinetID);
            Assert.Equal(new[] { "Invoices 2024", "Invoices 2025" }, drawers.Select(d => d.DisplayName).OrderBy(n => n));
        }

        [Fact]
        public void DrawerByName_FindsTheOneMatchOrCreatesTheDefault()
        {
            var drawers = new DrawerAccessorManager(LoginMode.Utopia);
            Api.AddNode(40, "Tax", ExpressNodeType.Cabinet, 1, 501);
            Api.AddNode(41, "Tax 2024", ExpressNodeType.Drawer, 40, 501);
            Api.AddNode(42, "Tax 2025", ExpressNodeType.Drawer, 40, 501);

            var found = drawers.GetByName(40, "2025", true, "unused", false, null, null);
            Assert.Equal(42, found.DocID);

            // "Tax" matches two drawers: ambiguous, so nothing is created either.
            Assert.Null(drawers.GetByName(40, "Tax", true, "Tax", false, null, null));

            var created = drawers.GetByName(40, "Receipts", true, "Receipts Contoso", false, null, null);
            var node = Api.Nodes[created.DocID];
            Assert.Equal(new object[] { "Receipts Contoso", ExpressNodeType.Drawer, "40", 501L }, new object[] { node.name, node.systemType, node.parentID, node.accountID });
        }

        [Fact]
        public void DrawerByFormFields_MatchesTheFieldValue()
        {
            Api.AddNode(50, "Customers", ExpressNodeType.Cabinet, 1, 501);
            Api.AddNode(51, "Contoso", ExpressNodeType.Drawer, 50, 501);
            Api.AddNode(52, "Fabrikam", ExpressNodeType.Drawer, 50, 501);

            var doc = new DrawerAccessorManager(LoginMode.Utopia).GetByFields(50, new[] { "Contoso" }, false, null, false, null, null);

            Assert.Equal(51, doc.DocID);
        }

        [Fact]
        public void DrawerByProfileFields_CreatesOneCarryingTheFormValues()
        {
            var drawers = new DrawerAccessorManager(LoginMode.Utopia);
            Api.AddNode(60, "Orders", ExpressNodeType.Cabinet, 1, 501);
            var form = InvoiceForm();
            var customer = new Dictionary<long, string> { { 301, "Fabrikam" } };

            var created = drawers.GetByProfile(60, customer, true, "Fabrikam", true, 300, form);

            // The new drawer takes the form's values in the template profile...
            Assert.Equal(new[] { "Contoso", "12.50" }, Api.NodeProfiles[created.DocID].profileItems.Select(i => i.value));
            // ...and a drawer whose profile holds the searched value is found again.
            Api.SetNodeProfile(created.DocID, session.Invoice, "Fabrikam");
            Assert.Equal(created.DocID, drawers.GetByProfile(60, customer, false, null, false, null, null).DocID);
        }

        [Fact]
        public void FoldersByNameFieldsAndProfile_UnderADrawer()
        {
            Api.AddNode(29, "Mail", ExpressNodeType.Cabinet, 1, 501);
            Api.AddNode(30, "Scans", ExpressNodeType.Drawer, 29, 501);
            Api.AddNode(31, "2024", ExpressNodeType.Folder, 30, 501).hasChildren = true;
            Api.AddNode(32, "Contoso Ltd", ExpressNodeType.Folder, 31, 501);
            var folders = new FolderAccessorManager(LoginMode.Utopia);

            // Recursive search by name goes below the first level.
            Assert.Equal(32, folders.GetByName(30, "Contoso", true, false, null, false, 300, null).DocID);
            Assert.Equal(32, folders.GetByFields(30, new[] { "Contoso" }, true, false, null, false, 300, null).DocID);
            Api.SetNodeProfile(32, session.Invoice, "Contoso");
            Assert.Equal(32, folders.GetByProfile(30, new Dictionary<long, string> { { 301, "Contoso" } }, true, false, null, false, 300, null).DocID);

            var created = folders.CreateByName(31, "Northwind");
            Assert.Equal(new object[] { "Northwind", ExpressNodeType.Folder, "31" }, new object[] { Api.Nodes[created.DocID].name, Api.Nodes[created.DocID].systemType, Api.Nodes[created.DocID].parentID });
            Assert.Equal(created.DocID, folders.GetByPath(30, "2024" + System.IO.Path.DirectorySeparatorChar + "Northwind").DocID);
        }

        [Fact]
        public void FolderByName_RecursiveWithCreate_SearchesEverySubtreeAndCreatesUnderTheParent()
        {
            Api.AddNode(90, "Post", ExpressNodeType.Cabinet, 1, 501);
            Api.AddNode(91, "Letters", ExpressNodeType.Drawer, 90, 501);
            Api.AddNode(92, "Archive", ExpressNodeType.Folder, 91, 501);
            Api.AddNode(93, "Clients", ExpressNodeType.Folder, 91, 501).hasChildren = true;
            Api.AddNode(94, "Tailspin Toys", ExpressNodeType.Folder, 93, 501);
            var folders = new FolderAccessorManager(LoginMode.Utopia);

            Assert.Equal(94, folders.GetByName(91, "Tailspin", true, true, "Inbox", false, 300, null).DocID);
            var created = folders.GetByName(91, "Wingtip", true, true, "Inbox", false, 300, null);
            Assert.Equal(new object[] { "Inbox", "91" }, new object[] { Api.Nodes[created.DocID].name, Api.Nodes[created.DocID].parentID });
        }

        [Fact]
        public void FolderByPath_WithoutCreate_CreatesNothing()
        {
            var sep = System.IO.Path.DirectorySeparatorChar;
            int nodes = Api.Nodes.Count;

            Assert.Null(new FolderAccessorManager(LoginMode.Utopia).GetByPath("Acme" + sep + "Legal" + sep + "Unidentified" + sep + "Scans", false));

            Assert.Equal(nodes, Api.Nodes.Count);
        }
    }
}
