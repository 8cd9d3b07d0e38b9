using System;
using Newtonsoft.Json;

namespace aldenoShareFileApi.Classes
{
    /// <summary>
    /// The tokens ShareFile's OAuth endpoint returns. TokenExpiration is worked out from
    /// expires_in when the tokens are received.
    /// </summary>
    public class AccessTokensModel
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("subdomain")]
        public string Subdomain { get; set; }

        public DateTime TokenExpiration { get; set; }
    }
}
