using System.Reflection;
using weldeRel.Classes.Util.Online;
using Xunit;

namespace weldeRel.Tests
{
    public class OnlineApiTests
    {
        [Fact]
        public void ASignInThatCannotReachTheServerGivesNoToken()
        {
            int port = TestEnvironment.FreeLoopbackPort();
            FieldInfo baseUrl = typeof(AldenoOnlineApi).GetField("BaseUrl", BindingFlags.NonPublic | BindingFlags.Static);
            object address = baseUrl.GetValue(null);
            baseUrl.SetValue(null, "http://127.0.0.1:" + port + "/");
            try
            {
                Assert.Null(AldenoOnlineApi.GenerateUserAuthToken("ann", "secret", AldenoOnlineApi.ApplicationId));
                Assert.Null(AldenoOnlineApi.AuthToken);
            }
            finally
            {
                baseUrl.SetValue(null, address);
            }
        }
    }
}
