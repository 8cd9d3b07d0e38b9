using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.GUI;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The advanced and quick search, saved searches and the workflow's audit entries, through the
    /// client's search model and ServerTasksClient as the main window and its controls use them.
    /// </summary>
    public class SearchJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;
        private readonly AldenoProfile _invoice;

        public SearchJobTests()
        {
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            _invoice = _server.Store.SaveProfile(new AldenoProfile
            {
                DisplayName = "Invoice",
                Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Vendor" } }
            });
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private AldenoDrawer SaveDrawer(AldenoCabinet cabinet, string name, string vendor)
        {
            var profile = _invoice.Clone();
            profile.Attributes[0].Value = vendor;
            using (var client = _server.Client())
            {
                return client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = cabinet.CabinetID, DisplayName = name, ProfileID = profile.ProfileID, Profile = profile });
            }
        }

        /// <summary>
        /// As the main window's search thread runs a search model.
        /// </summary>
        private AldenoDirectoriesAndFiles Run(AldenoSearchModel model)
        {
            using (var client = _server.Client())
            {
                return client.Search(model.Search, model.SearchType, model.IgnoreAttributes);
            }
        }

        [Fact]
        public void AnAdvancedSearchByAProfileValueFindsTheDrawersHoldingIt()
        {
            SaveDrawer(_cabinet, "First", "Acme Ltd");
            SaveDrawer(_cabinet, "Second", "Beta");
            var model = new AldenoSearchModel(SearchTypes.Advanced) { IncludeDrawers = true };
            using (var client = _server.Client())
            {
                model.Profile = client.SearchGetAllProfiles().Single(p => p.DisplayName == "Invoice");
            }
            model.AttributeDecorators[0].Value = "acme";
            model.PrepareSearchValues();

            var found = Run(model);

            Assert.Equal(new[] { "First" }, found.Drawers.Select(d => d.DisplayName));
        }

        [Fact]
        public void AQuickSearchInACabinetFindsTheNamesHoldingTheText()
        {
            SaveDrawer(_cabinet, "Acme", "");
            SaveDrawer(_cabinet, "Beta", "");
            SaveDrawer(_server.Store.AddCabinet("Archive"), "Acme old", "");
            var model = new AldenoSearchModel(SearchTypes.QuickSearch) { TextInAll = "ACME", IgnoreAttributes = true, SelectedCabinet = _cabinet };
            model.PrepareSearchValues();
            model.LoadAllProfileAttributes();

            var found = Run(model);

            Assert.Equal(0, model.Profile.ProfileID);
            Assert.Equal(new[] { "Acme" }, found.Drawers.Select(d => d.DisplayName));
        }

        [Fact]
        public void ASavedSearchIsListedAgainUntilDeleted()
        {
            var model = new AldenoSearchModel(SearchTypes.Advanced) { TextInName = "acme" };
            model.Search.SearchName = "Acme drawers";
            model.SaveSearch();
            var header = new AldenoSavedSearchesHeaderViewView("Saved searches");
            header.LoadChildren();

            Assert.False(model.IsNewSearch);
            var saved = Assert.Single(header.Children);
            Assert.Equal("Acme drawers", saved.DisplayName);
            Assert.Equal("acme", saved.Decorator.TextInName);

            saved.Decorator.DeleteSearch();
            header.LoadChildren();

            Assert.Empty(header.Children);
        }

        [Fact]
        public void WorkflowChangesAreWrittenToTheAuditLog()
        {
            var drawer = SaveDrawer(_cabinet, "Acme", "");
            using (var client = _server.Client())
            {
                // As the workflow editor logs a saved workflow and the workflow wizard a checked-out file.
                client.AuditAddLog(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.aldenoModify, "");
                client.AuditAddDocLog(drawer.DocID, drawer.CabinetID, AldenoAuditLogItem.Workflow, AldenoAuditLogAction.CheckOut, "");
            }

            Assert.Equal(new[] { (long)AldenoAuditLogItem.Workflow + (long)AldenoAuditLogAction.aldenoModify, (long)AldenoAuditLogItem.Workflow + (long)AldenoAuditLogAction.CheckOut },
                _server.Store.AuditLogs.Select(l => l.ItemActionValue));
            Assert.All(_server.Store.AuditLogs, l => Assert.Equal(AldenoUser.Current.UserID, l.UserID));
            Assert.Equal(drawer.DocID, _server.Store.AuditLogs[1].DocID);
        }
    }
}
