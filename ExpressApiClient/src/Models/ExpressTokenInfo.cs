/*
 * Token reply mapped by Json.NET keys: access and refresh tokens, an expiry read from the .expires
 * key, and an MFA token.
 */
using System;
using Newtonsoft.Json;

namespace ExpressApiClient.Models
{
    public class ExpressTokenInfo
    {

        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Non-nullable, so a reply without .expires leaves DateTime.MinValue.
        /// </summary>
        [JsonProperty(".expires")]
        public DateTime Expiration { get; set; }

        [JsonProperty("mfa_token")]
        public string MfaToken { get; set; }
        /// <summary>
        /// Json.NET uses this parameterless constructor and then fills each property by its key.
        /// </summary>
        public ExpressTokenInfo() { }
        public ExpressTokenInfo(string accessToken, string refreshToken, DateTime expiration)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            Expiration = expiration;
        }

        /// <summary>
        /// Chains to the three-value constructor, then adds the MFA token.
        /// </summary>
        public ExpressTokenInfo(string accessToken, string refreshToken, DateTime expiration, string mfaToken)
           : this (accessToken,  refreshToken, expiration)
        {
            MfaToken = mfaToken;
        }
    }
}
