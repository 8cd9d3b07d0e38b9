using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Web;
using DocuSignAPI;
using LoopbackHttp;
using Xunit;

namespace DocuSignAPI.Tests
{
    public class DocuSignApiTests
    {
        private const string Accounts = "{\"loginAccounts\":[{\"accountId\":\"100\",\"isDefault\":\"false\"},{\"accountId\":\"200\",\"isDefault\":\"true\"}]}";

        [Fact]
        public void SignIn_AndListCompletedEnvelopes()
        {
            using (var server = new LoopbackServer(q =>
            {
                if (q.Method == "POST" && q.Path == "/v2/oauth2/token")
                    return Reply.Json("{\"access_token\":\"DS1\",\"token_type\":\"bearer\"}");
                if (q.Method == "GET" && q.Path.EndsWith("/login_information"))
                    return Reply.Json(Accounts);
                if (q.Method == "GET" && q.Path == "/v2/accounts/200/search_folders/completed")
                    return Reply.Json("{\"resultSetSize\":\"1\",\"folderItems\":[{\"envelopeId\":\"env-1\",\"status\":\"completed\",\"subject\":\"Lease\",\"senderName\":\"Bo\",\"completedDateTime\":\"2024-05-01T10:00:00Z\"}]}");
                return new Reply { Status = 404 };
            }))
            {
                var api = new DocuSignApi(server.BaseUrl);
                var key = api.GetOAuth2Key("ann", "pw");
                var envelopes = api.GetCompletedEvelopes(key);

                Assert.Equal("DS1", key);
                var envelope = envelopes.Single();
                Assert.Equal("env-1", envelope.EnvelopeId);
                Assert.Equal("completed", envelope.Status);
                Assert.Equal("Lease", envelope.Subject);
                Assert.Equal("Bo", envelope.SenderName);

                var form = HttpUtility.ParseQueryString(server.Requests[0].BodyText);
                Assert.Equal("password", form["grant_type"]);
                Assert.Equal("ann", form["username"]);
                Assert.Equal("pw", form["password"]);
                Assert.Equal("api", form["scope"]);
                Assert.All(server.Requests.Skip(1), r => Assert.Equal("bearer DS1", r.Headers["Authorization"]));
            }
        }

        [Fact]
        public void TwoUsersAtOnce_EachTemplateGoesOutWithItsOwnKey()
        {
            Func<RecordedRequest, Reply> templates = q => Reply.Json("{\"templateId\":\"t-1\"}", 201);
            using (var other = new LoopbackServer(q => q.Path.EndsWith("/login_information") ? Reply.Json(Accounts) : templates(q)))
            using (var server = new LoopbackServer())
            {
                server.Handler = q =>
                {
                    if (q.Path.EndsWith("/login_information"))
                    {
                        // A second user signs in while the first user's request is under way.
                        if (q.Headers["Authorization"] == "bearer ANN")
                            new DocuSignApi(other.BaseUrl).GetAccountId("BO");
                        return Reply.Json(Accounts);
                    }
                    return templates(q);
                };

                Assert.Equal("t-1", new DocuSignApi(server.BaseUrl).CreateNewTemplate("ANN"));

                var template = server.Requests.Concat(other.Requests).Single(r => r.Path.EndsWith("/accounts/200/templates"));
                Assert.Equal("bearer ANN", template.Headers["Authorization"]);
                Assert.Contains(template, server.Requests);
            }
        }

        [Fact]
        public void NoDefaultAccount_TakesTheFirst()
        {
            using (var server = new LoopbackServer(q => Reply.Json(Accounts.Replace("\"true\"", "\"false\""))))
            {
                Assert.Equal("100", new DocuSignApi(server.BaseUrl).GetAccountId("DS1"));
            }
        }

        [Fact]
        public void ErrorStatus_RaisesTheServerMessage()
        {
            using (var server = new LoopbackServer(q => Reply.Json("{\"errorCode\":\"PARTNER_AUTHENTICATION_FAILED\",\"message\":\"The specified Integrator Key was not found or is disabled.\"}", 400)))
            {
                var ex = Assert.Throws<Exception>(() => new DocuSignApi(server.BaseUrl).GetOAuth2Key("ann", "pw"));
                Assert.Contains("Integrator Key was not found", ex.Message);
            }
        }

        [Fact]
        public void NoServer_RaisesResponseErrorWithCause()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var ex = Assert.Throws<Exception>(() => new DocuSignApi("http://127.0.0.1:" + port + "/").GetOAuth2Key("ann", "pw"));
            Assert.Equal("DocuSign response error", ex.Message);
            Assert.NotNull(ex.InnerException);
        }
    }
}
