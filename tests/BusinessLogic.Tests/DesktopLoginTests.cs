using System.Net;
using System.Net.Sockets;
using BusinessLogic.Login;
using Xunit;

namespace BusinessLogic.Tests
{
    public class DesktopLoginTests
    {
        [Fact]
        public void ServerVersion_OfAServerNotListening_IsNull()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Assert.Null(DesktopLoginManager.GetServerVersion("127.0.0.1", port));
        }
    }
}
