using System;
using System.IO;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The file sessions of checked-out files: the server holds one until the file is checked in
    /// or an administrator releases it, and the client then finds the file released.
    /// </summary>
    public class FileSessionJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoFileModel _file;

        public FileSessionJobTests()
        {
            _server.MakeMostRecentServer();
            var cabinet = _server.Store.AddCabinet("Accounts");
            _server.SignInAsRoot();
            ClientFileManager.Instance.ClearAllCheckedOutFiles();
            using (var client = _server.Client())
            {
                var drawer = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = cabinet.CabinetID, DisplayName = "Acme" });
                _file = new AldenoFileModel(client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = cabinet.CabinetID, ParentID = drawer.DocID, DisplayName = "scan.txt" },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65, 66, 67 })
                }).File);
            }
            _file.CheckOutFile();
        }

        public void Dispose()
        {
            ClientFileManager.Instance.ClearAllCheckedOutFiles();
            _server.Dispose();
        }

        [Fact]
        public void ACheckedOutFileIsReportedReleasedAfterAnAdministratorReleasesIt()
        {
            Assert.True(_file.IsCheckedOut);
            Assert.Empty(ClientFileManager.Instance.GetReleasedFiles());

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.True(client.DocReleaseFileByDocID(_file.DocID));
            }

            Assert.Equal(new[] { _file.DocID }, ClientFileManager.Instance.GetReleasedFiles());
            Assert.False(_file.IsCheckedOut);
        }

        [Fact]
        public void ACheckInEndsTheFileSession()
        {
            Assert.True(_file.CheckInFile());

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Empty(client.DocGetFileSessions());
            }
        }

        [Fact]
        public void StartingWithFilesCheckedOutEarlierReleasesThemOnTheServer()
        {
            // As the main window does after the dialog of files left checked out.
            ClientFileManager.Instance.ClearAllCheckedOutFiles();
            ClientFileManager.Instance.ClearUserSessionFilesOnServer();

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Empty(client.DocGetFileSessions());
            }
        }
    }
}
