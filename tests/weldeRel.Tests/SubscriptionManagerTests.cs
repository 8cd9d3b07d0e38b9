using weldeRel.Classes.Util;
using Xunit;

namespace weldeRel.Tests
{
    public class SubscriptionManagerTests
    {
        [Fact]
        public void SubscriptionKeyThatCannotBeReadCountsAsExpired()
        {
            var manager = SubscriptionManager.Instance;

            manager.Load("bm90IGEga2V5", "4123456789012345");
            Assert.False(manager.IsSubscriptionKeyLoaded());
            Assert.True(manager.IsSubscriptionExpired());
            Assert.True(manager.IsSubscriptionActivationExpired());
            Assert.False(manager.ShowInitialSubscriptionExpirationWarning());

            // Without a subscription key the client is read-only too.
            manager.Load(null, "4123456789012345");
            Assert.True(manager.IsSubscriptionExpired());
        }
    }
}
