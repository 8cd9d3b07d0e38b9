using weldeRel.Classes.Util;
using weldeRel.Settings;

namespace selnoTo
{
    /// <summary>
    /// The plan the server licenses this installation for. After a change the plan counts (such
    /// as a deleted cabinet) the client re-reads the server's settings and subscription key, so
    /// its feature and read-only checks follow what the server now holds.
    /// </summary>
    internal static class AldenoLicensing
    {
        public static void RefreshPlan()
        {
            ServerSettings.RefreshFromServer();
            SubscriptionManager.Instance.LoadKeyFromServer();
        }
    }
}
