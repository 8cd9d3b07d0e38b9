/*
 * Sends GET, POST and PUT requests through one shared HttpClient and blocks until each reply
 * arrives. Every call rebuilds the client's default headers first, so each call's token and extra
 * headers replace the last call's. A success status returns the live HttpResponseMessage, which
 * the caller reads and disposes. A non-success status is wrapped in UnauthorizedException and
 * handed to HandleUnauthorizedException, which may repeat the same call with a token from
 * TryRefreshToken. Other handled failures are logged, reported through ShowError when it has a
 * subscriber, and end in a null return.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using ExpressApiClient.Exceptions;
using System.Net;
using ZonalOcrLogger;
using System.Linq;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;

namespace ExpressApiClient.Helpers
{
    public class RequestsExecutor
    {
        /// <summary>
        /// Headers are set on this client's defaults rather than on each request, so whatever one
        /// call sets stays until the next call clears it.
        /// </summary>
        private HttpClient httpClient;

        /// <summary>
        /// Takes a message and a status text. The status text is the HttpStatusCode name for status
        /// failures, and it is empty for 404s and for thrown exceptions.
        /// </summary>
        public event Action<string, string> ShowError;
        /// <summary>
        /// Asked on a 401 for a new access token; a null or empty result ends the retry.
        /// </summary>
        public event Func<string> TryRefreshToken;
        private const string AuthorizationStr = "Bearer ";
        private const int RequestTimeout = 3600000;
        /// <summary>
        /// Matched as case-sensitive substrings of the request URL, so
        /// api/NodeProfileBatch/Get?id=3 matches. A 404 from a matching URL throws
        /// UpgradeRequiredException to the caller.
        /// </summary>
        private readonly List<string> EndpointsThatRequireUpgrade = new List<string>
        {
            "api/NodeProfile/Direct",
            "api/NodeProfileBatch/Get"
        };

        public RequestsExecutor(HttpClient httpClient)
        {
            this.httpClient = httpClient;
        }

        /// <summary>
        /// Clearing first drops the previous call's token and extras. A header name the client
        /// refuses on requests, such as Content-Type, makes Add throw, and the caller's general
        /// catch logs and reports it.
        /// </summary>
        private void SetRequestHeaders(Dictionary<string, string> headers, string authToken)
        {
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Add("Authorization", $"{AuthorizationStr}{authToken}");
            if (headers != null)
            {
                foreach (var key in headers.Keys)
                {
                    httpClient.DefaultRequestHeaders.Add(key, headers[key]);
                }
            }
        }

        /// <summary>
        /// Returns true only when a 401 gave a non-empty new token, so the caller retries. A 409
        /// fails quietly; every other failure is shown to the user, or, with no one to show it
        /// (the sign-in calls of Authentication), thrown to the caller.
        /// </summary>
        private bool HandleUnauthorizedException(UnauthorizedException uex, out string newToken)
        {
            Logger.Error(uex);
            // An out parameter must be assigned on every return path; this one stays null unless a
            // refresh runs.
            newToken = null;
            // Only a 401 with a subscriber tries a refresh; a 403, for example, goes straight to
            // the checks below.
            if (uex.StatusCode == HttpStatusCode.Unauthorized && TryRefreshToken != null)
            {
                Logger.Info("Try Refresh Token");
                newToken = TryRefreshToken();
                if (!String.IsNullOrEmpty(newToken))
                {
                    Logger.Info("Token Refreshed");
                    return true;
                }
            }

            if (uex.StatusCode == HttpStatusCode.Conflict)
            {
                return false;
            }

            // Reached by a 401 whose refresh gave nothing and by every status other than 409.
            if (ShowError == null)
            {
                // The caller invoked this method from inside its catch clause, so the rethrow
                // leaves the Execute method instead of reaching its general catch.
                throw uex;
            }
            // HttpStatusCode.ToString gives the member name, such as Forbidden for 403, or the
            // bare number for an unnamed code such as 499.
            ShowError(uex.Message, uex.StatusCode.ToString());
            return false;
        }

        #region POST
        public HttpResponseMessage ExecutePostRequest(string requestUrl, Dictionary<string, string> headers = null, string content = null, string authToken = null)
        {
            HttpResponseMessage response = null;

            try
            {
                SetRequestHeaders(headers, authToken);
                // StringContent rejects a null string, so a missing body is sent empty with the
                // JSON content type, and the retry below reuses this empty string.
                if (content == null)
                {
                    content = string.Empty;
                }

                using (StringContent jsonContent = new StringContent(content, Encoding.UTF8, "application/json"))
                {
                    // .Result blocks the calling thread; a transport failure surfaces as
                    // AggregateException and lands in the general catch.
                    response = httpClient.PostAsync(requestUrl, jsonContent).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return response;
                    }

                    if(response.StatusCode == HttpStatusCode.NotFound)
                    {
                        throw new EndpointNotFoundException();
                    }

                    // Read before throwing, since the catch disposes the response.
                    string error = response.Content.ReadAsStringAsync().Result;

                    throw new UnauthorizedException(response.StatusCode, error);
                }

            }
            catch (EndpointNotFoundException enfe)
            {
                Logger.Error(enfe);
                response.Dispose();
                // Thrown inside a catch clause, so the general catch below does not see it and the
                // caller does.
                if (EndpointsThatRequireUpgrade.Any(e => requestUrl.Contains(e)))
                    throw new UpgradeRequiredException();
                // Any other 404 is reported with an empty status text, and the method returns
                // null.
                if (ShowError != null)
                {
                    ShowError(enfe.Message, string.Empty);
                }
            }
            catch (UnauthorizedException uex)
            {
                response.Dispose();
                string newToken = null;
                if (this.HandleUnauthorizedException(uex, out newToken))
                {
                    // The retry runs SetRequestHeaders again with the new token; a further 401
                    // there starts another refresh.
                    return this.ExecutePostRequest(requestUrl, headers, content, newToken);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);

                if (ShowError != null)
                {
                    ShowError(e.Message, string.Empty);
                }
                // response is still null when the failure came before any reply, as with a
                // transport error.
                response?.Dispose();
            }

            return null;
        }

        /// <summary>
        /// Sends the stream's bytes as the one part of a multipart form body, added without a name,
        /// and accepts octet-stream as well as JSON.
        /// </summary>
        public HttpResponseMessage ExecutePostRequest(string requestUrl, Dictionary<string, string> headers = null, System.IO.Stream content = null, string authToken = null)
        {
            HttpResponseMessage response = null;
            // Keeps a copy of the bytes because CopyTo reads the original stream to its end,
            // leaving nothing for a retry.
            var bytes = new System.IO.MemoryStream();
            try
            {
                // Set headers; the extra headers are added once, by the loop below.
                SetRequestHeaders(null, authToken);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));
                if (headers != null)
                {
                    foreach (var key in headers.Keys)
                    {
                        httpClient.DefaultRequestHeaders.Add(key, headers[key]);
                    }
                }

                using (var formData = new MultipartFormDataContent())
                {
                    // Copies from the stream's current position; a null stream throws here and
                    // goes to the general catch.
                    content.CopyTo(bytes);
                    using (var stream = new ByteArrayContent(bytes.ToArray()))
                    {
                        formData.Add(stream);
                        response = httpClient.PostAsync(requestUrl, formData).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            return response;
                        }
                        string error = response.Content.ReadAsStringAsync().Result;
                        // No 404 split here: a 404 goes through HandleUnauthorizedException like
                        // any other status, so the upgrade list is not consulted.
                        throw new UnauthorizedException(response.StatusCode, error);
                    }
                }
            }
            catch (UnauthorizedException uex)
            {
                response.Dispose();
                string newToken = null;
                if (this.HandleUnauthorizedException(uex, out newToken))
                {
                    // A new MemoryStream over the saved bytes replaces the consumed original.
                    return this.ExecutePostRequest(requestUrl, headers, new System.IO.MemoryStream(bytes.ToArray()), newToken);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                if (ShowError != null)
                {
                    ShowError(e.Message, string.Empty);
                }
                response?.Dispose();
            }
            return null;
        }
        #endregion

        #region GET
        public HttpResponseMessage ExecuteGetRequest(string requestUrl, Dictionary<string, string> headers = null, string authToken = null)
        {
            HttpResponseMessage response = null;

            try
            { 
                SetRequestHeaders(headers, authToken);
                response = httpClient.GetAsync(requestUrl).Result;
                
                if (response.IsSuccessStatusCode)
                {
                    return response;
                }
                if (response.StatusCode == HttpStatusCode.NotFound)
                {
                    throw new EndpointNotFoundException();
                }
                string error = response.Content.ReadAsStringAsync().Result;
                // Puts the reason phrase first: a phrase Forbidden with body denied gives
                // Forbidden:denied, and an empty body gives just Forbidden.
                error = string.IsNullOrEmpty(error) ? response.ReasonPhrase : $"{response.ReasonPhrase}:{error}";
                throw new UnauthorizedException(response.StatusCode, error);
            }
            catch(EndpointNotFoundException enfe)
            {
                Logger.Error(enfe);
                response.Dispose();
                if (EndpointsThatRequireUpgrade.Any(e => requestUrl.Contains(e)))
                    throw new UpgradeRequiredException();
                if (ShowError != null)
                {
                    ShowError(enfe.Message, string.Empty);
                }
            }
            catch (UnauthorizedException uex)
            {
                response.Dispose();
                string newToken = null;
                if (this.HandleUnauthorizedException(uex, out newToken))
                {
                    // A GET has no body, so only the token changes on retry.
                    return this.ExecuteGetRequest(requestUrl, headers, newToken);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                if (ShowError != null)
                {
                    ShowError(e.Message, string.Empty);
                }
                response?.Dispose();
            }

            return null;
        }
        #endregion

        #region PUT
        /// <summary>
        /// Same flow as the string POST but without the 404 split, so a 404 is handled as a status
        /// failure.
        /// </summary>
        public HttpResponseMessage ExecutePutRequest(string requestUrl, Dictionary<string, string> headers = null, string content = null, string authToken = null)
        {
            HttpResponseMessage response = null;

            try
            {
                SetRequestHeaders(headers, authToken);
                if (content == null)
                {
                    content = string.Empty;
                }
                using (StringContent jsonContent = new StringContent(content, Encoding.UTF8, "application/json"))
                {
                    response = httpClient.PutAsync(requestUrl, jsonContent).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return response;
                    }
                    string error = response.Content.ReadAsStringAsync().Result;

                    throw new UnauthorizedException(response.StatusCode, error);
                }

            }
            catch (UnauthorizedException uex)
            {
                response.Dispose();
                string newToken = null;
                if (this.HandleUnauthorizedException(uex, out newToken))
                {
                    return this.ExecutePutRequest(requestUrl, headers, content, newToken);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                if (ShowError != null)
                {
                    ShowError(e.Message, string.Empty);
                }
                response?.Dispose();
            }

            return null;

        }

        /// <summary>
        /// Sends the stream's bytes as the raw body, not as a multipart form, and passes extra
        /// headers through SetRequestHeaders.
        /// </summary>
        public HttpResponseMessage ExecutePutRequest(string requestUrl, Dictionary<string, string> headers = null, System.IO.Stream content = null, string authToken = null)
        {
            HttpResponseMessage response = null;
            var bytes = new System.IO.MemoryStream();
            try
            {
                SetRequestHeaders(headers, authToken);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));

                content.CopyTo(bytes);
                using (var stream = new ByteArrayContent(bytes.ToArray()))
                {
                    response = httpClient.PutAsync(requestUrl, stream).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        return response;
                    }
                    string error = response.Content.ReadAsStringAsync().Result;
                    throw new UnauthorizedException(response.StatusCode, error);
                }
            }
            catch (UnauthorizedException uex)
            {
                response.Dispose();
                string newToken = null;
                if (this.HandleUnauthorizedException(uex, out newToken))
                {
                    return this.ExecutePutRequest(requestUrl, headers, new System.IO.MemoryStream(bytes.ToArray()), newToken);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                response?.Dispose();
                if (ShowError != null)
                {
                    ShowError(e.Message, string.Empty);
                }
            }

            return null;
        }
        #endregion
    }
}
