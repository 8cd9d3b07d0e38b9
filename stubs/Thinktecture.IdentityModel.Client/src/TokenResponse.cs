// Stand-in for TokenResponse of the Thinktecture.IdentityModel.Client package (not served here):
// reads the JSON token response of an OAuth2 token endpoint (access_token, or error).
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Thinktecture.IdentityModel.Client
{
    public class TokenResponse
    {
        public TokenResponse(string raw, HttpStatusCode statusCode)
        {
            try
            {
                Json = JObject.Parse(raw);
            }
            catch (JsonException)
            {
                Json = new JObject();
            }

            Error = (string)Json["error"];
            AccessToken = (string)Json["access_token"];
            // A failed status without an error field still reports an error.
            if (Error == null && (int)statusCode >= 400)
            {
                Error = statusCode.ToString();
            }
        }

        public JObject Json { get; private set; }

        public string AccessToken { get; private set; }

        public string Error { get; private set; }
    }
}
