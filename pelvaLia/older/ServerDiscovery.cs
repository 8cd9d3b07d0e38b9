using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Net.Sockets;
using System.Net;
using System.Xml;       // using XML to transfer info.
using System.IO;        // for error checking
using System.IO.Ports;

namespace pelvaLia
{
    /// <summary>
    /// A singleton.  Only 1 instance of this class can ever be created.
    /// This is a bit complex.  In a server/client, it would be easier to have a dedicated server address
    /// (which clients could then use to make a TCP connection), but that is not the architecture of
    /// taskforce.  In taskforce, we have anyone can be a server or client on their local subnet (unusually - in corporations at least - 
    /// there is usually a dedicated server program running on an external server somewhere).
    /// </summary>
    public class ServerDiscovery
    {
        /// <summary>
        /// For every local IPaddress (as most computers have both a IPv4 and a 6), there will be a UDPlistener on a unique port.
        /// Each of these listeners will be running in a seperate thread.  (Not using asynch because it is easier this way,
        /// and the extra overhead is minimal, since the majority of time those threads will be blocking, waiting for a message.)
        /// The below two structures keep track of the listeners & threads.
        /// </summary>
        private List<Thread> serverListening; //multiple servers may exist...so keep track of them all for closing clean
        private List<Thread> clientBroadcasting; //multiple spammers may exist...so keep track of them too
        private List<Thread> clientListening; //multiple clients may exist...so keep track of them too
        private List<UdpClient> clientListeners;  //clients will use one port to send spam messages to servers, and another to listen for server replies
        private List<UdpClient> serverListeners; // servers are used synchonously, but spamming/listening are done asynch
        private List<UdpClient> clientBroadcasters;

        /// <summary>
        /// Because many clients can exist (if they are on different subnets), they need differnt ports in order to hear server replies.
        /// Because we need a huge amount of ports if we want to have lots of clients on the same subnet, we will
        /// reserve just a few ports in reserve to help local clients find servers.
        /// </summary>
        private int[] _serverPorts = {49379, 51293, 53969, 55469, 57831, 59507, 61617, 63725, 65083, 2344};
        /// <summary>
        /// Probed in order and the first free one is taken, so at most ten client listeners per
        /// address. Reordering changes which port each listener gets.
        /// </summary>
        private int[] _clientPorts = {49009, 50293, 53909, 55409, 57801, 50507, 61607, 63705, 65086, 23440};

        /** PRIVATE CONSTRUCTOR 
         * However it is used...(client, server, host/server)
         * it must have an instance of ServerDiscovery and an instance of the thread that
         * will listen for server broadcasts.
         */
        private ServerDiscovery()
        {
            // SpamWait is in milliseconds between broadcast rounds. 4329 is the TCP port servers
            // advertise unless TCPPort is set.
            SpamWait = 1000;  
            _servers = new List<ServerInfo>();
            _tcpPort = 4329; // default tcp port for the application to listen on
            _serverName = string.Empty;
            clientListeners = new List<UdpClient>();
            clientListening = new List<Thread>();
            clientBroadcasting = new List<Thread>();
            clientBroadcasters = new List<UdpClient>();   // a list of the spamRequestInfo sockets
            serverListeners = new List<UdpClient>();

            serverListening = new List<Thread>();
            ports = new Dictionary<string, int>();  
        }


        /** PUBLIC FIELDS & CONST VARIABLES */
        /// <summary>
        /// To save space, this dictionary will use the ip address of an interface as the Key
        /// and the Port it is listening on as the value.  Server will then respond by:  ip:Port with ip:tcpport.
        /// if a key of "" exists, that means no ports to spam on that ip.
        /// </summary>
        public int SpamWait { get; set; }    // how many milliseconds to wait between each round of message spam
        private Dictionary<string, int> ports;
        public class UnableToBindLocalServerPort : ApplicationException { }
        public class UnableToBindLocalClientPort : ApplicationException { }

        /// <summary>
        /// Also true for the single loopback entry added when the host has no other address.
        /// </summary>
        public bool ServerFound { get { return _servers.Count > 0; } }

        private List<ServerInfo> _servers;
        public List<ServerInfo> Servers  //the list of servers - user of driver should read this and add all ServerDiscovery's events to their calls
        {
            get { return _servers; }
            set { _servers = value; }
        }
        /// <summary>
        /// TCP port for the application the driver is in.  Programs that use my DLL must set this property appropriately
        /// </summary>
        public int TCPPort
        {
            get { return _tcpPort; }
            set { _tcpPort = value; }
        }
        private int _tcpPort;

        /// <summary>
        /// Name of the Server.  Programs that use my DLL must set this appropriately
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
            set { _serverName = value; }
        }
        private string _serverName;



        /// <summary>
        /// Singleton Pattern.  There can only ever be 1 instance of this class.
        /// </summary>
        private static ServerDiscovery _instance = null;
        public static ServerDiscovery Instance
        {
            get
            {
                if( _instance == null)
                    _instance = new ServerDiscovery();
                return _instance;
            }
        }

        /// <summary>
        /// Since ServerDiscovery uses shared network resources, it is impossible to make a single 
        /// complete reset of every field.  So, instead, we will just reset the instance which
        /// will cause garbage collector...hopefully...to get rid of the unusable resources.
        /// </summary>
        public static void ResetInstance()
        {
            // The old instance's threads and sockets are not stopped here, so call StopListening
            // and StopDiscoveringServers first.
            _instance = null;
        }




        /// <summary>
        /// This method will return the first available client broadcast port
        /// It will advance through the known reserved client ports to look for a port that is not already taken.
        /// If more than the maximum number of clients ask for a port, it will return -1.
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        int getNextAvailableClientPort(IPAddress ip)
        {
            foreach (int possiblePort in _clientPorts)
            {
                if (!isUDPPortTaken(ip, possiblePort))
                {
                    return possiblePort;
                }
            }
            return -1; // no ports were available
        }


        /// <summary>
        /// This method will return the first available server port that a local UDP listener can reserve.
        /// It will advance through the known reserved server ports to look for a port that is not already taken.
        /// If more than the maximum number of servers ask for a port, it will return -1.
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        int getNextAvailableServerPort(IPAddress ip)
        {
            foreach (int possiblePort in _serverPorts)
            {
                if (!isUDPPortTaken(ip, possiblePort))
                {
                    return possiblePort;
                }
            }
            return -1; // no ports were available
        }


        /// <summary>
        /// Returns true if the specified IP address / udp port is containing another app
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="port"></param>
        /// <returns></returns>
        bool isUDPPortTaken(IPAddress ip, int port)
        {
            try
            {
                // Binding and releasing the port is the probe, and a SocketException means another
                // socket holds it. The 20 ms pause comes after the port is released and before the
                // caller binds it.
                using (UdpClient u = new UdpClient(new IPEndPoint(ip, port))) // try to use the port temporarily
                {                                                             // using requires object to implement dispose, which is called automatically
                    u.Close();
                }

                Thread.Sleep(20);
                return false;     // port was not taken by anyone because no exception was thrown
            }
            catch (SocketException)  // exception thrown because port already in use
            {
                return true; // in this context, port is in use
            }
        }

        /// <summary>
        /// This function blocks FOREVER waiting to receive a reply from a server.
        /// For this reason, it should be run in a thread seperate from the user app.
        /// When run on 2 different computers at the same time, the same ip of the server
        /// may be seen.  This doesn't appear to cause problems.
        /// </summary>
        /// <param name="arg">an IPaddress object specifying this client's ip</param>
        private void ReceiveServerReply(object arg)
        {
            bool hadAnError = false;  // if there is an error with the networking, then assume no clients are here
            try
            {
                IPAddress ip = (IPAddress)arg;

                int port = getNextAvailableClientPort(ip);
                if (port < 0)
                {
                    StreamWriter sw = File.AppendText("debug_log.txt");
                    sw.WriteLine("\n\n\n");
                    sw.WriteLine("---------------" + DateTime.Now.ToLongTimeString() + "---------------");
                    sw.Write("ServerDiscovery could not bind to any client listening port.");
                    sw.Flush();
                    sw.Close();
                }
                IPEndPoint ipe = new IPEndPoint(ip, port);
                lock (ports)
                {
                    ports.Add(ip.ToString(), ipe.Port); // keep track of which ports this client has used to listen for server thread
                }
                // From here on hadAnError is true, which marks that setup finished, so the catch
                // blocks leave ports alone. If anything before this throws, they add the "" key
                // instead, so ports.Count still grows and the wait loop in StartDiscoveringServers
                // ends.
                hadAnError = true;

                UdpClient u = new UdpClient();
                // Must be set before Bind, since the socket option cannot change once the socket
                // is bound.
                u.ExclusiveAddressUse = false;  // need multiple clients on the same computer supported (different users logged onto
                                                // win7, for example)
                u.Client.Bind(ipe);
                lock (clientListeners)
                {
                    clientListeners.Add(u);
                }

                XmlDocument doc = new XmlDocument();
                // With no resolver, received XML cannot make the parser fetch external DTDs or
                // entities.
                doc.XmlResolver = null;

                while (true)
                {
                    IPEndPoint tempIpe = new IPEndPoint(IPAddress.Any, 0);
                    byte[] receivedMessage = u.Receive(ref tempIpe);
                    string message = Encoding.UTF8.GetString(receivedMessage);
                    if (!String.IsNullOrEmpty(message))
                    {
                        try
                        {
                            // add the server to the list
                            doc.LoadXml(message);
                            ServerInfo newServer = new ServerInfo();
                            // A missing tag gives a null item and a bad port fails int.Parse.
                            // Either throws into the empty catch below, so that message is dropped
                            // and the loop keeps receiving.
                            newServer.Name = doc.GetElementsByTagName("name")[0].InnerText;
                            newServer.Address = doc.GetElementsByTagName("ip")[0].InnerText;
                            newServer.Port = int.Parse(doc.GetElementsByTagName("port")[0].InnerText);
                            newServer.LastResponse = DateTime.Now;

                            // if the server hasn't been seen yet, add it...
                            ServerInfo result = _servers.Find(s => s.Address.ToString() == newServer.Address.ToString() && s.Port == newServer.Port);
                            if (result == null)
                            {
                                lock (_servers)
                                {
                                    _servers.Add(newServer);
                                }
                            }
                            else // server already in Server list, so just update its Last Response
                            {
                                result.LastResponse = DateTime.Now;
                            }
                        }
                        catch // receiving thread should never die......
                        { }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                if (!hadAnError)
                    ports[string.Empty] = 0; // indicates that no ports were available
                // Without ResetAbort the abort would be rethrown at the end of this catch. With it
                // the thread returns normally.
                Thread.ResetAbort();          // allow thread to continue even though we know it's dying
            }
            catch  // some other error occurred, thread will die and info cannot be retrieved!
            {
                if (!hadAnError)
                    ports[string.Empty] = 0; // indicates that no ports were available
            }
        }

        /// <summary>
        ///  This function opens a UDP socket on a local ip address and waits FOREVER for messages.
        ///  For this reason, it is neccessary to put this function's call in another thread,
        ///  and for there to be a method in which to end the thread (maybe a "stopListener" method).
        ///  This function should be ran in a seperate thread for every IP address eligible to receive UDP broadcasts.
        /// </summary>
        /// <param name="arg"></param>
        private void ReceiveClientRequest(object arg)
        {
            bool hadAnError = false;  // if there is an error with the networking, then assume no servers are here
            try
            {
                IPAddress ip = (IPAddress)arg;
                UdpClient u = new UdpClient(new IPEndPoint(ip, getNextAvailableServerPort(ip)));
                serverListeners.Add(u);
                hadAnError = true;
                
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;

                while (true)
                {
                    IPEndPoint tempIpe = new IPEndPoint(IPAddress.Any, 0);
                    byte[] receivedMessage = u.Receive(ref tempIpe);
                    string message = Encoding.UTF8.GetString(receivedMessage);
                    if (!String.IsNullOrEmpty(message))
                    {
                        try
                        {
                            // Get the IP Address and UDP port the server should respond to
                            doc.LoadXml(message);
                            IPAddress temp = IPAddress.Parse(doc.GetElementsByTagName("ip")[0].InnerText);
                            // A request whose <ip> differs from the packet's sender address gets
                            // no reply.
                            if (!temp.Equals(tempIpe.Address))
                                continue;   // replies only go back to the address the request came from
                            int clientUDPBroadcastPort = int.Parse(doc.GetElementsByTagName("port")[0].InnerText);
                            // Replies go to the sender's address at the listening port named in
                            // the request.
                            IPEndPoint iep = new IPEndPoint(tempIpe.Address, clientUDPBroadcastPort);

                            // Reply to the client
                            byte[] sendBytes = Encoding.UTF8.GetBytes( makeBroadcastRequestMessage( new IPEndPoint(ip, _tcpPort) ) );
                            u.Send(sendBytes, sendBytes.Length, iep); 
                        }
                        catch( Exception )                                   // this thread should not go away!
                        { }
                    }
                }
            }
            catch (Exception )                    // thread or udp client "super-constructor" has an error, so add a dummy for cleanup purposes
            {
                // The dummy client keeps serverListeners.Count growing even when binding failed,
                // so the wait loop in StartListening ends. StopListening later closes it with the
                // rest.
                if (!hadAnError)
                    serverListeners.Add(new UdpClient());
            }
        }

        /// <summary>
        /// This thread will spam UDP information to the supplied local ip address.
        /// When started as a thread, this method will run until aborted from the StopDiscoveringServers method.
        /// </summary>
        /// <param name="arg"></param>
        private void SpamRequestInfo(object arg)
        {
            try
            {
                IPAddress ip = (IPAddress)arg;
                // The OS picks the send port here. Replies are never read from this socket.
                IPEndPoint ipe = new IPEndPoint(ip, 0);   // 0 defaults it to any unused port
                UdpClient u = new UdpClient();
                u.Client.Bind(ipe);                
                lock (clientBroadcasters)
                {
                    clientBroadcasters.Add(u);
                }
            
                while (true)
                {
                    // Every round goes to all ten server ports, so a server bound to any of them
                    // is reached whichever port it got.
                    foreach ( int port in _serverPorts)  // to all server ports (which will be sent even for clients listening on a non-server port).
                    {
                        IPEndPoint iep;
                        iep = new IPEndPoint(IPAddress.Broadcast, port);
                        byte[] sendBytes;
                        lock (ports)
                        {
                            // The request carries this client's listening port, not the
                            // broadcaster's own port, so the server's reply reaches the receiving
                            // thread.
                            sendBytes = Encoding.UTF8.GetBytes(makeBroadcastRequestMessage(new IPEndPoint(ip, ports[ip.ToString()])));
                        }
                        u.Send(sendBytes, sendBytes.Length, iep); // broadcast request for info to UDP subnet


                    }
                    // Runs once per round on each spammer thread.
                    clearDeadServers();
                    // With the default of 1000 ms, each address re-broadcasts to all ten ports
                    // about once a second.
                    Thread.Sleep(SpamWait);
                }
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();          // allow thread to continue even though we know it's dying
            }
            catch  // some other error occurred, thread may be dying do to ports being unavailable
            {
             
            }
        }

        /// <summary>
        /// This function makes a broadcast request message as an XML string,
        /// ready to be converted to bytes and network-ed out.
        /// </summary>
        /// <param name="ipe">The ipe argument contains information about the server's current listening ip and port.
        ///                   With this information, the server can then send its information to the client who started
        ///                   the UDP broadcast.
        /// </param>
        /// <returns></returns>
        private string makeBroadcastRequestMessage(IPEndPoint ipe)
        {
            // An empty or null ServerName falls back to the machine's host name.
            string serverName = string.IsNullOrEmpty(_serverName) ? Dns.GetHostName() : _serverName;
            string ip = ipe.Address.ToString();
            int port = ipe.Port;
            string doc = "<serverdiscovery>"
                          + "<name>" + serverName + "</name>"
                          + "<ip>" + ip + "</ip>"
                          + "<port>" + port.ToString() + "</port>"
                          + "</serverdiscovery>";
            return doc;
        }

        /// <summary>
        /// Removes servers that haven't been pinged from the server's list
        /// </summary>
        private void clearDeadServers()
        {
            List<ServerInfo> alive = new List<ServerInfo>();
            
            foreach(ServerInfo s in _servers)
            {
                if ((DateTime.Now - s.LastResponse).Seconds <= 5)  // haven't pinged in too long...get rid of it
                {
                    alive.Add(s);
                }
            }
            // The list object is replaced rather than emptied in place, so Servers returns the new
            // list from here on.
            _servers = alive;
        }

        /// <summary>
        /// Starts listening for client requests on every possible subnet interface.
        /// Uses C# Threads.
        /// </summary>
        public void StartListening()
        {
            // StopListening empties serverListening, so the Count check below passes on every
            // call, and repeated starts do not stack listeners.
            StopListening();

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
            // Nothing is started when the host's only address is loopback.
            if (serverListening.Count == 0 && ( // only do if no other servers happening (spamming)
                 (host.AddressList.Length != 1) || !host.AddressList[0].Equals(IPAddress.Loopback))) // and if the host is not just the loopback address
            {
                foreach (IPAddress x in host.AddressList)
                {
                    // Only IPv4 addresses get threads, since the requests go to
                    // IPAddress.Broadcast, an IPv4 address.
                    if (x.AddressFamily == AddressFamily.InterNetwork) // IPv4 
                    {
                        Thread t = new Thread(ReceiveClientRequest);
                        // Background threads do not keep the process alive on exit.
                        t.IsBackground = true;
                        serverListening.Add(t);
                        // The wait ends once the thread adds either its bound client or the dummy
                        // from its catch block. Threads therefore pick server ports one at a time.
                        int tempCount = serverListeners.Count;
                        t.Start(x);
                        while (serverListeners.Count == tempCount) Thread.Sleep(1); //wait for threads to add clients to the list
                    }
                }
            }
        }

        /// <summary>
        /// Stops spammers and listeners and closes connections safely
        /// </summary>
        public void StopListening()
        {
            // kill all Threads
            foreach (Thread t in serverListening)
                t.Abort();  

            // close all UdpClients
            foreach (UdpClient serverListener in serverListeners)
                serverListener.Close();

            serverListening.Clear();
            serverListeners.Clear();

        }

        /// <summary>
        /// Starts spamming all local ip addresses for any Taskforce Servers on the network.
        /// </summary>
        public void StartDiscoveringServers()
        {
            StopDiscoveringServers();      // just start over in case a StopDiscovering function wasn't called

            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());
           
            // if the only ip address of this computer is the loopback address
            //    (which means that this computer isn't connected to any other computers)
            if(host.AddressList.Length == 1 && host.AddressList[0].Equals(IPAddress.Loopback))
            {
                // With only a loopback address no threads are started, and one local entry is
                // added using the default TCP port 4329 and the host name.
                ServerInfo server = new ServerInfo(IPAddress.Loopback.ToString(), 4329, Dns.GetHostName());
                lock (_servers)
                {
                    _servers.Add(server); // since no client listening threads were created, must add the server seperately
                }
            }  
            else 
            {
                // Both counts are zero here after the StopDiscoveringServers call above.
                if (clientListening.Count == 0) // if not already running client listening threads...
                {
                    foreach (IPAddress x in host.AddressList)
                    {
                        if (x.AddressFamily == AddressFamily.InterNetwork) // IPv4 
                        {
                            Thread t = new Thread(ReceiveServerReply);
                            clientListening.Add(t);
                            // Each listener thread is started and waited on in turn until its
                            // entry lands in ports. The next thread then probes the client ports
                            // only after this one has bound, so two threads do not pick the same
                            // free port.
                            int tempCount = ports.Count;
                            t.Start(x);
                            while (ports.Count == tempCount) Thread.Sleep(1); //wait for threads to add clients to the list
                            
                        }
                    }
                }

                // Spammers start only after every listener has its key in ports, because
                // SpamRequestInfo reads ports[ip] to tell servers where to reply.
                if (clientBroadcasting.Count == 0) // if not already running client spamming threads
                {
                    foreach (IPAddress x in host.AddressList)
                    {
                        if (x.AddressFamily == AddressFamily.InterNetwork) // IPv4 
                        {
                            Thread t = new Thread(SpamRequestInfo);
                            clientBroadcasting.Add(t);
                            t.Start(x);
                        }
                    }
                }    
            }
        }

        /// <summary>
        /// Stops the client's broadcasting thread (but leaves the listerners running)
        /// </summary>
        public void StopSpammers()
        {
            // The threads are aborted but the lists are not cleared and the sockets stay open
            // until StopDiscoveringServers.
            foreach (Thread t in clientBroadcasting)
            {
                t.Abort();
            }
        }


        /// <summary>
        /// Stops spamming and listening for any servers.  All servers that were in the list will return after this method
        /// is successfully called, so if you don't want to lose the server, save the list first.
        /// </summary>
        public void StopDiscoveringServers()
        {
            // kill all Threads
            foreach (Thread t in clientBroadcasting)
                t.Abort();  // a thread does not have to be marked as background in .NET to have Abort called.
            foreach (Thread  t in clientListening)
                t.Abort();  // (in win32 threads, must check if thread is safe to be aborted.)

            // close all UdpClients
            foreach (UdpClient broadcaster in clientBroadcasters)
                broadcaster.Close();
            // Closing the sockets ends any Receive still blocked in a listener thread.
            foreach (UdpClient listener in clientListeners)
                listener.Close();

            clientBroadcasters.Clear();
            clientListeners.Clear();
            clientBroadcasting.Clear();
            clientListening.Clear();
            // Listener threads use Dictionary.Add for their ip key, which throws on a duplicate,
            // so ports must be empty before the next start.
            ports.Clear();

        }



    }
}
