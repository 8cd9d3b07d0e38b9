using System;
using System.IO;
using System.Linq;
using System.Threading;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.GUI;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The server-side import jobs of the admin utilities: the watched imports an administrator
    /// keeps, and the import of a Windows folder the client starts on the server and polls.
    /// </summary>
    public class RecognitionJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;

        public RecognitionJobTests()
        {
            _server.MakeMostRecentServer();
            _server.SignInAsRoot();
            _cabinet = _server.Store.AddCabinet("Accounts");
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void AWatchedImportIsSavedListedAndDeleted()
        {
            var folder = Path.Combine(Path.GetTempPath(), "RecognitionJobTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "scan.txt"), "Scan 1");
            try
            {
                AldenoDrawer drawer;
                using (var client = _server.Client())
                {
                    drawer = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = _cabinet.CabinetID, DisplayName = "Inbox" });
                }

                // As the watched import editor's OK does.
                var model = new AldenoWatchedImportModel(new AldenoWatchedImport());
                model.WindowsDirPath = folder;
                model.Import.DestinationDocId = drawer.DocID;
                model.Import.ImportExisting = true;
                model.Save();
                Assert.True(model.Import.Id > 0);

                using (var client = _server.Client())
                {
                    Assert.Equal("scan.txt", client.DocGetFilesByParent(drawer.DocID).Single().DisplayName);
                    var listed = client.DocGetWatchedImports().Single();
                    Assert.Equal(folder, listed.WindowsDirPath);

                    new AldenoWatchedImportModel(listed).Delete();
                    Assert.Empty(client.DocGetWatchedImports());
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void AWindowsFolderIsImportedOnTheServer()
        {
            var root = Path.Combine(Path.GetTempPath(), "RecognitionJobTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Acme", "2024"));
            File.WriteAllText(Path.Combine(root, "Acme", "2024", "invoice.txt"), "Invoice 1");
            try
            {
                using (var client = _server.Client())
                {
                    // As the import control does on the server's machine: start it, then poll the
                    // status until the import is no longer running.
                    client.ImportFromWindowsOnServer(root, _cabinet.CabinetID, true, client.GetProfile(2), false);
                    var status = client.GetServerImportStatus();
                    for (int i = 0; i < 100 && status.CurrentlyPerformingImport; i++)
                    {
                        Thread.Sleep(100);
                        status = client.GetServerImportStatus();
                    }
                    Assert.False(status.CurrentlyPerformingImport);
                    Assert.Empty(status.ErrorMessages);
                    Assert.Equal(1, status.FilesImported);

                    var drawer = client.DocGetDrawerByNameAndCabinetId("Acme", _cabinet.CabinetID);
                    var folder = client.DocGetDirectoriesByParent(drawer.DocID).Single();
                    Assert.Equal("2024", folder.DisplayName);
                    Assert.Equal("invoice.txt", client.DocGetFilesByParent(folder.DocID).Single().DisplayName);
                }
            }
            finally
            {
                Directory.Delete(root, true);
            }
        }
    }
}
