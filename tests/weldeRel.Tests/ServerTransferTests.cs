using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.Threading;
using pelvaLia;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Settings;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// Storing a file on the server: the file and its contents go over the product's binding as an
    /// AldenoFileStream and the stored file comes back as an AldenoFileMessage. A ShareFile import
    /// goes to the server over the same binding.
    /// </summary>
    public class ServerTransferTests
    {
        [ServiceContract(Namespace = "ServerTasks")]
        public interface IStoreService
        {
            [OperationContract]
            AldenoFileMessage DocStoreFile(AldenoFileStream data);
        }

        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class StoreService : IStoreService
        {
            public AldenoFileMessage DocStoreFile(AldenoFileStream data)
            {
                var contents = new MemoryStream();
                data.Stream.CopyTo(contents);
                data.File.DocID = 42;
                data.File.SizeInBytes = contents.Length;
                data.File.DisplayName += "|" + data.Action + "|" + data.UserID;
                return new AldenoFileMessage { File = data.File };
            }
        }

        [ServiceContract(Name = "ServerTasks")]
        public interface IShareFileImportService
        {
            [OperationContract(Action = "http://tempuri.org/ServerTasks/DocImportShareFile", ReplyAction = "http://tempuri.org/ServerTasks/DocImportShareFileResponse")]
            void DocImportShareFile(long currentUserID, string fileGuid, long destinationID);

            [OperationContract(Action = "http://tempuri.org/ServerTasks/DocGetShareFileImportStatus", ReplyAction = "http://tempuri.org/ServerTasks/DocGetShareFileImportStatusResponse")]
            int DocGetShareFileImportStatus(long currentUserID, string fileID);
        }

        /// <summary>
        /// Refuses every import, so it has no progress to report for any file.
        /// </summary>
        [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
        public class RefusingShareFileImportService : IShareFileImportService
        {
            public void DocImportShareFile(long currentUserID, string fileGuid, long destinationID)
            {
                throw new FaultException("The file cannot be imported.");
            }

            public int DocGetShareFileImportStatus(long currentUserID, string fileID)
            {
                return 0;
            }
        }

        [Fact]
        public void AStoredFileReachesTheServerAndComesBackAsStored()
        {
            int port = TestEnvironment.FreeLoopbackPort();
            var uri = new Uri(string.Format("net.tcp://127.0.0.1:{0}/ServerTasks", port));

            var host = new ServiceHost(new StoreService());
            host.AddServiceEndpoint(typeof(IStoreService), AldenoBindingFactory.CreateCustomEncryptionBinding(), uri);
            host.Open();
            try
            {
                var factory = new ChannelFactory<IStoreService>(AldenoBindingFactory.CreateCustomEncryptionBinding(), new EndpointAddress(uri));
                var client = factory.CreateChannel();

                AldenoFileMessage stored = client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { DisplayName = "scan.pdf", CabinetID = 3, ParentID = 7 },
                    Stream = new MemoryStream(new byte[70000]),
                    Action = ActionToExisting.NewVersion,
                    UserID = 5
                });
                factory.Close();

                Assert.Equal(42, stored.File.DocID);
                Assert.Equal(70000, stored.File.SizeInBytes);
                Assert.Equal(7, stored.File.ParentID);
                Assert.Equal("scan.pdf|NewVersion|5", stored.File.DisplayName);
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void AShareFileImportTheServerRefusesReturnsAtOnce()
        {
            int port = TestEnvironment.FreeLoopbackPort();
            var uri = new Uri(string.Format("net.tcp://127.0.0.1:{0}/ServerTasks", port));

            var host = new ServiceHost(new RefusingShareFileImportService());
            host.AddServiceEndpoint(typeof(IShareFileImportService), AldenoBindingFactory.CreateCustomEncryptionBinding(), uri);
            host.Open();
            try
            {
                AldenoUser.Current = new AldenoUser();
                UserSettings.Instance.MostRecentServer = new ServerInfo("127.0.0.1", port, "TestServer");
                var item = new AldenoShareFileDocModel(new AldenoFile { DisplayName = "scan.pdf" }, Guid.NewGuid().ToString());

                var import = new Thread(() => item.Import(7, true, new List<AldenoDocPermissions>())) { IsBackground = true };
                import.Start();

                Assert.True(import.Join(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                host.Close();
            }
        }

        [Fact]
        public void TheDefaultCabinetKeptInTheSettingsReadsBackAndNoCabinetReadsAsNone()
        {
            var cabinet = new AldenoCabinet(new AldenoCabinet(12, "Invoices & Bills").toXml());

            Assert.Equal(12, cabinet.CabinetID);
            Assert.Equal("Invoices & Bills", cabinet.Name);
            Assert.Equal(-1, new AldenoCabinet(string.Empty).CabinetID);
        }
    }
}
