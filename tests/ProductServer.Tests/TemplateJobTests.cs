using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using weldeRel.Data.FolderTemplates;
using weldeRel.GUI;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The client's folder templates: the library manager storing and deleting libraries and
    /// templates, the templates a cabinet offers, applying them to a drawer and taking them away,
    /// and removing a cabinet's empty drawers.
    /// </summary>
    public class TemplateJobTests : IDisposable
    {
        private const string Folders = "<folders><folder name=\"Invoices\"><folder name=\"Paid\" /></folder></folders>";
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;
        private readonly long _tid;

        public TemplateJobTests()
        {
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            var lid = _server.Store.NextID(ProductServerStore.TemplateLibraryKind);
            _tid = _server.Store.NextID(ProductServerStore.TemplateKind);
            _server.Store.TemplateLibraries.Add(new TemplateLibrary(lid, "Clients", true, new List<Template> { new Template(_tid, "Client", Folders, lid, false, 0) }));
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private AldenoDirectory SaveFolder(AldenoDirectory folder)
        {
            folder.CabinetID = _cabinet.CabinetID;
            using (var client = _server.Client())
            {
                return folder is AldenoDrawer ? client.DocSaveDrawerToDB((AldenoDrawer)folder) : client.DocSaveDirectoryToDB(folder);
            }
        }

        private List<string> Names(long parentID)
        {
            using (var client = _server.Client())
            {
                return client.DocGetChildrenByParent(parentID, true).Directories.Select(d => d.DisplayName).ToList();
            }
        }

        [Fact]
        public void ANewLibraryIsStoredWithItsTemplates()
        {
            var library = new AldenoTemplateLibraryDecorator(new TemplateLibrary(-1, "Suppliers", true, new List<Template> { new Template(-1, "Supplier", Folders, -1, false, 0) }));

            library.SaveToServer(true);

            var stored = AldenoTemplateLibraryDecorator.TemplateLibraries.Single(l => l.DisplayName == "Suppliers");
            Assert.Equal(library.LibraryID, stored.LibraryID);
            Assert.Equal(new[] { "Invoices" }, stored.Templates.Single(t => t.DisplayName == "Supplier").ChildNodes.Select(n => n.DisplayName));
        }

        [Fact]
        public void ATemplateEditedIntoALibraryIsSavedThere()
        {
            var template = new AldenoTemplateModel(new Template(-1, "Supplier", Folders, -1, false, 0), -1);

            // As the template editor adds its templates to the library it reads afresh.
            using (var client = _server.Client())
            {
                template.LibraryID = client.TemplateLibraryGetByID(_server.Store.TemplateLibraries.Single().LID).LID;
            }
            template.SaveToServer();

            Assert.Equal(new[] { "Client", "Supplier" }, AldenoTemplateLibraryDecorator.TemplateLibraries.Single().Templates.Select(t => t.DisplayName));
        }

        [Fact]
        public void AShreddedTemplateLeavesItsLibrary()
        {
            var library = new AldenoTemplateLibTreeViewView(AldenoTemplateLibraryDecorator.TemplateLibraries.Single());

            library.Templates.Single().Shred();

            Assert.Empty(AldenoTemplateLibraryDecorator.TemplateLibraries.Single().Templates);
        }

        [Fact]
        public void AShreddedLibraryIsGone()
        {
            new AldenoTemplateLibTreeViewView(AldenoTemplateLibraryDecorator.TemplateLibraries.Single()).Shred();

            Assert.Empty(AldenoTemplateLibraryDecorator.TemplateLibrariesWithInactive);
        }

        [Fact]
        public void ACabinetOffersTheTemplatesSavedForIt()
        {
            var cabinet = new AldenoCabinetModel(_cabinet);
            cabinet.ActiveTemplates.Add(AldenoTemplateLibraryDecorator.TemplateLibraries.Single().Templates.Single());

            cabinet.SaveActiveTemplateList();

            Assert.Equal(new[] { "Client" }, new AldenoCabinetModel(_cabinet).ActiveTemplates.Select(t => t.DisplayName));
        }

        [Fact]
        public void ApplyingATemplateMakesItsFoldersInTheDrawer()
        {
            var drawer = SaveFolder(new AldenoDrawer { DisplayName = "Acme" });
            var model = new AldenoDrawerModel((AldenoDrawer)drawer);

            model.ApplyTemplates(new List<long> { _tid }, false);

            var invoices = model.FilesAndDirectories.Single();
            Assert.Equal("Invoices", invoices.DisplayName);
            Assert.Equal(new[] { "Paid" }, Names(invoices.DocID));
        }

        [Fact]
        public void AMassApplyMakesTheFoldersInEachDrawerOfTheCabinet()
        {
            var acme = SaveFolder(new AldenoDrawer { DisplayName = "Acme" });
            var bolt = SaveFolder(new AldenoDrawer { DisplayName = "Bolt" });
            _server.Store.CabinetTemplates[_cabinet.CabinetID] = new List<long> { _tid };

            // As the mass apply dialog loads the cabinets' templates, applies them and polls.
            using (var client = _server.Client())
            {
                var tids = client.TemplateGetActiveTemplates(new List<long> { _cabinet.CabinetID })[_cabinet.CabinetID].Select(t => t.TID).ToList();
                var jobCode = client.DocMassApplyTemplates(tids, _cabinet.CabinetID, false, true);
                Assert.Equal(100, client.DocGetMassApplyTemplatesProgress(jobCode));
            }

            Assert.Equal(new[] { "Invoices" }, Names(acme.DocID));
            Assert.Equal(new[] { "Invoices" }, Names(bolt.DocID));
        }

        [Fact]
        public void AMassApplyByDrawerMakesTheFoldersInTheChosenDrawers()
        {
            var acme = SaveFolder(new AldenoDrawer { DisplayName = "Acme" });
            var bolt = SaveFolder(new AldenoDrawer { DisplayName = "Bolt" });

            // As the template wizard applies its templates to the chosen drawers and polls.
            using (var client = _server.Client())
            {
                var jobCode = client.DocMassApplyTemplatesByDrawerID(new List<long> { _tid }, new List<long> { bolt.DocID }, true, true);
                Assert.Equal(100, client.DocGetMassApplyTemplateByDrawerIDsProgress(jobCode));
            }

            Assert.Empty(Names(acme.DocID));
            Assert.Equal(new[] { "Invoices" }, Names(bolt.DocID));
        }

        [Fact]
        public void RemovingATemplateFromADrawerKeepsFoldersThatHoldOthers()
        {
            var drawer = SaveFolder(new AldenoDrawer { DisplayName = "Acme" });
            var invoices = SaveFolder(new AldenoDirectory { ParentID = drawer.DocID, DisplayName = "Invoices" });
            SaveFolder(new AldenoDirectory { ParentID = invoices.DocID, DisplayName = "Paid" });
            SaveFolder(new AldenoDirectory { ParentID = invoices.DocID, DisplayName = "Disputed" });

            new AldenoDrawerModel((AldenoDrawer)drawer).RemoveTemplates(new List<long> { _tid }, false);

            Assert.Equal(new[] { "Disputed" }, Names(invoices.DocID));
        }

        [Fact]
        public void RemovingATemplateFromACabinetTakesItsFoldersFromEveryDrawer()
        {
            var acme = SaveFolder(new AldenoDrawer { DisplayName = "Acme" });
            var bolt = SaveFolder(new AldenoDrawer { DisplayName = "Bolt" });
            foreach (var drawer in new[] { acme, bolt })
            {
                SaveFolder(new AldenoDirectory { ParentID = drawer.DocID, DisplayName = "Invoices" });
            }

            new AldenoCabinetModel(_cabinet).RemoveTemplates(new List<long> { _tid }, true);

            Assert.Empty(Names(acme.DocID));
            Assert.Empty(Names(bolt.DocID));
        }

        [Fact]
        public void RemovingEmptyDrawersKeepsThoseThatHoldFolders()
        {
            var acme = SaveFolder(new AldenoDrawer { DisplayName = "Acme" });
            SaveFolder(new AldenoDrawer { DisplayName = "Empty" });
            SaveFolder(new AldenoDirectory { ParentID = acme.DocID, DisplayName = "Invoices" });

            new AldenoCabinetModel(_cabinet).RemoveEmptyDrawers();

            using (var client = _server.Client())
            {
                Assert.Equal(new[] { "Acme" }, client.DocGetAllDrawersByCabinet(_cabinet.CabinetID, null, true, false).Select(d => d.DisplayName));
            }
        }
    }
}
