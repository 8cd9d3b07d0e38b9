using System.ServiceModel;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// Signing in and out of the server through ServerTasksClient, with the password hash the
    /// client computes.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void AUserSignsInWithThePasswordHashAndSignsOut()
        {
            using (var server = new TestServer())
            {
                var login = server.SignIn("root", TestServer.RootPassword);

                Assert.Equal(LogInResultStatus.OK, login.Result);
                Assert.Equal(1, AldenoUser.Current.UserID);
                Assert.Equal("root", AldenoUser.Current.Name);
                using (var client = server.Client())
                {
                    Assert.True(client.UserLogOut(TestServer.ApplicationName));
                    // Signed out, the user's calls are refused.
                    var fault = Assert.Throws<FaultException<AldenoServerError>>(() => client.DocGetAllProfiles());
                    Assert.Equal(AldenoServerError.ErrorCode.UserNotAuthenticated, fault.Detail.Error);
                }
            }
        }

        [Fact]
        public void AWrongPasswordOrUnknownUserIsRefused()
        {
            using (var server = new TestServer())
            {
                Assert.Equal(LogInResultStatus.InvalidPassword, server.SignIn("root", TestServer.RootPassword + "x").Result);
                Assert.Equal(LogInResultStatus.InvalidUserName, server.SignIn("nobody", TestServer.RootPassword).Result);
                Assert.Equal(-1, AldenoUser.Current.UserID);
            }
        }
    }
}
