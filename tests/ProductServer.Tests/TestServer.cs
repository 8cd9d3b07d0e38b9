using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using pelvaLia;
using ProductServer;
using weldeRel.Commands;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.Util;

namespace ProductServer.Tests
{
    /// <summary>
    /// The stand-in server on 127.0.0.1 at a free port.
    /// </summary>
    internal sealed class TestServer : IDisposable
    {
        public const string RootPassword = "s3cret!";
        public const string ApplicationName = "sybeLix";

        private readonly ProductServerHost _host;

        public TestServer()
        {
            DebugLogger.LogFilePath = Path.Combine(Path.GetTempPath(), "ProductServer.Tests.debug_log.txt");
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            Store = ProductServerStore.CreateWithRootUser(RootPassword);
            _host = new ProductServerHost(Store, "127.0.0.1", Port, "TestServer");
            _host.Open();

            AldenoUser.Current = new AldenoUser();
        }

        /// <summary>
        /// Makes this server the client's most recent server, the one the product's own calls go
        /// to; UserSettings keeps it in its password-protected SQLite file.
        /// </summary>
        public void MakeMostRecentServer()
        {
            UserSettings.Instance.MostRecentServer = new ServerInfo("127.0.0.1", Port, "TestServer");
        }

        /// <summary>
        /// A client of this server, as the product makes one for an address and port.
        /// </summary>
        public ServerTasksClient Client()
        {
            return ServerTaskClientExt.GetServerTaskClient("127.0.0.1", Port);
        }

        public int Port { get; private set; }

        public ProductServerStore Store { get; private set; }

        /// <summary>
        /// Signs in as the client's log-in does: the server settings first, then the user name
        /// with the hash of the password, then the signed-in user becomes the current one.
        /// </summary>
        public LogInResult SignIn(string userName, string password)
        {
            using (var client = Client())
            {
                ServerSettings.Instances[Port] = new ServerSettings(client.ServerGetSettings(Port));
                var login = client.UserLogIn(userName, PasswordHasher.ComputePasswordHash(password), false, true, ApplicationName);
                if (login.Result == LogInResultStatus.OK)
                {
                    AldenoUser.Current = client.UserGet(login.UserID, login.UserID);
                    AldenoUser.Current.PasswordHash = PasswordHasher.ComputePasswordHash(password);
                }
                return login;
            }
        }

        public void SignInAsRoot()
        {
            var login = SignIn("root", RootPassword);
            if (login.Result != LogInResultStatus.OK)
            {
                throw new InvalidOperationException(login.Result.ToString());
            }
        }

        public void Dispose()
        {
            _host.Dispose();
            AldenoUser.Current = new AldenoUser();
        }
    }
}
