using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using weldeRel.Classes.Integrations.Fishbowl;
using weldeRel.Data.Profiling;
using Xunit;

namespace weldeRel.Tests
{
    public class FishbowlConnectionTests
    {
        /// <summary>
        /// Answers length-prefixed FbiXml requests on loopback, one connection per request.
        /// </summary>
        private static List<string> Serve(TcpListener listener, params string[] answers)
        {
            var requests = new List<string>();
            var thread = new Thread(() =>
            {
                foreach (string answer in answers)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream stream = client.GetStream())
                    {
                        var reader = new BinaryReader(stream);
                        int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
                        lock (requests)
                            requests.Add(Encoding.UTF8.GetString(reader.ReadBytes(length)));
                        byte[] body = Encoding.UTF8.GetBytes(answer);
                        byte[] prefix = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length));
                        stream.Write(prefix, 0, prefix.Length);
                        stream.Write(body, 0, body.Length);
                    }
                }
            }) { IsBackground = true };
            thread.Start();
            return requests;
        }

        [Fact]
        public void LogsInThenFillsAProfileFromACustomer()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                List<string> requests = Serve(listener,
                    "<FbiXml><Ticket><UserID>1</UserID><Key>k-42</Key></Ticket><FbiMsgsRs statusCode=\"1000\"><LoginRs statusCode=\"1000\"/></FbiMsgsRs></FbiXml>",
                    "<FbiXml><Ticket><Key>k-42</Key></Ticket><FbiMsgsRs statusCode=\"1000\"><CustomerGetRs statusCode=\"1000\"><Customer><Name>Acme &amp; Co</Name>" +
                    "<Status>Normal</Status><Addresses><Address><Street>1 Main St</Street><City>Boston</City><Default>true</Default></Address></Addresses>" +
                    "</Customer></CustomerGetRs></FbiMsgsRs></FbiXml>");
                var connection = new FishbowlConnection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);

                Assert.Equal(FishbowlErrorCodes.Success, connection.Login("admin", "secret"));
                Customer customer = connection.GetCustomer("Acme & Co");

                var profile = new AldenoProfile { Attributes = new List<AldenoAttribute>
                {
                    new AldenoAttribute { DisplayName = "Name" },
                    new AldenoAttribute { DisplayName = "City" },
                    new AldenoAttribute { DisplayName = "Other", Value = "kept" },
                } };
                customer.FillProfile(profile);
                Assert.Equal("Acme & Co", profile.Attributes[0].Value);
                Assert.Equal("Boston", profile.Attributes[1].Value);
                Assert.Equal("kept", profile.Attributes[2].Value);

                Assert.Contains("<UserName>admin</UserName>", requests[0]);
                Assert.DoesNotContain("secret", requests[0]);
                // The session key of the login goes with the next request, the name escaped.
                Assert.Contains("<Key>k-42</Key>", requests[1]);
                Assert.Contains("<Name>Acme &amp; Co</Name>", requests[1]);
            }
            finally
            {
                listener.Stop();
            }
        }

        [Fact]
        public void RefusedLoginGivesTheServersCode()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                Serve(listener, "<FbiXml><Ticket/><FbiMsgsRs statusCode=\"1000\"><LoginRs statusCode=\"1120\"/></FbiMsgsRs></FbiXml>");
                var connection = new FishbowlConnection("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);

                Assert.Equal(FishbowlErrorCodes.InvalidLogin, connection.Login("admin", "wrong"));
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
