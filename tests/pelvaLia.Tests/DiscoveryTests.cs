using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using pelvaLia;
using Xunit;

namespace pelvaLia.Tests
{
    /// <summary>
    /// Discovery on this machine only. StartListening / StartDiscoveringServers start one thread per
    /// IPv4 address of the host name and broadcast to 255.255.255.255; the code has no setting for
    /// either. So each test that looks for a server starts the same per-address thread methods
    /// itself, on 127.0.0.1 only, and for each test's duration IPAddress.Broadcast holds 127.0.0.1:
    /// the queries then go straight to the loopback server and nothing is broadcast (a socket bound
    /// to 127.0.0.1 would not hear a broadcast on Linux anyway).
    /// </summary>
    public class DiscoveryTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private readonly Dictionary<FieldInfo, object> _savedBroadcast = new Dictionary<FieldInfo, object>();
        private readonly List<ServerDiscovery> _started = new List<ServerDiscovery>();

        public DiscoveryTests()
        {
            foreach (var f in typeof(IPAddress).GetFields(Private))
            {
                _savedBroadcast[f] = f.GetValue(IPAddress.Broadcast);
                f.SetValue(IPAddress.Broadcast, f.GetValue(IPAddress.Loopback));
            }
        }

        public void Dispose()
        {
            foreach (var d in _started)
            {
                d.StopDiscoveringServers();
                d.StopListening();
            }
            ServerDiscovery.ResetInstance();
            foreach (var saved in _savedBroadcast) saved.Key.SetValue(IPAddress.Broadcast, saved.Value);
        }

        private static object Field(ServerDiscovery d, string name)
        {
            return typeof(ServerDiscovery).GetField(name, Private).GetValue(d);
        }

        /// <summary>What StartListening / StartDiscoveringServers do for one address, done for 127.0.0.1.</summary>
        private void StartOnLoopback(ServerDiscovery d, string method, string threadList, string readyList)
        {
            var run = typeof(ServerDiscovery).GetMethod(method, Private);
            var thread = new Thread(ip => run.Invoke(d, new[] { ip })) { IsBackground = true };
            ((List<Thread>)Field(d, threadList)).Add(thread);
            if (!_started.Contains(d)) _started.Add(d);
            var ready = (ICollection)Field(d, readyList);
            var before = ready.Count;
            thread.Start(IPAddress.Loopback);
            while (ready.Count == before) Thread.Sleep(1);
        }

        private void StartServer(ServerDiscovery server)
        {
            StartOnLoopback(server, "ReceiveClientRequest", "serverListening", "serverListeners");
        }

        private void StartClient(ServerDiscovery client)
        {
            client.SpamWait = 50;
            StartOnLoopback(client, "ReceiveServerReply", "clientListening", "ports");
            StartOnLoopback(client, "SpamRequestInfo", "clientBroadcasting", "clientBroadcasters");
        }

        private static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(seconds)) return false;
                Thread.Sleep(20);
            }
            return true;
        }

        [Fact]
        public void AServerInstanceAnswersAndTheClientListsIt()
        {
            var server = ServerDiscovery.AddInstance(4811, "Test server");
            StartServer(server);

            var client = ServerDiscovery.Instance;
            StartClient(client);

            Assert.True(WaitFor(() => client.Servers.ToList().Any(s => s.Name == "Test server")));
            var found = client.Servers.ToList().Single(s => s.Name == "Test server");
            Assert.Equal("127.0.0.1", found.Address);
            Assert.Equal(4811, found.Port);
        }

        [Fact]
        public void AServerSilentForOverAMinuteIsDropped()
        {
            var server = ServerDiscovery.AddInstance(4812, "Live server");
            StartServer(server);

            var client = ServerDiscovery.Instance;
            client.Servers = new List<ServerInfo> { new ServerInfo("127.0.0.1", 4999, "Gone server") { LastResponse = DateTime.Now.AddSeconds(-61) } };
            StartClient(client);

            Assert.True(WaitFor(() =>
            {
                var listed = client.Servers.ToList();
                return listed.Any(s => s.Name == "Live server") && !listed.Any(s => s.Name == "Gone server");
            }, 3));
        }

        /// <summary>
        /// The real start, on the host's own IPv4 addresses (a loopback-only host starts no thread);
        /// its queries go to the patched broadcast address too. A foreground thread among them would
        /// keep the process alive when it ends without StopDiscoveringServers.
        /// </summary>
        [Fact]
        public void TheClientThreadsDoNotKeepTheProcessAlive()
        {
            var client = ServerDiscovery.Instance;
            _started.Add(client);
            client.StartDiscoveringServers();

            var threads = ((List<Thread>)Field(client, "clientListening")).Concat((List<Thread>)Field(client, "clientBroadcasting")).ToList();
            Assert.All(threads, t => Assert.True(t.IsBackground));
        }
    }
}
