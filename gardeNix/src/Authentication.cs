/*
 * Obtains authentication tokens, account lists and MFA code sends from a partner web API over
 * HTTP. Every method builds its own HttpClient on the base URL given to the constructor and puts
 * credentials and identifiers in request headers. It then posts an empty body to a fixed relative
 * path and turns any non-success status into an exception carrying the response text. The
 * user-name Login returns the raw body text. The user-id Login also sends an MFA code and a
 * remembered hash, and returns a token object that includes the hash to pass on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZonalOcrLogger;
using gardeNix.Exceptions;
using gardeNix.Models;

namespace gardeNix
{
    /// <summary>
    /// Holds only the base URL; each call creates and disposes its own client, so no connection or
    /// header state is shared between requests.
    /// </summary>
    public class Authentication
    {
        #region Private Fields
        /// <summary>
        /// Header names under which credentials, ids and MFA values are sent; the request carries
        /// exactly these spellings, including MfaIsRememeberedHash as written, so changing one
        /// changes what goes over the wire.
        /// </summary>
        private const string HeaderNamePartnerApplicationId = "PartnerApplicationId";
        private const string HeaderNameAldenoUserName = "AldenoUserName";
        private const string HeaderNameAldenoUserPassword = "AldenoUserPassword";
        private const string HeaderNameAldenoUserId = "AldenoUserId";
        private const string HeaderMfaAuthCode = "MfaAuthCode";
        private const string HeaderMfaIsRememeberedHash = "MfaIsRememeberedHash";
        /// <summary>
        /// Relative paths resolved against the base URL; with a base URL that lacks a trailing
        /// slash, standard Uri resolution drops its last path segment before appending these.
        /// </summary>
        private const string RequestUrlGenerateUserAuthToken = "AldenoPartner/GenerateUserAuthToken";
        private const string RequestUrlGetAvailableLogins = "AldenoPartner/GetAvailableLogins";
        private const string RequestUrlGenerateUserAuthTokenByUserId = "AldenoPartner/GenerateUserAuthTokenByUserId";
        private const string RequestUrlSendMfaCode = "AldenoPartner/SendMfaCode";
        #endregion

        #region Private Properties
        /// <summary>
        /// Default base address, always replaced by the constructor argument.
        /// </summary>
        private string Url = "https://api.documents.example/";
        #endregion

        #region Constructors
        public Authentication(string apiUrl)
        {
            // Not validated here; each method's new Uri(this.Url) throws at call time if the value
            // is null or not an absolute URI.
            this.Url = apiUrl;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Posts with the application id, user-name and password headers. On success the body text
        /// is returned unchanged, so any JSON quotes around a token stay in place, unlike the
        /// user-id overload. A failure status throws UnauthorizedException with the status code and
        /// body.
        /// </summary>
        public async Task<string> Login(string applicationId, string userName, string password)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(this.Url);
                // The headers go on the default headers of this throwaway client, so they apply
                // only to the single post below.
                client.DefaultRequestHeaders.Add(HeaderNamePartnerApplicationId, applicationId);
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserName, userName);
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserPassword, password);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // An empty body is posted because every input travels in the headers.
                using (var content = new StringContent(string.Empty))
                {
                    using (var response = await client.PostAsync(RequestUrlGenerateUserAuthToken, content))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            return await response.Content.ReadAsStringAsync();
                        }
                        else
                        {
                            var text = await response.Content.ReadAsStringAsync();
                            throw new UnauthorizedException(response.StatusCode, text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs in by numeric user id plus MFA values; the id is sent as its decimal string, and
        /// the result bundles the access token with the hash to reuse.
        /// </summary>
        public async Task<AldenoToken> Login(string applicationId, long userId, string password, string mfaAuthCode, string mfaIsRememeberedHash)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(this.Url);
                client.DefaultRequestHeaders.Add(HeaderNamePartnerApplicationId, applicationId);
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserId, userId.ToString());
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserPassword, password);
                client.DefaultRequestHeaders.Add(HeaderMfaAuthCode, mfaAuthCode);
                client.DefaultRequestHeaders.Add(HeaderMfaIsRememeberedHash, mfaIsRememeberedHash);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                using (var content = new StringContent(string.Empty))
                {
                    using (var response = await client.PostAsync(RequestUrlGenerateUserAuthTokenByUserId, content))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            var aldenoToken = new AldenoToken()
                            {
                                MfaIsRememeberedHash = mfaIsRememeberedHash // Keep sending the original mfa Hash incase the headers values are not returned in the response
                            };

                            IEnumerable<string> mfaHashValues;
                            // When the response carries the remembered-hash header, its first
                            // value replaces the passed-in hash; any further values are ignored.
                            if (response.Headers != null && response.Headers.TryGetValues(HeaderMfaIsRememeberedHash, out mfaHashValues))
                            {
                                aldenoToken.MfaIsRememeberedHash = mfaHashValues.First();
                            }

                            // Every double quote in the body is removed, not only the outer pair;
                            // for example a body of "tok42" including its quotes becomes tok42.
                            var text = await response.Content.ReadAsStringAsync();
                            aldenoToken.AccessToken = text.Replace("\"", ""); // Remove the " quotes from the response content
                            return aldenoToken;
                        }
                        else
                        {
                            var text = await response.Content.ReadAsStringAsync();
                            throw new UnauthorizedException(response.StatusCode, text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Blocking counterpart of the name-based login that waits on .Result for the post and the
        /// read. It deserializes the JSON body into AldenoAccount items through ReadAsAsync from
        /// the formatting extensions. A failure status throws UnauthorizedException.
        /// </summary>
        public IEnumerable<AldenoAccount> GetAvailableLogins(string applicationId, string userName, string password)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(this.Url);
                client.DefaultRequestHeaders.Add(HeaderNamePartnerApplicationId, applicationId);
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserName, userName);
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserPassword, password);
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                using (var content = new StringContent(string.Empty))
                {
                    using (var response = client.PostAsync(RequestUrlGetAvailableLogins, content).Result)
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            return response.Content.ReadAsAsync<IEnumerable<AldenoAccount>>().Result;
                        }
                        else
                        {
                            var text = response.Content.ReadAsStringAsync().Result;
                            throw new UnauthorizedException(response.StatusCode, text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requests that an MFA code be sent for the user id. Only the user-id header is sent, with
        /// no application id or password. Success returns nothing; failure throws
        /// SendMfaCodeException with the body text but not the status code.
        /// </summary>
        public void ResendSecurityCode(long userId)
        {
            using (var client = new HttpClient())
            {
                client.BaseAddress = new Uri(this.Url);
                client.DefaultRequestHeaders.Add(HeaderNameAldenoUserId, userId.ToString());
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                using (var content = new StringContent(string.Empty))
                {
                    using (var response = client.PostAsync(RequestUrlSendMfaCode, content).Result)
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            throw new SendMfaCodeException(response.Content.ReadAsStringAsync().Result);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
