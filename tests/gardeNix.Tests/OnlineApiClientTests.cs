using System;
using System.IO;
using System.Linq;
using System.Text;
using gardeNix;
using gardeNix.Models;
using LoopbackHttp;
using Newtonsoft.Json.Linq;
using Xunit;

namespace gardeNix.Tests
{
    /// <summary>
    /// Signs the process-wide client in once against the loopback server; the tests then swap
    /// the server's answers.
    /// </summary>
    public class SignedInClient : IDisposable
    {
        public LoopbackServer Server { get; private set; }
        public OnlineApiClient Client { get; private set; }
        public RecordedRequest SignInRequest { get; private set; }

        public SignedInClient()
        {
            Server = new LoopbackServer(r => r.Path == "/AldenoPartner/GenerateUserAuthTokenByUserId"
                ? new Reply { Body = Encoding.UTF8.GetBytes("\"tok-42\""), Headers = { { "MfaIsRememeberedHash", "hash-new" } } }
                : new Reply { Status = 404 });
            Client = OnlineApiClient.GetInstance(Server.BaseUrl, 7, "pw", "app-1", "123456", "hash-old");
            SignInRequest = Server.Requests.Single();
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    public class OnlineApiClientTests : IClassFixture<SignedInClient>
    {
        private readonly SignedInClient fixture;
        private LoopbackServer Server { get { return fixture.Server; } }

        public OnlineApiClientTests(SignedInClient fixture)
        {
            this.fixture = fixture;
            Server.Clear();
        }

        [Fact]
        public void SignIn_SendsCredentialsAndKeepsTokenAndHash()
        {
            var r = fixture.SignInRequest;
            Assert.Equal("POST", r.Method);
            Assert.Equal("app-1", r.Headers["PartnerApplicationId"]);
            Assert.Equal("7", r.Headers["AldenoUserId"]);
            Assert.Equal("pw", r.Headers["AldenoUserPassword"]);
            Assert.Equal("123456", r.Headers["MfaAuthCode"]);
            Assert.Equal("hash-old", r.Headers["MfaIsRememeberedHash"]);
            Assert.Equal("hash-new", fixture.Client.MfaIsRememeberedHash);

            Server.Handler = q => Reply.Json("{\"AldenoUserId\":7,\"Role\":2}");
            var user = fixture.Client.GetCurrentUser();
            Assert.Equal(AldenoUserRoleType.Admin, user.Role);
            Assert.Equal("tok-42", Server.Requests.Single().Headers["AldenoAuthToken"]);
        }

        [Fact]
        public void ListCabinetsAndChildren()
        {
            Server.Handler = q =>
            {
                if (q.Path == "/AldenoObject/GetCabinets")
                    return Reply.Json("[{\"AldenoObjectId\":1,\"ParentAldenoObjectId\":-1,\"Name\":\"Invoices\",\"TypeEnum\":1,\"CreatedByUser\":{\"AldenoUserId\":7,\"Role\":0}}]");
                if (q.Path == "/AldenoObject/GetChildren" && q.Headers["AldenoObjectId"] == "1")
                    return Reply.Json("[{\"AldenoObjectId\":11,\"ParentAldenoObjectId\":1,\"Name\":\"2024\",\"TypeEnum\":2},{\"AldenoObjectId\":12,\"ParentAldenoObjectId\":1,\"Name\":\"2025\",\"TypeEnum\":2}]");
                return new Reply { Status = 404 };
            };

            var cabinet = fixture.Client.GetCabinets().Single();
            var drawers = fixture.Client.GetDrawers(cabinet.AldenoObjectId).ToList();

            Assert.Equal("Invoices", cabinet.Name);
            Assert.Equal(AldenoObjectType.Cabinet, cabinet.TypeEnum);
            Assert.Equal(7, cabinet.CreatedByUser.AldenoUserId);
            Assert.Equal(new[] { "2024", "2025" }, drawers.Select(d => d.Name));
            Assert.All(drawers, d => Assert.Equal(AldenoObjectType.Drawer, d.TypeEnum));
            var children = Server.Requests.Last();
            Assert.Equal("POST", children.Method);
            Assert.Equal("2", children.Headers["AldenoObjectTypeFlag"]);
            Assert.Equal("tok-42", children.Headers["AldenoAuthToken"]);
        }

        [Fact]
        public void ReadAndUpdateProfile()
        {
            Server.Handler = q =>
            {
                if (q.Path == "/AldenoProfile/Get" && q.Headers["AldenoObjectId"] == "11")
                    return Reply.Json("{\"AldenoObjectId\":11,\"AldenoProfile\":{\"AldenoProfileId\":3,\"Name\":\"Invoice\"},\"Items\":[{\"AldenoProfileItemId\":30,\"Name\":\"Number\",\"TypeEnum\":2,\"Type\":\"Number\",\"Value\":\"1\",\"IsRequired\":true,\"ValueOptions\":[]}]}");
                if (q.Path == "/AldenoProfile/Update")
                    return Reply.Json(q.BodyText);
                return new Reply { Status = 404 };
            };

            var profile = fixture.Client.GetAldenoObjectProfile(11);
            Assert.Equal("Invoice", profile.AldenoProfile.Name);
            var item = profile.Items.Single();
            Assert.Equal(TypeEnum.Number, item.TypeEnum);
            Assert.True(item.IsRequired);

            item.Value = "1042";
            var saved = fixture.Client.CreateAldenoObjectProfile(profile);

            var sent = JObject.Parse(Server.Requests.Last().BodyText);
            Assert.Equal(11, (long)sent["AldenoObjectId"]);
            Assert.Equal("1042", (string)sent["Items"][0]["Value"]);
            Assert.Equal(30, (long)sent["Items"][0]["AldenoProfileItemId"]);
            Assert.Equal("1042", saved.Items.Single().Value);
        }

        [Fact]
        public void UploadFile()
        {
            var data = Encoding.UTF8.GetBytes("%PDF-1.4 scanned invoice");
            Server.Handler = q => q.Path == "/AldenoObject/UploadStream" ? new Reply() : new Reply { Status = 404 };

            Assert.True(fixture.Client.StoreFile(99, new MemoryStream(data)));

            var r = Server.Requests.Single();
            Assert.Equal("POST", r.Method);
            Assert.Equal("99", r.Headers["AldenoObjectId"]);
            Assert.Equal("application/octet-stream", r.Headers["Accept"]);
            Assert.StartsWith("multipart/form-data", r.Headers["Content-Type"]);
            Assert.Contains("%PDF-1.4 scanned invoice", r.BodyText);
        }
    }
}
