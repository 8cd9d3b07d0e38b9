using System;
using Newtonsoft.Json;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
	/// <summary>
	/// Reply when an access token is renewed with a refresh token.
	/// </summary>
	public class RefreshTokenResponse
    {
        /// <summary>
        /// Login mechanism
        /// </summary>
        [JsonProperty("authenticationType")]
        public string AuthenticationType { get; set; }

        /// <summary>
        /// Username the Access and Refresh Tokens belongs to
        /// </summary>
        [JsonProperty("userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Key is userId here but userID in other replies; the casing must match the service.
        /// </summary>
        [JsonProperty("userId")]
        public int UserId { get; set; }

        /// <summary>
        /// The access token used to access the API
        /// </summary>
        [JsonProperty("accessToken")]
        public Guid AccessToken { get; set; }

        /// <summary>
        /// The Refresh token used to issue a new Access Token if needed
        /// </summary>
        [JsonProperty("refreshToken")]
        public Guid RefreshToken { get; set; }

        /// <summary>
        /// A string here, while AuthLogin.ClientID is a Guid.
        /// </summary>
        [JsonProperty("clientId")]
        public string ClientId { get; set; }
    }
}
