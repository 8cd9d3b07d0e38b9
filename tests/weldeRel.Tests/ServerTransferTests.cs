using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// Storing a file on the server: the file and its contents go over the product's binding as an
    /// AldenoFileStream and the stored file comes back as an AldenoFileMessage.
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

        [Fact]
        public void AStoredFileReachesTheServerAndComesBackAsStored()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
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
        public void TheDefaultCabinetKeptInTheSettingsReadsBackAndNoCabinetReadsAsNone()
        {
            var cabinet = new AldenoCabinet(new AldenoCabinet(12, "Invoices & Bills").toXml());

            Assert.Equal(12, cabinet.CabinetID);
            Assert.Equal("Invoices & Bills", cabinet.Name);
            Assert.Equal(-1, new AldenoCabinet(string.Empty).CabinetID);
        }
    }
}
