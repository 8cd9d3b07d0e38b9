using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.Ext;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The jobs of the retention group the client reaches without a licence: the retention update
    /// after a delete, a new item's rights, a doc's drawer and parent, and the cabinets' statistics.
    /// </summary>
    public class RetentionJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;
        private readonly AldenoDrawer _drawer;
        private readonly AldenoDirectory _folder;
        private readonly AldenoFile _file;

        public RetentionJobTests()
        {
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            _server.SignInAsRoot();
            using (var client = _server.Client())
            {
                _drawer = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = _cabinet.CabinetID, DisplayName = "Acme" });
                _folder = client.DocSaveDirectoryToDB(new AldenoDirectory { CabinetID = _cabinet.CabinetID, ParentID = _drawer.DocID, DisplayName = "2024" });
                _file = client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = _cabinet.CabinetID, ParentID = _folder.DocID, DisplayName = "invoice.pdf" },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65, 66, 67 })
                }).File;
            }
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheMainWindowUpdatesRetentionMessagesAfterADelete()
        {
            // As the main window's delete and its CallOnFinishDeleteItem (UpdateRetentionMessages) do.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.True(client.DocDeleteFile(_file));
                client.UpdateRetentionItems();
            }
        }

        [Fact]
        public void ANewItemIsReadAgainWithTheCurrentUsersRights()
        {
            // As the main window's ApplyPermissionsNewItem does.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                client.DocSavePermissions(_folder.DocID, new List<AldenoDocPermissions> { new AldenoDocPermissions { UserID = AldenoUser.Current.UserID, UserCanView = true } });
                var doc = client.DocGetPermissionsByUserID(AldenoUser.Current.UserID, new List<AldenoDoc> { _folder })[0];
                Assert.Equal("2024", doc.DisplayName);
                Assert.True(doc.Permissions.UserCanView);
            }
        }

        [Fact]
        public void TheDrawerOfADocIsFound()
        {
            // As the main window's GetParentDrawerFromDatabase does.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Equal(_drawer.DocID, client.DocGetDocParentDrawer(_file.DocID).DocID);
            }
        }

        [Fact]
        public void TheWorkflowAreaOpensTheFolderOfAnItem()
        {
            // As UserControlWorkflowArea opens an item's parent in the tree.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Equal("2024", client.DocGetParentByChildId(_file.DocID).DisplayName);
            }
        }

        [Fact]
        public void TheStatisticsCountEachCabinetsItems()
        {
            // As UserControlStatistics.LoadStatisticsFromServer reads them.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                client.DocDeleteFile(_file);
                var statistics = client.CabinetGetAllStatistics().Single(s => s.CabinetID == _cabinet.CabinetID);
                Assert.Equal(new long[] { 1, 0, 1, 0, 0, 1, 3 }, new[] { statistics.Drawers, statistics.DrawersDeleted, statistics.Folders, statistics.FoldersDeleted, statistics.Files, statistics.FilesDeleted, statistics.FilesDiskSpaceBytes });
            }
        }

        [Fact]
        public void ExportToWindowsListsTheCabinetsDrawers()
        {
            // As UserControlExportToWindows lists the drawers of the cabinet chosen.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Equal(new[] { "Acme" }, client.DocGetAllNonPurgedDrawersByCabinet(_cabinet.CabinetID).Drawers.Select(d => d.DisplayName));
            }
        }

        [Fact]
        public void TheRightsEditorPushesPermissionsDown()
        {
            // As UserControlEditDocPermissions saves a folder's rights, then pushes them down.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var permissions = new List<AldenoDocPermissions> { new AldenoDocPermissions { UserID = 7, UserCanView = true } };
                client.DocSavePermissions(_folder.DocID, permissions);
                Assert.Empty(client.PushDownPermissions(new List<AldenoDoc> { _folder }, permissions));
                Assert.Equal(new long[] { 7 }, client.DocGetPermissions(_file.DocID).Select(p => p.UserID));
            }
        }
    }
}
