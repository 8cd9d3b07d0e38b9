using System;
using System.Linq;
using System.Text;
using System.Web;
using ExpressApiClient;
using LoopbackHttp;
using Xunit;

namespace ExpressApiClient.Tests
{
    public class AuthenticationTests
    {
        private static readonly string BasicAuth = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("6:secret"));

        [Fact]
        public void SignIn_PasswordAndMfaCode_GivesTokensAndAccounts()
        {
            using (var server = new LoopbackServer(q =>
            {
                if (q.Path == "/Token")
                    return Reply.Json("{\"access_token\":\"T1\",\"refresh_token\":\"R1\",\".expires\":\"2030-01-02T03:04:05Z\",\"token_type\":\"bearer\"}");
                if (q.Path == "/api/Authentication" && q.Query["accessToken"] == "T1")
                    return Reply.Json("{\"authAccount\":null,\"authAccounts\":[{\"accountID\":5,\"accountName\":\"Acme\",\"userID\":9}]}");
                return new Reply { Status = 404 };
            }))
            {
                var auth = new Authentication(server.BaseUrl);
                var token = auth.GetTokenInfo("ann", "pw", "6", "secret", "123456");
                var accounts = auth.GetAvailableAccounts(token.AccessToken);

                Assert.Equal("T1", token.AccessToken);
                Assert.Equal("R1", token.RefreshToken);
                Assert.Equal(2030, token.Expiration.Year);
                Assert.Equal("Acme", accounts.authAccounts.Single().accountName);

                var grant = server.Requests[0];
                Assert.Equal("POST", grant.Method);
                Assert.Equal(BasicAuth, grant.Headers["Authorization"]);
                Assert.StartsWith("application/x-www-form-urlencoded", grant.Headers["Content-Type"]);
                var form = HttpUtility.ParseQueryString(grant.BodyText);
                Assert.Equal("password", form["grant_type"]);
                Assert.Equal("ann", form["username"]);
                Assert.Equal("pw", form["password"]);
                Assert.Equal("123456", form["mfa_security_code"]);
                Assert.Null(form["mfa_token"]);

                var list = server.Requests[1];
                Assert.Equal("GET", list.Method);
                Assert.Equal("Bearer T1", list.Headers["Authorization"]);
            }
        }

        [Fact]
        public void SignIn_WithRememberedGuid_SendsItAsMfaToken()
        {
            var guid = Guid.NewGuid().ToString();
            using (var server = new LoopbackServer(q => Reply.Json("{\"access_token\":\"T1\",\"refresh_token\":\"R1\"}")))
            {
                new Authentication(server.BaseUrl).GetTokenInfo("ann", "pw", "6", "secret", guid, limitedAccess: true);

                var form = HttpUtility.ParseQueryString(server.Requests.Single().BodyText);
                Assert.Equal(guid, form["mfa_token"]);
                Assert.Null(form["mfa_security_code"]);
                Assert.Equal("True", form["limited_access"]);
            }
        }

        [Fact]
        public void SignIn_MfaRequired_RaisesMfaExceptionWithServerDetail()
        {
            const string body = "{\"error\":\"MFA is required by the user\",\"error_description\":\"{\\\"errorType\\\":2,\\\"errorId\\\":14,\\\"message\\\":\\\"Send code\\\"}\"}";
            using (var server = new LoopbackServer(q => Reply.Json(body, 400)))
            {
                var ex = Assert.Throws<MfaException>(() => new Authentication(server.BaseUrl).GetTokenInfo("ann", "pw", "6", "secret"));
                Assert.Equal(14, ex.ExpressError.Description.Id);
                Assert.Equal("Send code", ex.ExpressError.Description.Message);
            }
        }

        [Fact]
        public void SignIn_WrongPassword_RaisesPlainException()
        {
            using (var server = new LoopbackServer(q => Reply.Json("{\"error\":\"invalid_grant\",\"error_description\":\"{\\\"errorType\\\":1,\\\"errorId\\\":3,\\\"message\\\":\\\"The user name or password is incorrect.\\\"}\"}", 400)))
            {
                var ex = Assert.Throws<Exception>(() => new Authentication(server.BaseUrl).GetTokenInfo("ann", "bad", "6", "secret"));
                Assert.Contains("invalid_grant", ex.Message);
            }
        }
    }
}
