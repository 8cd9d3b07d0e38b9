// Stand-in for OAuth2Client of the Thinktecture.IdentityModel.Client package, which the package
// source here does not serve. It does the real work the callers need: it posts the OAuth2
// resource-owner password grant and the refresh-token grant, form-encoded, to the token endpoint
// with the client id and secret as HTTP Basic credentials, and hands back the token response.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Thinktecture.IdentityModel.Client
{
    public class OAuth2Client
    {
        private readonly Uri address;
        private readonly string clientId;
        private readonly string clientSecret;

        public OAuth2Client(Uri address, string clientId, string clientSecret)
        {
            this.address = address;
            this.clientId = clientId;
            this.clientSecret = clientSecret;
        }

        public Task<TokenResponse> RequestResourceOwnerPasswordAsync(string userName, string password, string scope = null, Dictionary<string, string> additionalValues = null)
        {
            var fields = new Dictionary<string, string>
            {
                { "grant_type", "password" },
                { "username", userName },
                { "password", password }
            };
            if (!string.IsNullOrEmpty(scope))
            {
                fields.Add("scope", scope);
            }
            return RequestAsync(fields, additionalValues);
        }

        public Task<TokenResponse> RequestRefreshTokenAsync(string refreshToken, Dictionary<string, string> additionalValues = null)
        {
            var fields = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "refresh_token", refreshToken }
            };
            return RequestAsync(fields, additionalValues);
        }

        private async Task<TokenResponse> RequestAsync(Dictionary<string, string> fields, Dictionary<string, string> additionalValues)
        {
            if (additionalValues != null)
            {
                foreach (var pair in additionalValues)
                {
                    fields[pair.Key] = pair.Value;
                }
            }

            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, address))
            {
                var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(clientId + ":" + clientSecret));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                request.Content = new FormUrlEncodedContent(fields);

                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                {
                    var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return new TokenResponse(body, response.StatusCode);
                }
            }
        }
    }
}
