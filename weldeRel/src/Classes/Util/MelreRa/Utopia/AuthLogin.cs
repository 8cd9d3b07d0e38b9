/*
 * Holds a login result read from JSON: user id, access token, client id and an optional refresh
 * token.
 */
using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public class AuthLogin
    {
        #region GET/SET

        [JsonProperty("userID")]
        public int UserID { get; set; }

        [JsonProperty("accessToken")]
        public Guid AccessToken { get; set; }
        
        /// <summary>
        /// Nullable, so a null or missing refreshToken leaves it null instead of failing.
        /// </summary>
        [JsonProperty("refreshToken")]
        public Guid? RefreshToken { get; set; }

        [JsonProperty("clientID")]
        public Guid ClientID { get; set; }
        #endregion
    }
}
