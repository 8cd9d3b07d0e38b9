using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Util;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// What the client does with files and folders after browsing: open by ID, go to a location,
    /// rename, delete, the recycle bin, cut/copy and paste, comments.
    /// </summary>
    public class FileJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;
        private readonly AldenoDrawer _drawer;
        private readonly AldenoDirectory _folder;
        private readonly AldenoFile _file;

        public FileJobTests()
        {
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            _server.SignInAsRoot();
            _drawer = SaveDrawer("Acme");
            _folder = SaveFolder(_drawer.DocID, "2024");
            _file = StoreFile(_folder.DocID, "scan.txt");
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private AldenoDrawer SaveDrawer(string name)
        {
            using (var client = _server.Client())
            {
                return client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = _cabinet.CabinetID, DisplayName = name });
            }
        }

        private AldenoDirectory SaveFolder(long parentID, string name)
        {
            using (var client = _server.Client())
            {
                return client.DocSaveDirectoryToDB(new AldenoDirectory { CabinetID = _cabinet.CabinetID, ParentID = parentID, DisplayName = name });
            }
        }

        private AldenoFile StoreFile(long parentID, string name)
        {
            using (var client = _server.Client())
            {
                return client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = _cabinet.CabinetID, ParentID = parentID, DisplayName = name },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65, 66, 67 })
                }).File;
            }
        }

        private List<string> Children(long parentID)
        {
            using (var client = _server.Client())
            {
                var children = client.DocGetChildrenByParent(parentID, true);
                return children.Directories.Select(d => d.DisplayName).Concat(children.Files.Select(f => f.DisplayName)).ToList();
            }
        }

        [Fact]
        public void AFileIsOpenedByItsIdAndAMissingOneIsNull()
        {
            Assert.Equal("scan.txt", AldenoFileModel.GetDocByDocID(_file.DocID).DisplayName);
            Assert.Null(AldenoFileModel.GetDocByDocID(_folder.DocID));
        }

        [Fact]
        public void AFilesLocationIsItsPathFromTheCabinet()
        {
            Assert.Equal("Accounts\\Acme\\2024", new AldenoFileModel(_file).GetLogicalPath());
            using (var client = _server.Client())
            {
                Assert.Equal("Accounts\\Acme\\2024\\scan.txt", client.DocGetLogicalPath(_file.DocID, true));
            }
        }

        [Fact]
        public void AFileIsRenamedWhenNoOtherItemUnderItsParentHasTheName()
        {
            StoreFile(_folder.DocID, "other.txt");
            var model = new AldenoFileModel(_file);

            using (var client = _server.Client())
            {
                // The edit dialog's check: a name another item has is refused, the item's own is not.
                Assert.NotEqual(_file.DocID, client.DocGetDocByNameAndParentId("OTHER.txt", _folder.DocID).DocID);
                Assert.Null(client.DocGetDocByNameAndParentId("renamed.txt", _folder.DocID));
            }
            model.DisplayName = "renamed.txt";
            model.SaveFileToDB();

            Assert.Equal(new[] { "other.txt", "renamed.txt" }, Children(_folder.DocID));
            Assert.Equal(new byte[] { 65, 66, 67 }, _server.Store.FileVersions[_file.DocID].Single().Contents);
        }

        [Fact]
        public void DeletedItemsLeaveTheListsAndComeBackFromTheRecycleBin()
        {
            var drawer = SaveDrawer("Beta");

            Assert.True(new AldenoDirectoryModel(_folder).Delete());
            Assert.True(new AldenoDrawerModel(drawer).Delete());

            Assert.Empty(Children(_drawer.DocID));
            using (var client = _server.Client())
            {
                Assert.Equal(new[] { "Acme" }, client.DocGetAllDrawersByCabinet(_cabinet.CabinetID, null, false).Select(d => d.DisplayName));
                Assert.Equal(new[] { "2024", "Beta" }, client.DocGetDeletedDocsByCabinet(_cabinet.CabinetID).Select(d => d.DisplayName));
                Assert.Equal(new[] { "2024" }, client.DocGetDeletedDocsUnderParent(_drawer.DocID).Select(d => d.DisplayName));
                Assert.True(client.DocBatchRestoreDeletedItems(new List<long> { _folder.DocID }));
            }
            Assert.Equal(new[] { "2024" }, Children(_drawer.DocID));
            Assert.Equal(new[] { "scan.txt" }, Children(_folder.DocID));
        }

        [Fact]
        public void APurgedFileIsGoneForGood()
        {
            Assert.True(new AldenoFileModel(_file).Delete());
            using (var client = _server.Client())
            {
                Assert.True(client.DocBatchPurgeDeletedItems(new List<long> { _file.DocID }));
                Assert.Empty(client.DocGetDeletedDocsUnderParent(_drawer.DocID));
                // Only deleted items are purged.
                Assert.False(client.DocBatchPurgeDeletedItems(new List<long> { _folder.DocID }));
            }
            Assert.False(_server.Store.FileVersions.ContainsKey(_file.DocID));
            Assert.Equal(new[] { "2024" }, Children(_drawer.DocID));
        }

        private static void Paste(Action paste)
        {
            using (var pasted = new ManualResetEventSlim())
            {
                Action done = () => pasted.Set();
                ClientFileManager.Instance.OnPasteItem += done;
                try
                {
                    paste();
                    Assert.True(pasted.Wait(TimeSpan.FromSeconds(30)));
                }
                finally
                {
                    ClientFileManager.Instance.OnPasteItem -= done;
                }
            }
        }

        [Fact]
        public void ACutFileMovesAndACopiedFolderIsCopiedWithItsContentsOnPaste()
        {
            var target = SaveFolder(_drawer.DocID, "2025");
            StoreFile(target.DocID, "scan.txt");
            var sub = SaveFolder(_folder.DocID, "Q1");
            StoreFile(sub.DocID, "q1.txt");
            // Cut and copy stamp the move type on the items as the list holds them.
            DocModelBase cut = new AldenoFileModel(_file);
            DocModelBase copied = new AldenoDirectoryModel(sub);
            cut.MoveAction = MoveType.Move;
            copied.MoveAction = MoveType.Copy;
            ClientFileManager.Instance.PutItemsOnClipboard(new List<DocModelBase> { cut, copied });

            Paste(() => ClientFileManager.Instance.PasteItemsToParent(new AldenoDirectoryModel(target)));

            Assert.Equal(new[] { "Q1" }, Children(_folder.DocID));
            Assert.Equal(new[] { "q1.txt" }, Children(sub.DocID));
            // The moved file's name is taken there, so it gets a number.
            Assert.Equal(new[] { "Q1", "scan(1).txt", "scan.txt" }, Children(target.DocID));
            var copy = _server.Store.Docs.Values.Single(d => d.ParentID == target.DocID && d.DisplayName == "Q1");
            Assert.NotEqual(sub.DocID, copy.DocID);
            Assert.Equal(new[] { "q1.txt" }, Children(copy.DocID));
            // Only the copied item stays on the clipboard.
            Assert.Equal(new DocModelBase[] { copied }, ClientFileManager.Instance.GetClipboardItems());
        }

        [Fact]
        public void ACutDrawerMovesToAnotherCabinetWithItsContentsOnPaste()
        {
            var other = _server.Store.AddCabinet("Archive");
            DocModelBase cut = new AldenoDrawerModel(_drawer);
            cut.MoveAction = MoveType.Move;
            ClientFileManager.Instance.PutItemsOnClipboard(new List<DocModelBase> { cut });

            Paste(() => ClientFileManager.Instance.PasteDrawersToCabinet(new AldenoCabinetModel(other)));

            using (var client = _server.Client())
            {
                Assert.Empty(client.DocGetAllDrawersByCabinet(_cabinet.CabinetID, null, false));
                Assert.Equal(new[] { _drawer.DocID }, client.DocGetAllDrawersByCabinet(other.CabinetID, null, false).Select(d => d.DocID));
                Assert.Equal("Archive\\Acme\\2024\\scan.txt", client.DocGetLogicalPath(_file.DocID, true));
            }
        }

        [Fact]
        public void ACommentIsAddedToAFileListedAndDeleted()
        {
            var file = new AldenoFileModel(_file);
            var comment = new AldenoCommentModel(file) { Description = "Paid in full" };

            Assert.True(comment.Save());
            using (var client = _server.Client())
            {
                var comments = client.DocGetAllCommentsByDoc(_file.DocID);
                Assert.Equal(new[] { "Paid in full" }, comments.Select(c => c.Description));
                Assert.Equal(AldenoUser.Current.UserID, comments[0].CreatedByUserID);
            }
            Assert.True(comment.Delete());
            using (var client = _server.Client())
            {
                Assert.Empty(client.DocGetAllCommentsByDoc(_file.DocID));
            }
        }
    }
}
