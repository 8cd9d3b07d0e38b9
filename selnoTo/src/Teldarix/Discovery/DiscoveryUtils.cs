/*
 * Returns the first port in the caller's sequence that can currently be bound as a UDP endpoint on
 * the given address, testing each port in order by binding to it and releasing it at once; -1
 * means no port in the sequence could be bound.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace selnoTo.Teldarix.Discovery
{
    public static class DiscoveryUtils
    {
        public static int GetNextAvailablePort(IPAddress ip, IEnumerable<int> ports)
        {
            foreach (int port in ports)
            {
                if (IsUdpPortOpen(ip, port))
                {
                    return port;
                }
            }

            return -1;
        }

        private static bool IsUdpPortOpen(IPAddress ip, int port)
        {
            try
            {
                // A port that is already bound makes this constructor throw SocketException, which
                // is reported as unavailable; the socket is closed before returning, so the port
                // is not kept for the caller.
                using (UdpClient client = new UdpClient(new IPEndPoint(ip, port)))
                {
                    client.Close();
                }
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }
    }
}
