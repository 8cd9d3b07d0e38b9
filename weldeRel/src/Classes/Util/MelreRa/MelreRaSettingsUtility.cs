using System;
using weldeRel.Settings;
using weldeRel.Data;

namespace weldeRel.Classes.Util.MelreRa
{
    public static class MelreRaSettingsUtility
    {
        /// <summary>
        /// Clears out melrera persistent settings
        /// </summary>
        public static void ClearSettings()
        {
            // Each saved value is set to empty rather than null, so readers of these settings
            // never get null after a clear.
            UserSettings.Instance.MelreRaUsername = string.Empty;
            UserSettings.Instance.MelreRaPassword = string.Empty;
            UserSettings.Instance.MelreRaAdminAccountUid = string.Empty;
            // Replaces the account data with a fresh empty instance, dropping the auth token and
            // the folder permission lists.
            AldenoUser.Current.MelreRaAccountData = new AldenoMelreRaAccountData();
        }

        /// <summary>
        /// Determines whether we need to clear out melrera saved settings, based on admin options
        /// </summary>
        /// <returns>Bool</returns>
        public static bool NeedToClearSettings()
        {
            // Only the Timed style expires a saved login; every other style keeps it, so the
            // method returns false.
            if (UserSettings.Instance.MelreRaRetainLoginStyle == eRetainLoginStyle.Timed)
            {
                // The last login time is stored as ticks; zero means year 1, which makes any
                // positive hour limit count as expired.
                DateTime dt = new DateTime(UserSettings.Instance.MelreRaLastLoginTime);
                // Both times are local DateTime.Now ticks, e.g. a login 30 hours ago gives
                // TotalHours 30.
                TimeSpan ts = TimeSpan.FromTicks(DateTime.Now.Ticks - dt.Ticks);
                // The comparison is strictly greater, so with a 24-hour limit a login exactly 24
                // hours old is still kept.
                if (ts.TotalHours > UserSettings.Instance.MelreRaRetainLoginHours)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
