using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// What an administrator sets on the server from the client (server settings, database,
    /// backup, the online backup queue), the system messages users send each other, and the OCR
    /// and full-text queues of a cabinet.
    /// </summary>
    public class SettingsJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();

        public SettingsJobTests()
        {
            _server.MakeMostRecentServer();
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void TheServerSettingsAreSavedAndReadBackWithTheLicenceKeyGrantingNothing()
        {
            // As the server settings' OK does: the flags the client worked out from the keys go
            // out with the settings.
            var settings = ServerSettings.Instance;
            settings.InheritOnlyParentDirectoryPermissions = true;
            settings.LicenseKey = "ABCD-EFGH-IJKL";
            settings.KeyEnabledOCR120K = true;
            settings.SelectedDatabaseProvider = AldenoDatabaseProviderSelection.SqlServer;
            Assert.True(settings.SaveSettingsToServer(false));

            ServerSettings.RefreshFromServer();

            var saved = ServerSettings.Instance;
            Assert.True(saved.InheritOnlyParentDirectoryPermissions);
            Assert.Equal("ABCD-EFGH-IJKL", saved.LicenseKey);
            Assert.False(saved.KeyEnabledOCR120K);
            using (var client = _server.Client())
            {
                // The database tab shows a restart is needed for the newly chosen provider.
                Assert.NotEqual(saved.SelectedDatabaseProvider, client.GetCurrentDatabaseProvider());
            }
        }

        [Fact]
        public void TheBackupSettingsAreSavedAndReadBack()
        {
            using (var client = _server.Client())
            {
                var start = new DateTime(2026, 1, 5, 2, 30, 0);
                Assert.True(client.BackupSaveSettings(new BackupSettings { BackupPath = "/backups", BackupEnabled = true, BackupStartTime = start, BackupPeriod = 24 }));

                var read = client.BackupGetSettings();
                Assert.Equal("/backups", read.BackupPath);
                Assert.True(read.BackupEnabled);
                Assert.Equal(start, read.BackupStartTime);
                Assert.Equal(24, read.BackupPeriod);
            }
        }

        [Fact]
        public void TheBackupQueueListsWhatWasQueuedAndItsButtonsActOnIt()
        {
            var drawerID = StoreFile("scan.txt", true);
            using (var client = _server.Client())
            {
                var fileID = client.DocGetFilesByParent(drawerID).Single().DocID;
                // As an import queues each doc it stores; then as the backup page loads and its buttons.
                client.BackupItem(drawerID, true);
                client.BackupItem(fileID, false);
                Assert.Equal(2, client.GetBackupQueueCount());
                var queue = client.GetCurrentBackupQueue(0, 100);
                Assert.Equal(new[] { "Acme:Create", "scan.txt:Update" }, queue.Select(i => i.DocName + ":" + i.SpecifiedBackupAction));
                Assert.Equal(fileID, client.GetCurrentBackupQueue(1, 1).Single().docID);

                Assert.True(client.RetryBackupQueuedItem(queue[0].ID));
                Assert.Equal(new[] { fileID, drawerID }, client.GetCurrentBackupQueue(0, 100).Select(i => i.docID));
                Assert.True(client.RemoveQueuedItem(queue[1].ID));
                Assert.False(client.RemoveQueuedItem(queue[1].ID));
                Assert.Equal(1, client.GetBackupQueueCount());
                Assert.Equal(1, client.GetBackUpAuditLogCount());
                Assert.True(client.ClearBackupQueue());
                Assert.Empty(client.GetCurrentBackupQueue(0, 100));
                Assert.Equal(2, client.GetBackUpAuditLogCount());

                // Back up everything: each drawer and file is queued again, and no full backup runs after.
                Assert.Null(client.GetInitialBackupResult());
                client.InitializeCloudViewBackup(true);
                Assert.False(client.IsInitialBackupRunning());
                Assert.True(client.GetInitialBackupResult().ClearPreviousBackupsSuccess);
                Assert.Equal(new[] { drawerID, fileID }, client.GetCurrentBackupQueue(0, 100).Select(i => i.docID));
            }
        }

        [Fact]
        public void TheDatabaseTabsConnectionTestAnswersTheFailureAndNoDatabaseIsMovedOrImported()
        {
            // A closed port on this machine: nothing answers there.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var client = _server.Client())
            {
                var result = client.TestMsSqlConnection("127.0.0.1," + port, "sybeLix", false, "sa", "pw", string.Empty);
                Assert.False(string.IsNullOrWhiteSpace(result));
                // A custom connection string is taken as typed.
                Assert.Contains("bogus key", client.TestMsSqlConnection(string.Empty, string.Empty, false, string.Empty, string.Empty, "Data Source=127.0.0.1," + port + ";Bogus Key=1").ToLowerInvariant());

                Assert.Throws<FaultException<AldenoServerError>>(() => client.MoveAdminToNewDB());
                Assert.Throws<FaultException<AldenoServerError>>(() => client.ServerImportDatabase(AldenoDatabaseProviderSelection.SqlServer, "<Settings />"));
            }
        }

        [Fact]
        public void AMessageReachesOnlyItsUserAndIsDeletedThere()
        {
            using (var client = _server.Client())
            {
                var alice = client.UserSaveToDB(new AldenoUser { Name = "alice", PasswordHash = PasswordHasher.ComputePasswordHash("pw") });
                // As the workflow wizard sends the assigned user a notification.
                client.UserSaveSystemMessage(new AldenoSystemMessage { MessageType = SystemMessageType.Alert, Value = "<DocID>7</DocID>", UserId = alice.UserID });
                Assert.Empty(client.UserGetSystemMessages());
            }
            _server.SignIn("alice", "pw");
            using (var client = _server.Client())
            {
                var message = new AldenoSystemMessageModel(client.UserGetSystemMessages().Single());
                Assert.False(message.IsRealtimeMessage());
                Assert.Equal(7, message.GetAlertDocId());

                message.DeleteOnServer();
                Assert.Empty(client.UserGetSystemMessages());
            }
        }

        [Fact]
        public void TheCabinetsFilesAreQueuedForOcrListedAndOneRemoved()
        {
            var cabinetID = StoreFile("scan.txt");
            using (var client = _server.Client())
            {
                Assert.True(client.CabinetAddAllFilesToOcrQueue(cabinetID));

                var item = client.DocGetOcrQueueItems().Single();
                var model = new AldenoOcrQueueItemModel(new AldenoFileModel(item.Doc as AldenoFile), item);
                Assert.Equal("scan.txt", model.DisplayName);
                Assert.Equal(1, client.DocGetOcrQueueCount());
                // No OCR licence is held: no pages remain.
                Assert.Equal(0, client.OcrGetRemainingCount());

                client.DocRemoveOcrQueueItem(model.FileDoc.DocID);
                Assert.Equal(0, client.DocGetOcrQueueCount());
            }
        }

        [Fact]
        public void TheCabinetsFilesAreQueuedForTheFullTextIndexListedAndOneRemoved()
        {
            var cabinetID = StoreFile("notes.txt");
            using (var client = _server.Client())
            {
                Assert.True(client.CabinetAddAllFilesToFtsQueue(cabinetID));

                var item = client.DocGetFtsQueueItems().Single();
                var model = new AldenoFtsQueueItemModel(new AldenoDocModel(item.Doc), item);
                Assert.Equal("notes.txt", model.DisplayName);
                Assert.Equal(1, client.DocGetFtsQueueCount());

                client.DocRemoveFtsQueueItem(model.Doc.DocID);
                Assert.Empty(client.DocGetFtsQueueItems());
            }
        }

        /// <summary>
        /// A cabinet with one drawer holding one file; its CabinetID, or the drawer's DocID.
        /// </summary>
        private long StoreFile(string name, bool drawerID = false)
        {
            var cabinet = _server.Store.AddCabinet("Accounts");
            using (var client = _server.Client())
            {
                var drawer = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = cabinet.CabinetID, DisplayName = "Acme" });
                client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = cabinet.CabinetID, ParentID = drawer.DocID, DisplayName = name },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65, 66, 67 })
                });
                return drawerID ? drawer.DocID : cabinet.CabinetID;
            }
        }
    }
}
