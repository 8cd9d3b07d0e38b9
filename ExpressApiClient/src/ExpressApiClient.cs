/*
 * Wraps the document-management REST API behind one shared client instance that holds the base
 * address, credentials, current tokens, one HttpClient and one RequestsExecutor. Each request
 * method builds its URL from the base address, logs it, sends it through the executor with the
 * current access token and reads the JSON body into a model. When no response or body comes back,
 * most return null, and account features and node children return an empty list. When built with
 * tokens, the executor's refresh hook gets new tokens through Authentication and stores them for
 * later calls. File storage posts an upload descriptor, PUTs the data in 4 MiB chunks keyed by
 * byte offset, then sends a completion PUT; Dispose releases the HttpClient and clears the shared
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using ExpressApiClient.Helpers;
using ExpressApiClient.Models;
using System.IO;
using Newtonsoft.Json;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Formatting;
using System.Windows.Forms;
using ExpressApiClient.Exceptions;
using ZonalOcrLogger;

namespace ExpressApiClient
{
#pragma warning disable

    public class ExpressApiClient : IDisposable
    {
        private const string AppJsonContentType = @"application/json";

        // api requests
        private const string RequestUrlAccountFeature = @"api/AccountFeature";
        private const string RequestUrlProfile = @"api/Profile";
        private const string RequestUrlProfileItem = @"api/ProfileItem";
        private const string RequestUrlNode = @"api/Node";
        private const string RequestUrlNodeData = @"api/Node/Data";
        private const string RequestUrlNodeChildren = @"api/Node/Children?id={0}";
        private const string RequestUrlNodeProfile = @"api/NodeProfile";
        private const string RequestUrlNodeProfileUpdate = @"api/NodeProfile/Update";
        private const string NodeIdParam = "nodeID";
        private const string ProfileIdParam = "profileID";
        private const string AccountIdParam = "accountId";
        private const string IdParam = "id";
        private const string UploadIdentifierParam = "uploadIdentifier";
        private const string IndexParam = "index";
        private const string CompleteParam = "complete";
        private const string AccountFeatureParam = "feature";
        private const string RequestUrlFileUpload = @"api/FileUpload";
        private const int bufferSize = 1024 * 1024;
        /// <summary>
        /// The shared instance returned by every GetInstance overload; it is set once and cleared
        /// only by Dispose.
        /// </summary>
        private static ExpressApiClient expressApiClient;
        private string Url;
        private string userName;
        private string password;
        private string applicationId;
        private string secret;
        private HttpClient httpClient;
        /// <summary>
        /// Current access token read by each request method at call time; the refresh hook
        /// overwrites it together with refreshToken.
        /// </summary>
        private string token;
        private string refreshToken;

        public string UserName
        {
            get { return userName; }
        }

        public ExpressAccount CurrentAccount { get; set; }

        public event Action<string, string> ShowError;
        private const int GUEST_ROLE_TYPE = 1;
        private RequestsExecutor requestExecutor;
        private string AuthorizationStr = "Bearer ";
        private int RequestTimeout = 3600000;

        /// <summary>
        /// Sets up the RequestsExecutor that every request method goes through. Only the
        /// token-taking constructor adds a token refresh to it.
        /// </summary>
        private ExpressApiClient(string apiUrl, string userName, string password, string applicationId)
        {
            Url = apiUrl;
            httpClient = new HttpClient();
            httpClient.BaseAddress = new Uri(apiUrl);
            // Ten-minute limit for each request made through this HttpClient, which applies to
            // every upload chunk separately.
            httpClient.Timeout = TimeSpan.FromMinutes(10);

            Url = apiUrl;
            this.userName = userName;
            this.password = password;
            this.applicationId = applicationId;
            // Every request method goes through this one executor and therefore through the one
            // HttpClient.
            requestExecutor = new RequestsExecutor(this.httpClient);
            // Executor errors go to ErrorMessageHelper.ShowErrorMessage, not to this class's
            // ShowError event.
            requestExecutor.ShowError += ErrorMessageHelper.ShowErrorMessage;
        }

        private ExpressApiClient(string apiUrl, string userName, string password, string applicationId, string token, string refreshToken, ExpressAccount currentAccount, string secret) : this(apiUrl, userName, password, applicationId)
        {
            this.token = token;
            this.refreshToken = refreshToken;
            this.secret = secret;
            CurrentAccount = currentAccount;

            // The hook reads the refresh token, application id and secret when it runs; on success
            // both tokens are replaced, so the next refresh uses the newly issued refresh token
            // and later requests read the new access token from the field.
            requestExecutor.TryRefreshToken += () =>
            {
                var authentication = new Authentication(Url);
                try
                {
                    var tokenInfo = authentication.RefreshAccessToken(this.refreshToken, this.applicationId, this.secret);
                    this.token = tokenInfo.AccessToken;
                    this.refreshToken = tokenInfo.RefreshToken;
                    return this.token;
                }
                catch (Exception)
                {
                    // Any exception from the refresh yields null instead of propagating.
                    return null;
                }
            };
        }

        public static ExpressApiClient GetInstance(string apiUrl, string userName, string password, string applicationId)
        {
            // The first call wins: later calls return the existing instance and ignore their
            // arguments. An instance built here has no access token and no refresh hook.
            if (expressApiClient == null)
            {
                expressApiClient = new ExpressApiClient(apiUrl, userName, password, applicationId);
            }

            return expressApiClient;
        }

        public static ExpressApiClient GetInstance(string apiUrl, string userName, string password, string applicationId, string token, string refreshToken,
            ExpressAccount account, string secret)
        {
            // If an instance already exists, including one built by the overload without tokens,
            // the tokens, account and secret passed here are ignored.
            if (expressApiClient == null)
            {
                expressApiClient = new ExpressApiClient(apiUrl, userName, password, applicationId, token, refreshToken, account, secret);
            }

            return expressApiClient;
        }

        public static ExpressApiClient GetInstance()
        {
            // This throws until an argument-taking overload has run, and again after Dispose has
            // cleared the instance.
            if (expressApiClient == null)
            {
                throw new Exception("Please initialize expressApiClient object before using it");
            }

            return expressApiClient;
        }

        public IEnumerable<ExpressAccountFeature> GetAccountFeatures()
        {
            var requestUrl = GetAccountFeaturesUrl();
            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecuteGetRequest(requestUrl, authToken: token))
            {
                // A missing response gives an empty list here rather than null, so callers can
                // enumerate the result directly.
                if (response == null || response.Content == null)
                {
                    return new List<ExpressAccountFeature>();
                }

                return response.Content.ReadAsAsync<IEnumerable<ExpressAccountFeature>>().Result;
            }
        }

        public IEnumerable<ExpressProfile> GetProfiles(long accountId)
        {
            // This uses the same endpoint as GetProfileById; only the extra id parameter there
            // selects a single profile.
            var requestUrl = GetProfileRequestUrl(accountId);
            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecuteGetRequest(requestUrl, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<IEnumerable<ExpressProfile>>().Result;
            }
        }

        public ExpressProfile GetProfileById(long profileId, long accountId)
        {
            var requestUrl = GetProfileRequestUrl(accountId, profileId);
            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecuteGetRequest(requestUrl, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<ExpressProfile>().Result;
            }
        }

        public IEnumerable<ExpressProfileItem> GetProfileItems(long profileId, long accountId)
        {
            // GetProfileById returns null when no response or body arrives, and reading
            // profileItems from that null then throws NullReferenceException.
            return GetProfileById(profileId, accountId).profileItems;
        }

        public IEnumerable<ExpressProfileItem> GetProfileItems()
        {
            Logger.Info(RequestUrlProfileItem);
            using (var response = requestExecutor.ExecuteGetRequest(RequestUrlProfileItem, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    // A missing response is reported as a permission problem in a modal dialog
                    // that blocks the calling thread until it is dismissed; only then is null
                    // returned.
                    MessageBox.Show(
                       "Not enough permissions to work with profiles. Profiles and profile items will not be saved.",
                       "Permissions error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return null;
                }

                return response.Content.ReadAsAsync<IEnumerable<ExpressProfileItem>>().Result;
            }
        }

        public ExpressProfileItem CreateProfileItem(ExpressProfileItem profileItem)
        {
            var content = JsonConvert.SerializeObject(profileItem);
            Logger.Info(RequestUrlProfileItem);
            using (var response = requestExecutor.ExecutePostRequest(RequestUrlProfileItem, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<ExpressProfileItem>().Result;
            }
        }

        public ExpressProfileItem UpdateProfileItem(ExpressProfileItem profileItem)
        {
            // The item id goes into the path, so an item with id 42 is sent as a PUT to
            // api/ProfileItem/42.
            var requestUrl = string.Format("{0}/{1}", RequestUrlProfileItem, profileItem.id);
            Logger.Info(requestUrl);

            var content = JsonConvert.SerializeObject(profileItem);

            using (var response = requestExecutor.ExecutePutRequest(requestUrl, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<ExpressProfileItem>().Result;
            }
        }

        public ExpressProfile UpdateProfile(ExpressProfile profile)
        {
            var content = JsonConvert.SerializeObject(profile);
            // The query carries both the profile id and the account id, taken from the profile
            // itself.
            var url = GetProfileRequestUrl(profile.accountID, profile.id);
            Logger.Info(url);

            using (var response = requestExecutor.ExecutePutRequest(url, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<ExpressProfile>().Result;
            }
        }

        public ExpressProfile CreateProfile(ExpressProfile profile)
        {
            var content = JsonConvert.SerializeObject(profile);
            // Creation puts only the account id in the query; the profile id stays out of the URL.
            var url = GetProfileRequestUrl(profile.accountID);
            using (var response = requestExecutor.ExecutePostRequest(url, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<ExpressProfile>().Result;
            }
        }

        public ExpressNodeProfile GetNodeProfile(long nodeId)
        {
            try
            {
                // The direct path form, api/NodeProfile/Direct/{nodeId}, is tried first; only
                // UpgradeRequiredException switches to the query-string form, and any other
                // exception propagates.
                var requestUrl = GetNodeProfileRequestUrl(nodeId);
                return ExecuteProfileRequest(requestUrl);
            }
            catch (UpgradeRequiredException)
            {
                //api has fallback for this
                var requestUrl = GetNodeProfileRequestUrlLegacy(nodeId);
                // An UpgradeRequiredException from this retry is not caught and reaches the
                // caller.
                return ExecuteProfileRequest(requestUrl);
            }
        }

        private ExpressNodeProfile ExecuteProfileRequest(string requestUrl)
        {
            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecuteGetRequest(requestUrl, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<ExpressNodeProfile>().Result;
            }

        }

        public List<ExpressNodeProfile> GetNodeProfileBatch(List<long> nodeIds)
        {
            // The node ids travel as a JSON array in the body, so this batch lookup is a POST
            // rather than a GET.
            var content = JsonConvert.SerializeObject(nodeIds);
            var requestUrl = GetNodeProfileBatchRequestUrl();

            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecutePostRequest(requestUrl, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<ExpressNodeProfile>>().Result.ToList();
            }
        }

        public ExpressNodeProfile CreateNodeProfile(ExpressNodeProfile profile)
        {
            var content = JsonConvert.SerializeObject(profile);
            // This posts to api/NodeProfile/Update with no query parameters; only the serialized
            // profile goes in the body.
            var url = UrlHelper.CreateUrl(Url + RequestUrlNodeProfileUpdate, null);
            Logger.Info(url);
            using (var response = requestExecutor.ExecutePostRequest(url, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<ExpressNodeProfile>().Result;
            }
        }

        public IEnumerable<ExpressNode> GetNodes()
        {
            var url = Url + RequestUrlNodeData;
            Logger.Info(url);
            using (var response = requestExecutor.ExecuteGetRequest(url, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<IEnumerable<ExpressNode>>().Result;
            }
        }

        public IEnumerable<ExpressNode> GetChildrens(long nodeId)
        {
            // Ids of zero or below return an empty list without sending a request, whereas GetNode
            // returns null for the same input.
            if (nodeId <= 0)
            {
                return new List<ExpressNode>();
            }

            var requestUrl = GetNodeChildrenRequestUrl(nodeId);
            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecuteGetRequest(requestUrl, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<IEnumerable<ExpressNode>>().Result;
            }
        }

        public ExpressNode GetNode(long nodeId)
        {
            // No request is sent for ids of zero or below.
            if (nodeId <= 0)
            {
                return null;
            }

            // The id goes into the path; for example, node 7 becomes the base address followed by
            // api/Node/7.
            var requestUrl = string.Format("{0}/{1}", Url + RequestUrlNode, nodeId);
            Logger.Info(requestUrl);
            using (var response = requestExecutor.ExecuteGetRequest(requestUrl, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<ExpressNode>().Result;
            }
        }

        public ExpressNode CreateNode(ExpressNode node)
        {
            var content = JsonConvert.SerializeObject(node);
            Logger.Info(RequestUrlNode);
            // The serialized node body is logged as well as the path.
            Logger.Info(content);
            using (var response = requestExecutor.ExecutePostRequest(RequestUrlNode, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<ExpressNode>().Result;
            }
        }

        public List<ExpressUploadFileResp> UploadFilePost(List<ExpressUploadFileReq> lstReqModels)
        {
            // Each request entry describes one file; the response entries carry the node id and
            // upload identifier that UploadFile passes to every chunk PUT.
            var content = JsonConvert.SerializeObject(lstReqModels);
            Logger.Info(RequestUrlFileUpload);
            Logger.Info(content);
            using (var response = requestExecutor.ExecutePostRequest(RequestUrlFileUpload, content: content, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<List<ExpressUploadFileResp>>().Result;
            }
        }

        public List<ExpressUploadFileResp> FileUploadPut(long id, string uploadIdentifier, long index, bool complete, Stream fileData)
        {
            var requestUrl = GetFileUploadRequestUrl(id, uploadIdentifier, index, complete);
            Logger.Info(requestUrl);
            // A null stream sends an empty body, which is how UploadFile makes its final
            // completion call.
            if (fileData == null)
            {
                using (var response = requestExecutor.ExecutePutRequest(requestUrl, content: string.Empty, authToken: token))
                {
                    if (response == null || response.Content == null)
                    {
                        return null;
                    }

                    return response.Content.ReadAsAsync<List<ExpressUploadFileResp>>().Result;
                }
            }

            using (var response = requestExecutor.ExecutePutRequest(requestUrl, content: fileData, authToken: token))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }

                return response.Content.ReadAsAsync<List<ExpressUploadFileResp>>().Result;
            }
        }

        private List<ExpressUploadFileResp> BuildUploadFileResponseList(int fileId, long fileLength)
        {
            // The single descriptor announces the node id and the total length before any chunk is
            // sent.
            var objin = new ExpressUploadFileReq()
            {
                nodeID = fileId,
                length = fileLength,
            };

            var list = new List<ExpressUploadFileReq>();
            list.Add(objin);

            return UploadFilePost(list);
        }

        public void StoreFile(int fileId, Stream fileStream)
        {
            // Stream.Length needs a seekable stream; otherwise NotSupportedException is thrown
            // before any request is made.
            var list = BuildUploadFileResponseList(fileId, fileStream.Length);
            UploadFile(fileId, fileStream, fileStream.Length, list);
        }

        /// <summary>
        /// Chunk size of 4 MiB, or 4194304 bytes; this is also the size of the single read buffer.
        /// </summary>
        private int maxFileChunkSize = 1024 * 1024 * 4;

        public void UploadFile(int fileId, Stream fileStream, long fileLength, List<ExpressUploadFileResp> postRes)
        {
            // readLength counts the bytes already sent and becomes the index of the next chunk.
            int readLength = 0;
            byte[] buffer = new byte[maxFileChunkSize];

            // The first chunk is always sent at index 0, even when the stream is empty and the
            // chunk holds no bytes.
            int bytesRead = fileStream.Read(buffer, 0, buffer.Length);

            // A full read wraps the buffer itself, while a short read is copied into a trimmed
            // array so no stale bytes are sent; the buffer can be reused because each PUT finishes
            // before the next Read.
            using (var barcodeStream = new MemoryStream(bytesRead < maxFileChunkSize ? buffer.Take(bytesRead).ToArray() : buffer))
            {
                // Only the first response entry is used, so postRes must hold at least one
                // element.
                FileUploadPut(postRes[0].nodeID, postRes[0].uploadIdentifier, 0, false, barcodeStream);
            }

            readLength = bytesRead;
            bytesRead = fileStream.Read(buffer, 0, buffer.Length);

            // Example for a 10 MiB file: chunks go out at indexes 0, 4194304 and 8388608, and the
            // last holds 2097152 bytes. Read then returns 0 and the loop ends with readLength at
            // 10485760.
            while (bytesRead > 0)
            {
                // The index is the count of bytes already sent, so a short Read is not followed
                // by a gap.
                using (var fileStreamPartial = new MemoryStream(bytesRead < maxFileChunkSize ? buffer.Take(bytesRead).ToArray() : buffer))
                {
                    FileUploadPut(postRes[0].nodeID, postRes[0].uploadIdentifier, readLength, false, fileStreamPartial);
                }

                readLength = readLength + bytesRead;
                bytesRead = fileStream.Read(buffer, 0, buffer.Length);
            }

            // The completion call has no body and uses the caller's fileLength as its index, not
            // the counted readLength.
            FileUploadPut(postRes[0].nodeID, postRes[0].uploadIdentifier, fileLength, true, null);
        }

        private string GetAccountFeaturesUrl()
        {
            var querystring = new Dictionary<string, string>();
            return UrlHelper.CreateUrl(Url + RequestUrlAccountFeature, querystring);
        }

        private string GetProfileRequestUrl(long accountId)
        {
            var querystring = new Dictionary<string, string>();
            querystring[AccountIdParam] = accountId.ToString();
            return UrlHelper.CreateUrl(Url + RequestUrlProfile, querystring);
        }

        private string GetProfileRequestUrl(long accountId, long profileId)
        {
            var querystring = new Dictionary<string, string>();
            querystring[IdParam] = profileId.ToString();
            querystring[AccountIdParam] = accountId.ToString();
            return UrlHelper.CreateUrl(Url + RequestUrlProfile, querystring);
        }

        private string GetNodeProfileRequestUrl(long nodeId)
        {
            // This builds the direct form; for example, node 12 gives the base address followed by
            // api/NodeProfile/Direct/12.
            return Url + RequestUrlNodeProfile + string.Format("/Direct/{0}", nodeId);
        }

        private string GetNodeProfileRequestUrlLegacy(long nodeId)
        {
            var querystring = new Dictionary<string, string>();
            querystring[NodeIdParam] = nodeId.ToString();
            return UrlHelper.CreateUrl(Url + RequestUrlNodeProfile, querystring);
        }

        private string GetNodeProfileBatchRequestUrl()
        {
            return Url + @"api/NodeProfileBatch/Get";
        }

        private string GetNodeProfileUpdateRequestUrl(long profileId)
        {
            var querystring = new Dictionary<string, string>();
            querystring[ProfileIdParam] = profileId.ToString();
            return UrlHelper.CreateUrl(Url + RequestUrlNodeProfileUpdate, querystring);
        }

        private string GetNodeChildrenRequestUrl(long nodeId)
        {
            var querystring = new Dictionary<string, string>();
            querystring[IdParam] = nodeId.ToString();
            return UrlHelper.CreateUrl(Url + RequestUrlNodeChildren, querystring);
        }

        private string GetFileUploadRequestUrl(long id, string uploadIdentifier, long index, bool complete)
        {
            var querystring = new Dictionary<string, string>();
            querystring[IdParam] = id.ToString();
            querystring[UploadIdentifierParam] = uploadIdentifier;
            querystring[IndexParam] = index.ToString();
            // bool.ToString gives True or False, so that is the text of the completion flag.
            querystring[CompleteParam] = complete.ToString();
            return UrlHelper.CreateUrl(Url + RequestUrlFileUpload, querystring);
        }



        /// <summary>
        /// Disposes only the shared HttpClient. The static instance no longer points at this object
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            // The executor shares this HttpClient, so no request method can be used on this
            // instance afterwards.
            if (httpClient != null)
            {
                httpClient.Dispose();
            }
            // The shared instance is cleared only when it is this object, so the next GetInstance
            // with arguments builds a fresh client.
            if (ReferenceEquals(expressApiClient, this))
            {
                expressApiClient = null;
            }
        }
    }

#pragma warning restore
}
