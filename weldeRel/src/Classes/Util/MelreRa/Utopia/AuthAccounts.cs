using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    /// <summary>
    /// Account choice: the picked account plus all accounts the user may work with.
    /// </summary>
    public class SelectAuthAccounts
    {
        /// <summary>
        /// Selected portal account
        /// </summary>
        [JsonProperty("authAccount")]
        public AuthAccount AuthAccount;

        /// <summary>
        /// List of portals user has access to
        /// </summary>
        [JsonProperty("authAccounts")]
        public List<AuthAccount> AuthAccounts;
    }

    /// <summary>
    /// One account the user can sign into, with its own access token.
    /// </summary>
    public class AuthAccount
    {
        /// <summary>
        /// The account's name, as defined in the admin web interface by Utopia admin
        /// </summary>
        [JsonProperty("accountName")]
        public string AccountName;

        /// <summary>
        /// Type of user
        /// </summary>
        [JsonProperty("userType")]
        public string UserType;

        #region GET/SET
        /// <summary>
        /// The id of the user
        /// </summary>
        [JsonProperty("userID")]
        public int UserID { get; set; }

        /// <summary>
        /// RoleID is an int and matches Role.Id.
        /// </summary>
        [JsonProperty("roleID")]
        public int RoleID { get; set; }
        /// <summary>
        /// Access token to access API
        /// </summary>
        [JsonProperty("accessToken")]
        public Guid AccessToken { get; set; }

        /// <summary>
        /// The system permissions available to the user
        /// </summary>
        [JsonProperty("systemPermissions")]
        public SystemPermissions SystemPermissions { get; set; }

        /// <summary>
        /// A Guid distinct from AccessToken.
        /// </summary>
        [JsonProperty("identifier")]
        public Guid Identifier { get; set; }
        #endregion
    }
}
