using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using ExpressApiClient.Models;
using LoopbackHttp;
using Newtonsoft.Json.Linq;
using Xunit;
using Client = ExpressApiClient.ExpressApiClient;

namespace ExpressApiClient.Tests
{
    /// <summary>
    /// The process-wide client, created once with a token pair against the loopback server.
    /// </summary>
    public class ClientFixture : IDisposable
    {
        public LoopbackServer Server { get; private set; }
        public Client Client { get; private set; }

        public ClientFixture()
        {
            Server = new LoopbackServer();
            Client = Client.GetInstance(Server.BaseUrl, "ann", "pw", "6", "T1", "R1", new ExpressAccount { accountID = 5 }, "secret");
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class ExpressApiClientTests : IClassFixture<ClientFixture>
    {
        private readonly Client client;
        private readonly LoopbackServer server;

        public ExpressApiClientTests(ClientFixture fixture)
        {
            client = fixture.Client;
            server = fixture.Server;
            server.Clear();
        }

        [Fact]
        public void ListNodes()
        {
            server.Handler = q =>
            {
                if (q.Path == "/api/Node/Data")
                    return Reply.Json("[{\"id\":\"5\",\"accountID\":5,\"name\":\"Acme\",\"systemType\":1,\"hasChildren\":true}]");
                if (q.Path == "/api/Node/Children" && q.Query["id"] == "5")
                    return Reply.Json("[{\"id\":\"50\",\"accountID\":5,\"parentID\":\"5\",\"name\":\"Invoices\",\"systemType\":4}]");
                return new Reply { Status = 404 };
            };

            var account = client.GetNodes().Single();
            var cabinet = client.GetChildrens(long.Parse(account.id)).Single();

            Assert.Equal(ExpressNodeType.Account, account.systemType);
            Assert.Equal("Invoices", cabinet.name);
            Assert.Equal(ExpressNodeType.Cabinet, cabinet.systemType);
            Assert.All(server.Requests, r => Assert.Equal("GET", r.Method));
            Assert.StartsWith("Bearer ", server.Requests[1].Headers["Authorization"]);
        }

        [Fact]
        public void ClientFromTheFourArgumentGetInstance_SendsRequests()
        {
            server.Handler = q => q.Path == "/api/Node/Data" ? Reply.Json("[{\"id\":\"5\",\"name\":\"Acme\",\"systemType\":1}]") : new Reply { Status = 404 };
            // The process-wide instance is set aside so that this overload creates a new one.
            var instance = typeof(Client).GetField("expressApiClient", BindingFlags.NonPublic | BindingFlags.Static);
            var shared = instance.GetValue(null);
            instance.SetValue(null, null);
            try
            {
                using (var plain = Client.GetInstance(server.BaseUrl, "ann", "pw", "6"))
                {
                    Assert.Equal("Acme", plain.GetNodes().Single().name);
                }
            }
            finally
            {
                instance.SetValue(null, shared);
            }
        }

        [Fact]
        public void StreamPost_SendsEachExtraHeaderOnce()
        {
            server.Handler = q => Reply.Json("{}");
            using (var http = new System.Net.Http.HttpClient { BaseAddress = new Uri(server.BaseUrl) })
            using (var response = new Helpers.RequestsExecutor(http).ExecutePostRequest("api/FileUpload", new Dictionary<string, string> { { "X-Batch", "b1" } }, new MemoryStream(new byte[] { 1, 2, 3 }), "T1"))
            {
                Assert.NotNull(response);
            }

            Assert.Equal("b1", server.Requests.Single().Headers["X-Batch"]);
        }

        [Fact]
        public void CreateNode()
        {
            server.Handler = q =>
            {
                if (q.Method != "POST" || q.Path != "/api/Node") return new Reply { Status = 404 };
                var node = JObject.Parse(q.BodyText);
                node["id"] = "77";
                return Reply.Json(node.ToString());
            };

            var created = client.CreateNode(new ExpressNode { name = "April", parentID = "50", accountID = 5, systemType = ExpressNodeType.Folder });

            Assert.Equal("77", created.id);
            Assert.Equal("April", created.name);
            var sent = JObject.Parse(server.Requests.Single().BodyText);
            Assert.Equal("50", (string)sent["parentID"]);
            Assert.Equal(6, (int)sent["systemType"]);
            Assert.StartsWith("application/json", server.Requests.Single().Headers["Content-Type"]);
        }

        [Fact]
        public void ExpiredToken_IsRefreshedAndTheRequestRetried()
        {
            string refreshForm = null;
            int nodeCalls = 0;
            server.Handler = q =>
            {
                if (q.Path == "/Token")
                {
                    refreshForm = q.BodyText;
                    return Reply.Json("{\"access_token\":\"T2\",\"refresh_token\":\"R2\"}");
                }
                if (q.Path == "/api/Node/Data")
                {
                    return nodeCalls++ == 0 ? Reply.Json("{\"message\":\"expired\"}", 401) : Reply.Json("[{\"id\":\"5\",\"name\":\"Acme\",\"systemType\":1}]");
                }
                return new Reply { Status = 404 };
            };

            var nodes = client.GetNodes();

            Assert.Equal("Acme", nodes.Single().name);
            var form = HttpUtility.ParseQueryString(refreshForm);
            Assert.Equal("refresh_token", form["grant_type"]);
            Assert.Equal("R1", form["refresh_token"]);
            Assert.Equal("Bearer T2", server.Requests.Last().Headers["Authorization"]);
        }

        [Fact]
        public void Conflict_GivesNullWithoutAnErrorBox()
        {
            server.Handler = q => Reply.Json("{\"message\":\"exists\"}", 409);
            // The client's error handler is its message box; a recorder stands in for it here.
            var executor = typeof(Client).GetField("requestExecutor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            var showError = executor.GetType().GetField("ShowError", BindingFlags.NonPublic | BindingFlags.Instance);
            var box = showError.GetValue(executor);
            var shown = new List<string>();
            showError.SetValue(executor, (Action<string, string>)((message, status) => shown.Add(status)));
            try
            {
                Assert.Null(client.CreateNode(new ExpressNode { name = "April", parentID = "50" }));
            }
            finally
            {
                showError.SetValue(executor, box);
            }
            Assert.Empty(shown);
        }

        [Fact]
        public void UploadFileInChunks()
        {
            var data = Enumerable.Range(0, 4 * 1024 * 1024 + 10).Select(i => (byte)(i * 7)).ToArray();
            var puts = ServeUpload();

            client.StoreFile(77, new MemoryStream(data));

            var declared = JArray.Parse(server.Requests.First().BodyText).Single();
            Assert.Equal(77, (long)declared["nodeID"]);
            Assert.Equal(data.Length, (long)declared["length"]);
            Assert.Equal(new[] { "0", "4194304", data.Length.ToString() }, puts.Select(p => p.Query["index"]));
            Assert.Equal(new[] { "False", "False", "True" }, puts.Select(p => p.Query["complete"]));
            Assert.All(puts, p => Assert.Equal("up-1", p.Query["uploadIdentifier"]));
            Assert.Equal(data, Assemble(puts));
        }

        [Fact]
        public void UploadFile_ShortReads_GiveContiguousChunkIndexes()
        {
            var data = Enumerable.Range(0, 2_500_000).Select(i => (byte)(i * 13)).ToArray();
            var puts = ServeUpload();

            client.StoreFile(77, new TrickleStream(data, 1_000_000));

            Assert.Equal(new[] { "0", "1000000", "2000000", "2500000" }, puts.Select(p => p.Query["index"]));
            Assert.Equal(data, Assemble(puts));
        }

        [Fact]
        public void UploadFile_ChunkRefusedOnceForAnExpiredToken_ArrivesWholeAfterTheRefresh()
        {
            var data = Enumerable.Range(0, 4 * 1024 * 1024 + 10).Select(i => (byte)(i * 11)).ToArray();
            var puts = ServeUpload();
            var serve = server.Handler;
            bool refused = false;
            server.Handler = q =>
            {
                // The refresh token stays R1, which ExpiredToken_IsRefreshedAndTheRequestRetried expects.
                if (q.Path == "/Token")
                    return Reply.Json("{\"access_token\":\"T3\",\"refresh_token\":\"R1\"}");
                if (q.Method == "PUT" && q.Query["index"] == "4194304" && !refused)
                {
                    refused = true;
                    return Reply.Json("{\"message\":\"expired\"}", 401);
                }
                return serve(q);
            };

            client.StoreFile(77, new MemoryStream(data));

            Assert.Equal(data, Assemble(puts));
        }

        private List<RecordedRequest> ServeUpload()
        {
            var puts = new List<RecordedRequest>();
            server.Handler = q =>
            {
                if (q.Method == "POST" && q.Path == "/api/FileUpload")
                    return Reply.Json("[{\"nodeID\":77,\"uploadIdentifier\":\"up-1\"}]");
                if (q.Method == "PUT" && q.Path == "/api/FileUpload" && q.Query["id"] == "77")
                {
                    puts.Add(q);
                    return Reply.Json("[]");
                }
                return new Reply { Status = 404 };
            };
            return puts;
        }

        private static byte[] Assemble(List<RecordedRequest> puts)
        {
            var file = new MemoryStream();
            foreach (var put in puts)
            {
                file.Position = long.Parse(put.Query["index"]);
                file.Write(put.Body, 0, put.Body.Length);
            }
            return file.ToArray();
        }

        /// <summary>
        /// A stream that hands out at most a set number of bytes per Read, as a network stream may.
        /// </summary>
        private class TrickleStream : MemoryStream
        {
            private readonly int most;
            public TrickleStream(byte[] data, int most) : base(data) { this.most = most; }
            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, most));
            }
        }
    }
}
