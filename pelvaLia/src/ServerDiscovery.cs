using System;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using System.IO;


namespace pelvaLia
{
    /// <summary>
    /// Discovers servers on each IPv4 interface. As a server, it answers broadcast queries with an
    /// XML reply naming this host's address and TCP port. As a client, it broadcasts queries,
    /// collects replies in Servers, and drops servers that stop answering.
    /// </summary>
    public class ServerDiscovery
    {
        private List<Thread> serverListening;
        private List<Thread> clientBroadcasting;
        private List<Thread> clientListening;

        //add the udp clients that the other thread initializes here so that you can close them
        //they are the actual thing that receives the broadcast messages
        //note that client doesn't need to start up a server, only the server has to
        //to open up the server port

        private List<UdpClient> clientListeners;
        private List<UdpClient> serverListeners;
        private List<UdpClient> clientBroadcasters;

        //this dictionary matches the different local addresses with the port
        //to use, so that you can close the correct sockets

        private Dictionary<string, int> ports;
        private int instancePort;

        /// <summary>
        /// Milliseconds between query rounds. Dead servers are also pruned once per round.
        /// </summary>
        public int SpamWait { get; set; }

        /// <summary>
        /// Reflects whatever the broadcasting threads last kept. With no round run yet, this is
        /// false unless the loopback entry was added.
        /// </summary>
        public bool ServerFound { get { return _servers.Count > 0; } }


        private List<ServerInfo> _servers;
        // Guards _servers. clearDeadServers replaces the list with a new one, so a lock taken on
        // the list itself would not keep out a thread that reads the field after the swap.
        private readonly object serversLock = new object();
        public List<ServerInfo> Servers
        {

            get { return _servers; }
            set { _servers = value; }
        }

        private int _tcpPort;
        public int TCPPort
        {
            get { return _tcpPort; }
            set { _tcpPort = value; }
        }

        private string _serverName;
        public string ServerName
        {
            get
            {
                return _serverName;
            }
            set
            {
                _serverName = value;
            }
        }

        //of course i could dynamically allocate ports, and find new ones if those are occupied, but then again, i don't have to
        //just make some pool of candidate ports that are about lucky (don't conflict with the TCP port), and use those
        //as much as possible

        private int[] _serverPorts = new int[] { 49379, 51293, 53969, 55469, 57831, 59507, 61617, 63725, 65083, 2344 };
        /// <summary>
        /// One listening port is chosen per interface: the first entry here that binds on that
        /// address. This pool is kept apart from _serverPorts so that client and server on one host
        /// don't collide.
        /// </summary>
        private int[] _clientPorts = new int[] { 49009, 50293, 53909, 55409, 57801, 50507, 61607, 63705, 65086, 23440 };

        public ServerDiscovery()
        {
            SpamWait = 1000;
            _servers = new List<ServerInfo>();
            _serverName = string.Empty;

            clientListeners = new List<UdpClient>();
            clientListening = new List<Thread>();

            clientBroadcasting = new List<Thread>();
            clientBroadcasters = new List<UdpClient>();

            serverListeners = new List<UdpClient>();
            serverListening = new List<Thread>();

            ports = new Dictionary<string, int>();
        }

        public ServerDiscovery(int port, string serverName)
        {
            SpamWait = 1000;
            _servers = new List<ServerInfo>();
            _tcpPort = port;
            _serverName = string.Empty;

            clientListeners = new List<UdpClient>();
            clientListening = new List<Thread>();

            clientBroadcasting = new List<Thread>();
            clientBroadcasters = new List<UdpClient>();

            serverListeners = new List<UdpClient>();
            serverListening = new List<Thread>();

            ports = new Dictionary<string, int>();

            _serverName = serverName;
        }

        private static List<ServerDiscovery> _instances;
        private static Dictionary<int, ServerDiscovery> _instanceDictionary = new Dictionary<int, ServerDiscovery>();
        public static List<ServerDiscovery> Instances
        {
            get
            {
                if (_instances == null) _instances = new List<ServerDiscovery>();
                return _instances;
            }
        }

        /// <summary>
        /// Only the list is cleared. _instanceDictionary keeps its entries, so GetInstance still
        /// returns earlier instances.
        /// </summary>
        public static void ResetInstances()
        {
            _instances.Clear();
        }

        public static ServerDiscovery AddInstance(int port, string serverName)
        {
            ServerDiscovery i = new ServerDiscovery(port, serverName);
            Instances.Add(i);
            _instanceDictionary.Add(port, i);
            return i;
        }

        /// <summary>
        /// An unknown port creates and registers a new instance named "NoName".
        /// </summary>
        public static ServerDiscovery GetInstance(int port)
        {
            return _instanceDictionary.ContainsKey(port) ? _instanceDictionary[port] : AddInstance(port, "NoName");
        }

        /// <summary>
        /// The default instance, apart from the per-port ones. It advertises TCP port 4329
        /// unless TCPPort is set.
        /// </summary>
        private static ServerDiscovery _instance = null;
        public static ServerDiscovery Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new ServerDiscovery(4329, string.Empty);
                return _instance;
            }
        }

        /// <summary>
        /// The old instance's threads and sockets are not stopped here, so call StopListening
        /// and StopDiscoveringServers first.
        /// </summary>
        public static void ResetInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Returns -1 when every candidate is bound on this address.
        /// </summary>
        private int getNextAvailableClientPort(IPAddress ip)
        {
            foreach (int i in _clientPorts)
            {
                if (!isUDPPortTaken(ip, i))
                {
                    return i;
                }
            }
            return -1;
        }
        private int getNextAvailableServerPort(IPAddress ip)
        {
            foreach (int i in _serverPorts)
            {
                if (!isUDPPortTaken(ip, i))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// A port counts as taken exactly when binding it throws SocketException. A free port is
        /// bound, released, and followed by a 20 ms pause, so probing costs at least 20 ms per free
        /// port found.
        /// </summary>
        private bool isUDPPortTaken(IPAddress ip, int port)
        {
            try
            {
                using (UdpClient c = new UdpClient(new IPEndPoint(ip, port)))
                {
                    c.Close();
                }
                Thread.Sleep(20);
                return false;
            }
            catch (SocketException)
            {
                return true;
            }
        }

        //receive the posts from the servers after issueing a request

        private void ReceiveServerReply(object arg)
        {
            // True once this interface has an entry in ports. StartDiscoveringServers waits until
            // ports.Count changes or this thread has ended. On an early failure, the catch blocks
            // add a String.Empty entry and the thread ends.
            bool bindToDefaultPort = false;
            IPAddress ip = (IPAddress)arg;
            try
            {
                int currPort = getNextAvailableClientPort(ip);
                if (currPort < 0)
                {
                    var file = File.AppendText("debug_log.txt");
                    file.WriteLine("\n\n\n");
                    file.WriteLine("---------------" + DateTime.Now.ToLongTimeString() + "---------------");
                    file.Write("ServerDiscovery could not bind to any client listening port.");
                    file.Flush();
                    file.Close();
                }
                IPEndPoint local = new IPEndPoint(ip, currPort);


                lock (ports)
                {
                    // SpamRequestInfo reads this entry to tell servers where to reply. It must
                    // exist before the broadcasting thread for this address starts. A second entry
                    // for the same address throws here.
                    ports.Add(ip.ToString(), local.Port); ;
                }
                bindToDefaultPort = true;
                UdpClient recClient = new UdpClient();
                // This has to be set before Bind, so the socket is created unbound and bound
                // afterwards.
                recClient.ExclusiveAddressUse = false;
                recClient.Client.Bind(local);
                lock (clientListeners)
                {
                    clientListeners.Add(recClient);
                }
                XmlDocument doc = new XmlDocument();
                // Received text is untrusted input, so DTD and external entity references are not
                // resolved.
                doc.XmlResolver = null;
                //now perpetually listen on the address
                while (true)
                {
                    var remote = new IPEndPoint(IPAddress.Any, 0);
                    // Blocks until a datagram arrives. Closing recClient or aborting the thread is
                    // the only way out of this loop.
                    var data = recClient.Receive(ref remote);
                    var receivedString = Encoding.UTF8.GetString(data);
                    if (!String.IsNullOrEmpty(receivedString))
                    {
                        try
                        {
                            // Unparsable XML, a missing tag (the [0] lookup yields null) or a
                            // non-numeric port throws, and the datagram is dropped.
                            doc.LoadXml(receivedString);
                            var serverInfo = new ServerInfo();
                            serverInfo.Name = doc.GetElementsByTagName("name")[0].InnerText;
                            serverInfo.Address = doc.GetElementsByTagName("ip")[0].InnerText;
                            serverInfo.Port = Int32.Parse(doc.GetElementsByTagName("port")[0].InnerText);
                            serverInfo.LastResponse = DateTime.Now;
                            // A server is identified by address plus port. A repeat reply only
                            // refreshes LastResponse, so the entry survives clearDeadServers.
                            var ser = _servers.Find(s => s.Address.ToString() == serverInfo.Address.ToString() && s.Port == serverInfo.Port);
                            if (ser == null)
                            {
                                lock (serversLock)
                                {
                                    _servers.Add(serverInfo);
                                }
                            }
                            else
                            {
                                ser.LastResponse = DateTime.Now;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                //this aborting is okay...
                if (!bindToDefaultPort)
                {
                    ports[String.Empty] = 0;
                }
                // Ends the abort here, so StopDiscoveringServers can abort this thread without the
                // abort propagating further.
                Thread.ResetAbort();
            }
            catch (Exception)
            {
                if (!bindToDefaultPort)
                {
                    ports[String.Empty] = 0;
                }
            }
        }

        //receive the broadcast request from a client and
        //send back a response with the address and port of the server

        private void ReceiveClientRequest(object arg)
        {
            bool bindToDefaultPort = false;
            try
            {
                IPAddress ip = (IPAddress)arg;
                // If no server port is free, the port is -1. The IPEndPoint constructor then
                // throws and the catch below runs.
                UdpClient recClient = new UdpClient(new IPEndPoint(ip, getNextAvailableServerPort(ip)));
                bindToDefaultPort = true;
                serverListeners.Add(recClient);
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                while (true)
                {
                    try
                    {
                        var remote = new IPEndPoint(IPAddress.Any, 0);
                        // A failed receive leaves this empty, and the empty-string check skips it.
                        byte[] data = new byte[0];
                        try
                        {
                            data = recClient.Receive(ref remote);
                        }
                        catch (Exception)
                        {
                        }
                        var receivedString = Encoding.UTF8.GetString(data);
                        if (!String.IsNullOrEmpty(receivedString))
                        {
                            try
                            {
                                doc.LoadXml(receivedString);
                                // The reply goes to the port named in the request, at the sender's
                                // address, not to the packet's source port. Clients receive on a
                                // separate socket from the one they broadcast with.
                                int clientPort = Int32.Parse(doc.GetElementsByTagName("port")[0].InnerText);
                                IPEndPoint clientEndpoint = new IPEndPoint(remote.Address, clientPort);
                                // Advertises the address of the interface that received the query,
                                // with the TCP port clients should connect to.
                                var serverMessage = Encoding.UTF8.GetBytes(makeBroadcastRequestMessage(new IPEndPoint(ip, _tcpPort)));
                                recClient.Send(serverMessage, serverMessage.Length, clientEndpoint);
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {
                // Adds a placeholder so serverListeners.Count changes and the start loop waiting
                // on it stops spinning.
                if (!bindToDefaultPort) serverListeners.Add(new UdpClient());
            }
        }

        private void SpamRequestInfo(object arg)
        {
            try
            {
                IPAddress ip = (IPAddress)arg;
                // Port 0 lets the system pick a free port for sending.
                IPEndPoint broadcastClientEP = new IPEndPoint(ip, 0);
                UdpClient broadcastClient = new UdpClient();
                broadcastClient.Client.Bind(broadcastClientEP);
                lock (clientBroadcasters)
                {
                    clientBroadcasters.Add(broadcastClient);
                }

                while (true)
                {
                    // The server may have bound any entry in the pool, so each round sends one
                    // broadcast per candidate port.
                    foreach (int port in _serverPorts)
                    {
                        IPEndPoint serverInfoPort = new IPEndPoint(IPAddress.Broadcast, port);
                        var serverMessage = new byte[0];
                        lock (ports)
                        {
                            // The query carries this interface's listening port from ports.
                            // Replies go there, to ReceiveServerReply.
                            serverMessage = Encoding.UTF8.GetBytes(makeBroadcastRequestMessage(new IPEndPoint(ip, ports[ip.ToString()])));
                        }
                        broadcastClient.Send(serverMessage, serverMessage.Length, serverInfoPort);
                    }
                    clearDeadServers();
                    Thread.Sleep(SpamWait);
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
            catch (Exception)
            {
            }
        }

        private string makeBroadcastRequestMessage(IPEndPoint ipe)
        {
            string serverName = String.IsNullOrEmpty(_serverName) ? Dns.GetHostName() : _serverName;
            string ip = ipe.Address.ToString();
            var port = ipe.Port;
            return "<serverdiscovery><name>" + serverName + "</name><ip>" + ip +
                   "</ip><port>" + port + "</port></serverdiscovery>";
        }

        /// <summary>
        /// Builds a new list and swaps it in instead of removing entries from _servers while
        /// enumerating it. Holds the lock that ReceiveServerReply takes to add a reply, so a reply
        /// cannot change the list during the loop.
        /// </summary>
        private void clearDeadServers()
        {
            var updated = new List<ServerInfo>();
            lock (serversLock)
            {
                foreach (var serverInfo in _servers)
                {
                    if (!((DateTime.Now - serverInfo.LastResponse).TotalSeconds > 5))
                    {
                        //updated list containing all the servers that are still alive
                        //after 5 seconds
                        updated.Add(serverInfo);
                    }
                }
                _servers = updated;
            }
        }

        /////////////////////////////////////////////
        //  the public methods
        /////////////////////////////////////////////

        public class UnableToBindLocalServerPort : System.ApplicationException
        {
            public UnableToBindLocalServerPort() { }
        }

        public class UnableToBindLocalClientPort : System.ApplicationException
        {
            public UnableToBindLocalClientPort() { }
        }

        /// <summary>
        /// Stops server listening on every registered instance, then starts this one.
        /// </summary>
        public void StartAllListening()
        {
            StopAllListening();
            var host = Dns.GetHostEntry(Dns.GetHostName());
            // Skipped when already listening, or when loopback is the host's only address.
            if (serverListening.Count == 0 && !(host.AddressList.Length == 1
                && host.AddressList[0].Equals(IPAddress.Loopback)))
            {
                //instead of making multiple servers, just create a new listener that takes in client class
                //requests and sends them back.  so you need two ports for one sever per network interface.
                //the port for inter-server communication, and the port of the server itself that client needs
                //to connect to.  when the client receives the request, it binds and sets up a ServerInfo to
                //be kept until the clean-up just like the client listener.

                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        try
                        {
                            var serverThread = new Thread(ReceiveClientRequest);
                            serverThread.IsBackground = true;
                            serverListening.Add(serverThread);
                            // Waits until the new thread has bound a listener or added a
                            // placeholder. Each interface is then fully set up before the next one
                            // starts.
                            var serverIndex = serverListeners.Count;
                            serverThread.Start(ip);
                            while (serverListeners.Count == serverIndex) Thread.Sleep(1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

        }

        public void StartListening()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            if (serverListening.Count == 0 && !(host.AddressList.Length == 1
                && host.AddressList[0].Equals(IPAddress.Loopback)))
            {
                //instead of making multiple servers, just create a new listener that takes in client class
                //requests and sends them back.  so you need two ports for one sever per network interface.
                //the port for inter-server communication, and the port of the server itself that client needs
                //to connect to.  when the client receives the request, it binds and sets up a ServerInfo to
                //be kept until the clean-up just like the client listener.

                foreach (IPAddress ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        try
                        {
                            var serverThread = new Thread(ReceiveClientRequest);
                            serverThread.IsBackground = true;
                            serverListening.Add(serverThread);
                            var serverIndex = serverListeners.Count;
                            serverThread.Start(ip);
                            while (serverListeners.Count == serverIndex) Thread.Sleep(1);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }

        }

        public static void StartInstance(int port, string serverName)
        {
            var d = GetInstance(port);
            d.ServerName = serverName;
            d.StartListening();
        }

        public static void StopInstance(int port)
        {
            if (Instances.Any(i => i._tcpPort == port))
            {
                var d = Instances.Single(w => w._tcpPort == port);
                d.StopListening();
            }
        }

        /// <summary>
        /// Aborting first and then closing also releases threads blocked in Receive.
        /// </summary>
        public void StopListening()
        {
            foreach (var t in serverListening) t.Abort();
            foreach (var s in serverListeners) s.Close();
            serverListening.Clear();
            serverListeners.Clear();
        }

        public static void StopAllListening()
        {
            foreach (var i in Instances)
            {
                foreach (var t in i.serverListening) t.Abort();
                foreach (var s in i.serverListeners) s.Close();
                i.serverListening.Clear();
                i.serverListeners.Clear();
            }
        }

        /// <summary>
        /// On a loopback-only host, no network discovery is attempted. A fixed loopback entry on
        /// port 4329 is added instead. No broadcasting thread runs, so that entry is never pruned.
        /// </summary>
        public void StartDiscoveringServers()
        {
            StopDiscoveringServers();
            var host = Dns.GetHostEntry(Dns.GetHostName());
            if (host.AddressList.Length == 1 && host.AddressList[0].Equals(IPAddress.Loopback))
            {
                var sin = new ServerInfo(IPAddress.Loopback.ToString(), 4329, Dns.GetHostName());
                lock (serversLock)
                {
                    _servers.Add(sin);
                }
            }
            else
            {
                //start the threads that listen out for the server replies and
                //start the threads that spam the network asking for servers
                if (clientListening.Count == 0)
                {
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            var clientListeningThread = new Thread(ReceiveServerReply);
                            clientListeningThread.IsBackground = true;
                            clientListening.Add(clientListeningThread);
                            // Each listener must publish its port in ports before the broadcasting
                            // threads start, because they read ports[ip] on every round.
                            var portCount = ports.Count;
                            clientListeningThread.Start(ip);
                            while (ports.Count == portCount && clientListeningThread.IsAlive) Thread.Sleep(1);
                        }
                    }
                }
                if (clientBroadcasting.Count == 0)
                {
                    foreach (IPAddress ip in host.AddressList)
                    {
                        if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                        {
                            var clientBroadcastingThread = new Thread(SpamRequestInfo);
                            clientBroadcastingThread.IsBackground = true;
                            clientBroadcasting.Add(clientBroadcastingThread);
                            clientBroadcastingThread.Start(ip);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops only the broadcasting threads. Listeners, sockets and the thread lists are left as
        /// they are.
        /// </summary>
        public void StopSpammers()
        {
            foreach (var spammer in clientBroadcasting)
            {
                spammer.Abort();
            }
        }
        public void StopDiscoveringServers()
        {
            foreach (var t in clientBroadcasting) t.Abort();
            foreach (var t in clientListening) t.Abort();
            foreach (var c in clientBroadcasters) c.Close();
            foreach (var c in clientListeners) c.Close();
            clientBroadcasters.Clear();
            clientListeners.Clear();
            clientBroadcasting.Clear();
            clientListening.Clear();
            // Cleared so the next start can add the same addresses again and count new entries
            // from zero.
            ports.Clear();
        }

    }
}
