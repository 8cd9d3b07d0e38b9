using System;
using SydeVio;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.Util;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// The server's subscription key (SydeVio format): when it runs out, with its warning periods,
    /// and whether the client must go read-only. A key counts only when its validation check
    /// matches its contents and it was issued for the server's registration key; a subscription
    /// key that fails either check counts as expired.
    /// </summary>
    public class SubscriptionManager
    {
        private static SubscriptionManager _instance;

        /// <summary>
        /// The subscription key text as the server stores it; null or empty when the server has
        /// no subscription.
        /// </summary>
        private string encodedKey;

        /// <summary>
        /// The registration key (without dashes) the subscription key must belong to.
        /// </summary>
        private string registrationKey;

        /// <summary>
        /// The decoded key when it passed its checks; else null.
        /// </summary>
        private AldenoSubscriptonKey key;

        public static SubscriptionManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SubscriptionManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Binds the subscription to a (new) registration key and checks the subscription key
        /// held in the current server settings against it.
        /// </summary>
        public static void UpdateSubscriptionKey(string registrationKeyNoDash)
        {
            ServerSettings settings = ServerSettings.Instance;
            Instance.Load(settings == null ? null : settings.SubscriptionKey, registrationKeyNoDash);
        }

        /// <summary>
        /// Reads the subscription and registration keys as the server has stored them (not the
        /// local, possibly unsaved, settings) and checks them.
        /// </summary>
        public void LoadKeyFromServer()
        {
            try
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    var stored = new ServerSettings(client.ServerGetSettings(UserSettings.Instance.MostRecentServer.Port));
                    Load(stored.SubscriptionKey, stored.LicenseKeyNoDash);
                }
            }
            catch (Exception e)
            {
                // The server's key cannot be read, so none is taken as valid.
                DebugLogger.WriteExceptionWithComments(e, "Unable to load the subscription key from the server");
                Load(encodedKey, null);
            }
        }

        /// <summary>
        /// Checks a subscription key against the registration key; the result is kept for the
        /// other members.
        /// </summary>
        public void Load(string subscriptionKey, string registrationKeyNoDash)
        {
            encodedKey = subscriptionKey;
            registrationKey = registrationKeyNoDash;
            key = Decode(subscriptionKey, registrationKeyNoDash);
        }

        /// <summary>
        /// True when a subscription key passed its checks.
        /// </summary>
        public bool IsSubscriptionKeyLoaded()
        {
            return key != null;
        }

        /// <summary>
        /// True when the subscription has run out, or no subscription key passes its checks (the
        /// server settings require one).
        /// </summary>
        public bool IsSubscriptionExpired()
        {
            return key == null || DateTime.UtcNow >= key.ExpirationDate;
        }

        /// <summary>
        /// True when the key entered cannot be used: it fails its checks, it is not yet in force
        /// (before its initiation date) or it has run out.
        /// </summary>
        public bool IsSubscriptionActivationExpired()
        {
            return key == null || DateTime.UtcNow < key.InitiationDate || DateTime.UtcNow >= key.ExpirationDate;
        }

        /// <summary>
        /// Whole days left until the subscription runs out; 0 once it has, or without a key.
        /// </summary>
        public int DaysRemaining
        {
            get
            {
                if (key == null)
                {
                    return 0;
                }
                return Math.Max(0, (int)Math.Ceiling((key.ExpirationDate - DateTime.UtcNow).TotalDays));
            }
        }

        /// <summary>
        /// The expiration date of the loaded key; DateTime.MaxValue without one.
        /// </summary>
        public DateTime SusbscriptionExpirationDate()
        {
            return key == null ? DateTime.MaxValue : key.ExpirationDate;
        }

        /// <summary>
        /// True within the initial warning period (InitialWarningDays before expiry) while the
        /// subscription still runs.
        /// </summary>
        public bool ShowInitialSubscriptionExpirationWarning()
        {
            return key != null && DateTime.UtcNow < key.ExpirationDate
                && DateTime.UtcNow >= key.ExpirationDate.AddDays(-key.InitialWarningDays);
        }

        /// <summary>
        /// True within the final warning period (FinalWarningDays before expiry) and after it.
        /// </summary>
        public bool ShowFinalSubscriptionExpirationWarning()
        {
            return key != null && DateTime.UtcNow >= key.ExpirationDate.AddDays(-key.FinalWarningDays);
        }

        private static AldenoSubscriptonKey Decode(string subscriptionKey, string registrationKeyNoDash)
        {
            if (String.IsNullOrWhiteSpace(subscriptionKey) || String.IsNullOrWhiteSpace(registrationKeyNoDash))
            {
                return null;
            }
            try
            {
                var encryption = new KeyEncryption();
                AldenoSubscriptonKey decoded = encryption.Decode(subscriptionKey.Trim());
                if (decoded == null || decoded.RegKey != registrationKeyNoDash)
                {
                    return null;
                }

                // Encoding a copy recomputes the validation check from the key's contents.
                var copy = new AldenoSubscriptonKey(decoded.RegKey, decoded.InitiationDate, decoded.ExpirationDate,
                    decoded.InitiationDays, decoded.InitialWarningDays, decoded.FinalWarningDays);
                encryption.Encode(copy);
                return copy.ValidationCheck == decoded.ValidationCheck ? decoded : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
