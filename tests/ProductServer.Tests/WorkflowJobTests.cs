using System;
using System.IO;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The workflow jobs the client runs whatever its licence: the main window's minute check and
    /// the workflow area's lists of items, and the alerts the details pane loads for an item.
    /// Assignments and alerts are set in the store, as a licensed server would hold them.
    /// </summary>
    public class WorkflowJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;
        private readonly AldenoDrawer _drawer;

        public WorkflowJobTests()
        {
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            _server.SignInAsRoot();
            using (var client = _server.Client())
            {
                _drawer = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = _cabinet.CabinetID, DisplayName = "Acme" });
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private AldenoFile Store(string name, long ownerID, long assignedID)
        {
            using (var client = _server.Client())
            {
                var file = client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = _cabinet.CabinetID, ParentID = _drawer.DocID, DisplayName = name },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65 })
                }).File;
                lock (_server.Store.Lock)
                {
                    _server.Store.Docs[file.DocID].UserOwnerID = ownerID;
                    _server.Store.Docs[file.DocID].UserAssignedID = assignedID;
                }
                return file;
            }
        }

        [Fact]
        public void TheWorkflowAreaListsTheItemsAssignedToTrackedAndFinishedByTheUser()
        {
            long me = AldenoUser.Current.UserID, other = me + 10;
            Store("assigned.pdf", other, me);
            Store("tracked.pdf", me, other);
            Store("finished.pdf", me, -1);
            Store("elsewhere.pdf", other, other);

            // As UserControlWorkflowArea.LoadWorkflow (and the main window's minute check) read them.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var pending = client.DocGetUserAssignedWorkflowItems();
                Assert.Equal(new[] { "assigned.pdf" }, pending.Select(d => d.DisplayName));
                Assert.False(pending[0].DeletedByUserID > -1);
                Assert.NotNull(pending[0].Permissions);
                Assert.Equal(new[] { "tracked.pdf" }, client.DocGetUserTrackedWorkflowItems().Select(d => d.DisplayName));
                Assert.Equal(new[] { "finished.pdf" }, client.DocGetUserFinishedWorkflowItems().Select(d => d.DisplayName));
            }
        }

        [Fact]
        public void TheDetailsPaneGetsTheAlertsOfTheItemItShows()
        {
            var file = Store("invoice.pdf", -1, -1);
            lock (_server.Store.Lock)
            {
                _server.Store.Alerts.Add(new AldenoAlert { Id = 1, DocID = file.DocID, Date = DateTime.Today.AddDays(2), PropertiesXML = "<Properties><Title>Pay</Title></Properties>" });
                _server.Store.Alerts.Add(new AldenoAlert { Id = 2, DocID = file.DocID, Date = DateTime.Today, IsFinished = true, PropertiesXML = "<Properties><Title>Check</Title></Properties>" });
                _server.Store.Alerts.Add(new AldenoAlert { Id = 3, DocID = _drawer.DocID, PropertiesXML = "<Properties><Title>Other</Title></Properties>" });
            }

            // As UserControlManageAlerts.GetAlertsForDoc reads them into its pending and finished lists.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var alerts = client.GetAlertsForDoc(file.DocID).ConvertAll(a => new AldenoAlertModel(a));
                Assert.Equal(new[] { "Check", "Pay" }, alerts.Select(a => a.Title));
                Assert.Equal(new[] { "Pay" }, alerts.Where(a => !a.IsFinished).Select(a => a.Title));
            }
        }
    }
}
