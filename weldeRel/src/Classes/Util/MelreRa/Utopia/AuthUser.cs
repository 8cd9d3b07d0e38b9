using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    /// <summary>
    /// Mixes public fields and properties; both take part in JSON through their JsonProperty
    /// attributes.
    /// </summary>
    public class AuthUser
    {
        /// <summary>
        /// Access token used to access the API
        /// </summary>
        [JsonProperty("accessToken")]
        public Guid AccessToken;

        /// <summary>
        /// Type of user logging in, dictates what interfaces he is presented (e.g. user portal vs admin portal)
        /// </summary>
        [JsonProperty("userType")]
        public RoleEnum UserType;

        /// <summary>
        /// The user's display name
        /// </summary>
        [JsonProperty("displayName")]
        public string DisplayName;

        /// <summary>
        /// If the user has multiple accounts, they'll need to pick which one they would like to work with
        /// </summary>
        [JsonProperty("multipleAccounts")]
        public bool MultipleAccounts;

        #region GET/SET
        /// <summary>
        /// Filled once an account is picked, when MultipleAccounts is true.
        /// </summary>
        [JsonProperty("accountID")]
        public int AccountID { get; set; }

        /// <summary>
        /// The user's ID
        /// </summary>
        [JsonProperty("userID")]
        public int? UserID { get; set; }

        /// <summary>
        /// Null when the service leaves the key out.
        /// </summary>
        [JsonProperty("systemPermissions")]
        public SystemPermissions SystemPermissions { get; set; }
        #endregion
    }
}
