/*
 * Obtains and refreshes OAuth2 tokens from the server's token endpoint, and calls the
 * authentication API to list and select accounts. Token calls build an OAuth2Client per call for
 * the base address plus "Token", block on the asynchronous request, and turn failures into
 * exceptions. A failure becomes an MfaException when its error text matches one of the MFA
 * phrases. Account calls create a short-lived HttpClient and RequestsExecutor per call and return
 * null when no response or body comes back. The only shared state is the base address, fixed in
 * the constructor.
 */
using ExpressApiClient.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using ExpressApiClient.Helpers;
using Thinktecture.IdentityModel.Client;
using Newtonsoft.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ExpressApiClient
{
    public class Authentication
    {
        private const string TokenRequest = "Token";
        private const string AuthenticationRequest = "api/Authentication";
        private const string MFARequest = "api/MFA";

        private const string MfaToken = "mfa_token";
        private const string ResendCodeKey = "resend_code";
        private const string MfaSecurityCode = "mfa_security_code";
        private const string LimitedAccessKey = "limited_access";

        /// <summary>
        /// Default base address, kept when the constructor receives null or empty; request paths
        /// are appended to it directly, so it must end with a slash.
        /// </summary>
        private string Url = "https://app-staging.docvault.example/";

        /// <summary>
        /// Phrases searched for inside the token error text; a match on any one turns the failure
        /// into an MfaException.
        /// </summary>
        private readonly string[] MfaErrorMessages =
        {
            "Mobile App multifactor authentication key is required",
            "MFA is required by the user",
            "Two Factor Authentication"
        };

        public Authentication(string baseUrl)
        {
            if (!string.IsNullOrEmpty(baseUrl))
            {
                Url = baseUrl;
            }

            // This sets the process-wide ServicePointManager protocol, so every later connection
            // in the application, not only this client's, uses TLS 1.2.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// A code that parses as a GUID is treated as an MFA token rather than as a typed security
        /// code.
        /// </summary>
        private bool IsMfaToken(string securityCode)
        {
            Guid mfaToken;
            return Guid.TryParse(securityCode, out mfaToken);
        }

        public ExpressTokenInfo GetTokenInfo(string username, string password, string applicationId, string secret,
            string securityCode = null, bool limitedAccess = false)
        {
            var url = string.Format("{0}{1}", Url, TokenRequest);
            var client = new OAuth2Client(new Uri(url), applicationId, secret);
            var additionalValues = new Dictionary<string, string>();
            // For example, a GUID string is sent under mfa_token, while a typed code such as
            // 123456 fails the GUID parse and is sent under mfa_security_code.
            if (!string.IsNullOrEmpty(securityCode))
            {
                if (IsMfaToken(securityCode))
                {
                    additionalValues.Add(MfaToken, securityCode);
                }
                else if (securityCode.Length >= 0)
                {
                    additionalValues.Add(MfaSecurityCode, securityCode);
                }
            }
            if (limitedAccess)
            {
                additionalValues.Add(LimitedAccessKey, "True");
            }

            // Task.Run moves the async call to a thread-pool thread before blocking on Result, so
            // the request does not need the caller's synchronization context to finish; extra
            // values are sent only when at least one was added.
            var tokenResponse = Task.Run(() =>
                client.RequestResourceOwnerPasswordAsync(username, password, additionalValues: additionalValues.Count > 0 ? additionalValues : null)).Result;

            // A response without an access token counts as a failure even with no error text;
            // ProceedTokenError always throws, so the return below runs only on success.
            if (tokenResponse.Error != null || tokenResponse.AccessToken == null)
            {
                // The error JSON may hold a nested object serialized as a string; unescaping it
                // and dropping the quotes around its braces turns a quoted {...} into a plain
                // {...}, so it deserializes as an object.
                var error = JsonConvert.DeserializeObject<ExpressErrorInfo>(Regex.Unescape(tokenResponse.Json.ToString()).Replace("\"{", "{").Replace("}\"", "}"));
                ProceedTokenError(tokenResponse.Error, error);
            }

            return JsonConvert.DeserializeObject<ExpressTokenInfo>(tokenResponse.Json.ToString());
        }

        private void ProceedTokenError(string errorText, ExpressErrorInfo expressError)
        {
            // Null error text skips the MFA check and ends in the generic exception.
            if (errorText != null && MfaErrorMessages.Any(errorText.Contains))
            {
                throw new MfaException("MFA Error: \r\n " + errorText, expressError);
            }

            throw new Exception("Error Authenticating Token: \r\n " + errorText);
        }

        public ExpressTokenInfo RefreshAccessToken(string refreshToken, string applicationId, string secret)
        {
            var url = string.Format("{0}{1}", Url, TokenRequest);
            var client = new OAuth2Client(new Uri(url), applicationId, secret);

            var tokenResponse = Task.Run(() =>
                client.RequestRefreshTokenAsync(refreshToken)).Result;

            // Only the error field is checked here, not a missing access token as in GetTokenInfo.
            if (tokenResponse.Error != null)
            {
                throw new Exception("Error Refreshing Token: \r\n " + tokenResponse.Error);
            }

            return JsonConvert.DeserializeObject<ExpressTokenInfo>(tokenResponse.Json.ToString());
        }

        public ExpressAuthAccount GetAvailableAccounts(string authToken)
        {
            // The token goes both into the query string and to the executor as the authorization
            // token.
            var queryString = new Dictionary<string, string>
            {
                {"accessToken", authToken}
            };
            var url = UrlHelper.CreateUrl(Url + AuthenticationRequest, queryString);
            // A fresh HttpClient is created and disposed on each call; this method passes the full
            // URL, while SetCurrentAccount passes only the relative path.
            using (var client = new HttpClient { BaseAddress = new Uri(Url) })
            {
                var requestExecutor = new RequestsExecutor(client);
                using (var response = requestExecutor.ExecuteGetRequest(url, authToken: authToken))
                {
                    if (response == null || response.Content == null)
                    {
                        return null;
                    }

                    return response.Content.ReadAsAsync<ExpressAuthAccount>().Result;
                }
            }
        }

        public ExpressAccount SetCurrentAccount(ExpressAccount account, string authToken)
        {
            string content = JsonConvert.SerializeObject(account);
            using (var client = new HttpClient { BaseAddress = new Uri(Url) })
            {
                var requestExecutor = new RequestsExecutor(client);
                using (var response = requestExecutor.ExecutePostRequest(AuthenticationRequest, content: content, authToken: authToken))
                {
                    if (response == null || response.Content == null)
                    {
                        return null;
                    }

                    return response.Content.ReadAsAsync<ExpressAccount>().Result;
                }
            }
        }

        public void ResendCode(string username, string password, string applicationId, string secret)
        {
            var url = string.Format("{0}{1}", Url, TokenRequest);
            var client = new OAuth2Client(new Uri(url), applicationId, secret);
            var additionalValues = new Dictionary<string, string>
            {
                { ResendCodeKey, "True" }
            };

            // The task is started but not awaited, so the method returns before the server answers
            // and the response is never read.
            Task.Run(() =>
                 client.RequestResourceOwnerPasswordAsync(username, password, additionalValues: additionalValues));
        }
    }
}
