/*
 * Holds a discovered server's address, port, last response time and default URL; the parameterless
 * constructor marks it as unset with port -1 and an empty address.
 */
using System;

namespace selnoTo.Teldarix.Discovery
{
    public class ServerInfo
    {
        public string Address { get; set; }
        public int Port { get; set; }
        public DateTime LastResponse { get; set; }
        public string DefaultUrl { get; set; }

        public ServerInfo(string ipAddress, int port)
        {
            Port = port;
            Address = ipAddress;
        }

        public ServerInfo()
        {
            Port = -1;
            Address = string.Empty;
        }
    }
}
