using System.IO;
using System.Net;
using System.Net.Sockets;
using weldeRel.Util;

namespace weldeRel.Tests
{
    internal static class TestEnvironment
    {
        /// <summary>
        /// Keeps the product's debug log in the test's temp folder.
        /// </summary>
        public static void Init()
        {
            DebugLogger.LogFilePath = Path.Combine(Path.GetTempPath(), "weldeRel.Tests.debug_log.txt");
        }

        /// <summary>
        /// A loopback port that was free a moment ago, for a test server or a closed address.
        /// </summary>
        public static int FreeLoopbackPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
