using System.Collections.Generic;
using System.Linq;
using BusinessLogic.Enums;
using BusinessLogic.Login;
using LoopbackHttp;
using weldeRel.Commands;
using Xunit;

namespace BusinessLogic.Tests
{
    [CollectionDefinition("express")]
    public class ExpressCollection : ICollectionFixture<ExpressSession> { }

    [Collection("express")]
    public class ExpressSignInTests
    {
        private readonly ExpressSession session;

        public ExpressSignInTests(ExpressSession session)
        {
            this.session = session;
        }

        [Fact]
        public void SignIn_ChoosesTheAccountAndCreatesTheClient()
        {
            Assert.Equal(LogInResultStatus.OK, session.SignInResult.Result);
            var login = Assert.Single(session.Logins);
            Assert.Equal("Acme", login.Name);
            Assert.Equal(UserRole.Admin, login.Role);
            Assert.Equal(501, ExpressApiClient.ExpressApiClient.GetInstance().CurrentAccount.accountID);
            Assert.Contains(session.Api.Server.Requests, r => r.Path == "/api/Authentication" && r.Method == "POST");
        }

        [Fact]
        public void SignIn_AskingForASecurityCode_IsMfaRequired()
        {
            ExpressLoginManager.TokenInfo token;
            ExpressLoginManager.UtopiaError error;
            var result = ExpressLoginManager.IsUserCanConnect("mfa-user", "pw", session.Api.Url, null, false, out token, out error);

            Assert.Equal(ConnectionResults.MfaRequired, result);
            Assert.Null(token);
            Assert.Equal("Security code sent", error.Message);
            Assert.Equal(FailedAuthenticationRequirementsEnum.SecurityCode, error.Id);
        }

        [Fact]
        public void SignIn_FeatureNotEnabled_IsNoLicence()
        {
            using (var api = new LoopbackServer(r => Reply.Json("{\"message\":\"User feature not enabled for product\"}", 403)))
            {
                var result = ExpressLoginManager.Login("ann", "pw", 501, api.BaseUrl, "T1", "R1");

                Assert.Equal(LogInResultStatus.NoLicenseAssigned, result.Result);
            }
        }

        [Fact]
        public void SignIn_RefusedToken_IsWrongPassword()
        {
            using (var api = new LoopbackServer(r => Reply.Json("{\"message\":\"Authorization has been denied\"}", 401)))
            {
                var result = ExpressLoginManager.Login("ann", "pw", 501, api.BaseUrl, "T1", "R1");

                Assert.Equal(LogInResultStatus.InvalidPassword, result.Result);
            }
        }
    }
}
