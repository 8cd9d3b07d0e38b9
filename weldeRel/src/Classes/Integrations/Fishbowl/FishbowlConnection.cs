using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security;
using System.Text;
using System.Xml.Linq;

namespace weldeRel.Classes.Integrations.Fishbowl
{
    /// <summary>
    /// A session with a Fishbowl inventory server over its XML socket interface: every request is
    /// an FbiXml document carrying the session key, sent with a 4-byte big-endian length before
    /// it, and answered the same way. Login opens the session; the Get methods read one record
    /// each and hand the raw response to the record's Parse.
    /// </summary>
    public class FishbowlConnection
    {
        /// <summary>
        /// How this client names itself to the server; the administrator approves it there once.
        /// </summary>
        private const string ApplicationId = "2001";
        private const string ApplicationName = "melvaLia";
        private const string ApplicationDescription = "Stores inventory records as document profiles";

        private readonly string _server;
        private readonly int _port;
        private string _key = String.Empty;

        public FishbowlConnection(string server, int port)
        {
            _server = server;
            _port = port;
        }

        /// <summary>
        /// Logs in and keeps the session key; the result is the status code of the answer.
        /// </summary>
        public FishbowlErrorCodes Login(string username, string password)
        {
            string passwordHash;
            using (MD5 md5 = MD5.Create())
            {
                passwordHash = Convert.ToBase64String(md5.ComputeHash(Encoding.UTF8.GetBytes(password ?? String.Empty)));
            }
            string request = String.Format("<LoginRq><IAID>{0}</IAID><IAName>{1}</IAName><IADescription>{2}</IADescription><UserName>{3}</UserName><UserPassword>{4}</UserPassword></LoginRq>",
                ApplicationId, ApplicationName, ApplicationDescription, SecurityElement.Escape(username ?? String.Empty), passwordHash);

            XElement response = XElement.Parse(Send(request));
            XElement key = response.Descendants("Key").FirstOrDefault();
            if (key != null)
                _key = key.Value;

            XElement loginRs = response.Descendants("LoginRs").FirstOrDefault() ?? response.Descendants("FbiMsgsRs").FirstOrDefault();
            int status;
            if (loginRs == null || loginRs.Attribute("statusCode") == null || !Int32.TryParse(loginRs.Attribute("statusCode").Value, out status))
                return FishbowlErrorCodes.Unknown;
            return (FishbowlErrorCodes)status;
        }

        public Customer GetCustomer(string customerName)
        {
            return Customer.Parse(Send(String.Format("<CustomerGetRq><Name>{0}</Name></CustomerGetRq>", SecurityElement.Escape(customerName))));
        }

        public Vendor GetVendor(string vendorName)
        {
            return Vendor.Parse(Send(String.Format("<VendorGetRq><Name>{0}</Name></VendorGetRq>", SecurityElement.Escape(vendorName))));
        }

        public SalesOrder GetSalesOrder(string salesOrderNumber)
        {
            return SalesOrder.Parse(Send(String.Format("<LoadSORq><Number>{0}</Number></LoadSORq>", SecurityElement.Escape(salesOrderNumber))));
        }

        /// <summary>
        /// The server lists the purchase orders of a location group; the one with the number is
        /// picked out of the list.
        /// </summary>
        public PurchaseOrder GetPurchaseOrder(string locationGroup, string purchaseOrderNumber)
        {
            return PurchaseOrder.Parse(Send(String.Format("<GetPOListRq><LocationGroup>{0}</LocationGroup></GetPOListRq>", SecurityElement.Escape(locationGroup))), purchaseOrderNumber);
        }

        /// <summary>
        /// One request on its own connection; the session lives in the key, not in the socket.
        /// </summary>
        private string Send(string message)
        {
            string xml = String.Format("<?xml version=\"1.0\" encoding=\"UTF-8\"?><FbiXml><Ticket><Key>{0}</Key></Ticket><FbiMsgsRq>{1}</FbiMsgsRq></FbiXml>",
                SecurityElement.Escape(_key), message);
            byte[] body = Encoding.UTF8.GetBytes(xml);

            using (TcpClient client = new TcpClient(_server, _port))
            using (NetworkStream stream = client.GetStream())
            {
                byte[] length = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length));
                stream.Write(length, 0, length.Length);
                stream.Write(body, 0, body.Length);
                stream.Flush();

                int responseLength = IPAddress.NetworkToHostOrder(BitConverter.ToInt32(ReadExactly(stream, 4), 0));
                return Encoding.UTF8.GetString(ReadExactly(stream, responseLength));
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("The Fishbowl server closed the connection.");
                read += n;
            }
            return buffer;
        }
    }
}
