using System;
using System.Net;
using System.Text;
using gardeNix;
using gardeNix.Exceptions;
using LoopbackHttp;
using Xunit;

namespace gardeNix.Tests
{
    public class AuthenticationTests
    {
        [Fact]
        public async System.Threading.Tasks.Task SignIn_Refused_RaisesStatusAndServerText()
        {
            using (var server = new LoopbackServer(q => Reply.Json("\"User feature not enabled for product\"", 403)))
            {
                var refused = await Assert.ThrowsAsync<UnauthorizedException>(() => new Authentication(server.BaseUrl).Login("app", 7, "pw", null, null));
                Assert.Equal(HttpStatusCode.Forbidden, refused.StatusCode);
                Assert.Contains("User feature not enabled for product", refused.Message);
            }
        }

        [Fact]
        public async System.Threading.Tasks.Task SignIn_WithoutHashHeader_KeepsTheHashSent()
        {
            using (var server = new LoopbackServer(q => new Reply { Body = Encoding.UTF8.GetBytes("\"abc\"") }))
            {
                var token = await new Authentication(server.BaseUrl).Login("app", 7, "pw", "1", "remembered");
                Assert.Equal("abc", token.AccessToken);
                Assert.Equal("remembered", token.MfaIsRememeberedHash);
            }
        }

        [Fact]
        public void ResendSecurityCode_Failure_RaisesSendMfaCodeException()
        {
            using (var server = new LoopbackServer(q => Reply.Json("\"no phone\"", 400)))
            {
                var ex = Assert.Throws<SendMfaCodeException>(() => new Authentication(server.BaseUrl).ResendSecurityCode(7));
                Assert.Contains("no phone", ex.Message);
                Assert.Equal("/AldenoPartner/SendMfaCode", server.Requests[0].Path);
                Assert.Equal("7", server.Requests[0].Headers["AldenoUserId"]);
            }
        }
    }
}
