/*
 * Keeps the server address and sign-in credentials together with its own HttpClient, and offers
 * one shared instance through GetInstance. ResendCode posts the stored credentials as a form to
 * the MFA endpoint and throws when the server refuses. Dispose releases the HttpClient and, if
 * this object is the shared one, clears it, so the next GetInstance builds a fresh client.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using ExpressApiClient.Models;

namespace ExpressApiClient
{
    public class UtopiaApiClient : IDisposable
    {
        /// <summary>
        /// Set by the first GetInstance call; later calls ignore their arguments and return it
        /// until Dispose clears it.
        /// </summary>
        private static UtopiaApiClient utopiaApiClient;
        private string _apiUrl;
        private string _userName;
        private string _password;
        private string _applicationId;
        private HttpClient _httpClient;

        public UtopiaApiClient(string apiUrl, string userName, string password, string applicationId)
        {
            this._apiUrl = apiUrl;
            // Relative paths resolve against BaseAddress: a base ending in v1/ gives
            // .../v1/api/MFA for api/MFA, while a base ending in v1 drops that segment.
            this._httpClient = new HttpClient
            {
                BaseAddress = new Uri(apiUrl)
            };
            this._userName = userName;
            this._password = password;
            this._applicationId = applicationId;
        }

        public static UtopiaApiClient GetInstance(string apiUrl, string userName, string password, string applicationId)
        {
            if (utopiaApiClient == null)
            {
                utopiaApiClient = new UtopiaApiClient(apiUrl, userName, password, applicationId);
            }
            return utopiaApiClient;
        }

        public void ResendCode()
        {
            FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("UserName", this._userName),
                new KeyValuePair<string, string>("Password", this._password),
                new KeyValuePair<string, string>("ApplicationID", this._applicationId)
            });
            // The using disposes the reply; on failure its body is read first and passed to
            // MfaException.
            using (HttpResponseMessage resp = this._httpClient.PostAsync("api/MFA", formContent).Result)
            {
                if (!resp.IsSuccessStatusCode) throw new MfaException(resp.Content.ReadAsStringAsync().Result);
            }
        }

        /// <summary>
        /// Disposes the shared HttpClient; the static instance no longer points to this object
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            if (this._httpClient != null)
            {
                this._httpClient.Dispose();
            }
            if (ReferenceEquals(utopiaApiClient, this))
            {
                utopiaApiClient = null;
            }
        }
    }
}
