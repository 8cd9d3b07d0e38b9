/*
 * Wraps a partner document API in one shared client for cabinets, drawers, folders, files,
 * permissions, the current user and profiles. GetInstance creates the instance on first use,
 * logging in by user id with MFA values through Authentication and keeping the returned token and
 * remembered hash. Every request passes through one of two ExecuteHttpRequest overloads. They
 * reset the shared HttpClient's default headers, add the token and per-call headers, post JSON or
 * a multipart stream, and report failures through the ShowError event, whose default handler shows
 * a message box. A failed status yields null to callers; other exceptions are rethrown. Dispose
 * releases the HttpClient and clears the static instance.
 */
using gardeNix.Exceptions;
using gardeNix.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using ZonalOcrLogger;

namespace gardeNix
{
    /// <summary>
    /// Implements IDisposable because it owns one HttpClient reused by every request; each request
    /// rewrites that client's default headers before posting, so headers from an earlier call do
    /// not carry over.
    /// </summary>
    public class OnlineApiClient : IDisposable
    {
        #region Public Methods

        /// <summary>
        /// An action to be executed when an exception is raised by the client
        /// string parameter contains the exception message and status code if the response object is not null
        /// </summary>
        public event Action<string, string> ShowError;

        #endregion

        #region Constructors
        /// <summary>
        /// Private, so instances come only from GetInstance. It blocks on .Result for the MFA
        /// login, so a failed login throws out of the constructor wrapped in AggregateException,
        /// and no instance is stored.
        /// </summary>
        private OnlineApiClient(string apiUrl, long userId, string password, string applicationId, string mfaAuthCode, string mfaIsRememeberedHash)
        {
            this.httpClient = new HttpClient();
            this.httpClient.BaseAddress = new Uri(apiUrl);
            // The URL is kept apart from BaseAddress so Authentication can be built on the same
            // address.
            this.Url = apiUrl;
            this.userId = userId;
            this.password = password;
            this.applicationId = applicationId;

            var loginClient = new Authentication(this.Url);
            var aldenoToken = loginClient.Login(applicationId, userId, password, mfaAuthCode, mfaIsRememeberedHash).Result;
            this.mfaIsRememeberedHash = aldenoToken.MfaIsRememeberedHash; // Save the mfa hash in instance
            // This token is sent as the AldenoAuthToken header on every later request; it is set
            // only here and never refreshed by this class.
            this.token = aldenoToken.AccessToken;
            // Subscribing the message-box handler here means every instance shows errors in a
            // dialog, in addition to any handlers callers attach.
            this.ShowError += ShowErrorMessage;
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// The one shared instance, set by GetInstance and cleared by Dispose.
        /// </summary>
        private static OnlineApiClient onlineApiClient;
        private long userId;
        private string password;
        private string applicationId;
        /// <summary>
        /// Hash from the constructor's login, readable through the MfaIsRememeberedHash property.
        /// </summary>
        private string mfaIsRememeberedHash;

        /// <summary>
        /// Used both for the Accept header and for the body content type in the JSON overload.
        /// </summary>
        private const string AppJsonContentType = "application/json";
        #endregion

        #region Private Constants

        // Request headers
        private const string HeaderNameAldenoObjectId = "AldenoObjectId";
        /// <summary>
        /// Names of the headers that carry per-call values such as object ids, type flags, profile
        /// names and ids, and login credentials, while JSON bodies carry whole objects.
        /// </summary>
        private const string HeaderNameAldenoAuthToken = "AldenoAuthToken";
        private const string HeaderNameAldenoObjectTypeFlag = "AldenoObjectTypeFlag";
        private const string HeaderNameAldenoGroupId = "AldenoGroupId";
        private const string HeaderNamePushDown = "PushDown";
        private const string HeaderNameAldenoObjectParentId = "ParentAldenoObjectId";
        private const string HeaderNameAldenoObjectTypeEnum = "TypeEnum";
        private const string HeaderNameAldenoObjectName = "Name";
        private const string HeaderNameAldenoObjectExtension = "Extension";
        private const string HeaderNameAldenoProfileName = "AldenoProfileName";
        private const string HeaderNameAldenoProfileId = "AldenoProfileId";
        private const string HeaderNamePartnerApplicationId = "PartnerApplicationId";
        private const string HeaderNameAldenoUserName = "AldenoUserName";
        private const string HeaderNameAldenoUserPassword = "AldenoUserPassword";
        private const string HeaderNameAldenoUserId = "AldenoUserId";
        
        // Request URLs
        private const string RequestUrlGenerateUserAuthToken = "AldenoPartner/GenerateUserAuthToken";
        private const string RequestUrlGetAvailableLogins = "AldenoPartner/GetAvailableLogins";
        private const string RequestUrlGenerateUserAuthTokenByUserId = "AldenoPartner/GenerateUserAuthTokenByUserId";
        /// <summary>
        /// Request URL to get comments
        /// </summary>
        private const string RequestUrlGetComments = "AldenoObject/GetComments";

        /// <summary>
        /// Relative endpoint paths; every call, including pure reads such as GetCabinets, is a
        /// POST, with an empty JSON body when nothing needs sending.
        /// </summary>
        private const string RequestUrlGetCabinets = "AldenoObject/GetCabinets";
        private const string RequestUrlGetChildren = "AldenoObject/GetChildren";
        private const string RequestUrlGetPermissions = "AldenoObject/GetAldenoObjectPermissions";
        private const string RequestUrlApplyAldenoObjectPermissions = "AldenoUser/ApplyPermission";
        private const string RequestUrlGetAldenoObject = "AldenoObject/Get";
        private const string RequestUrlCreateAldenoObject = "AldenoObject/Create";
        private const string RequestUrlGetProfiles = "AldenoProfile/GetProfiles";
        private const string RequestUrlGetDocProfile = "AldenoProfile/Get";
        private const string RequestUrlGetCurrentUser = "AldenoUser/GetByAuthToken";
        private const string RequestUrlCreateProfile = "AldenoProfile/CreateProfile";
        private const string RequestUrlCreateProfileItem = "AldenoProfile/CreateProfileItem";
        private const string RequestUrlGetProfileItems = "AldenoProfile/GetProfileItems";
        private const string RequestUrlCreateUpdateDocProfile = "AldenoProfile/Update";
        private const string RequestUrlUploadFile = "AldenoObject/UploadStream";
        private const string RequestUrlUpdateProfileItems = "AldenoProfile/UpdateProfileItems";        
        private const string RequestUrlGetAllFeatures = "AldenoUser/GetAllFeatures";

        /// <summary>
        /// Type flags sent as the AldenoObjectTypeFlag header by GetDrawers, GetFoldersByParentId
        /// and GetFilesByFolderId. Each value is a separate bit (2, 4, 8) written as a decimal
        /// string, so FolderTypeFlag is sent as "4".
        /// </summary>
        private const int DrawerTypeFlag = 0x2;
        private const int FolderTypeFlag = 0x4;
        private const int FileTypeFlag = 0x8;
        #endregion


        #region Private Properties
        /// <summary>
        /// Shared by all requests. Dispose sets it to null, after which any request throws
        /// NullReferenceException, which ExecuteHttpRequest logs, reports and rethrows.
        /// </summary>
        private HttpClient httpClient = null;
        private string token;
        /// <summary>
        /// The response header value from the constructor's login when the server sent one,
        /// otherwise the hash passed to GetInstance.
        /// </summary>
        public string MfaIsRememeberedHash
        {
            get
            {
                return this.mfaIsRememeberedHash;
            }
        }
        /// <summary>
        /// Replaced by the constructor argument before any use.
        /// </summary>
        private string Url = "https://api.documents.example/";

        #endregion

        #region Public Methods
        /// <summary>
        /// When an instance already exists, every argument is ignored and that instance is
        /// returned; only the first call after startup or after Dispose logs in. For example, a
        /// second call with a different user id still returns the client for the first user.
        /// </summary>
        public static OnlineApiClient GetInstance(string apiUrl, long userId, string password, string applicationId, string mfaAuthCode, string mfaIsRememeberedHash)
        {
            if (onlineApiClient == null)
            {
                onlineApiClient = new OnlineApiClient(apiUrl, userId, password, applicationId, mfaAuthCode, mfaIsRememeberedHash);
            }

            return onlineApiClient;
        }

        /// <summary>
        /// Accessor for code without credentials; it throws when no instance has been created or
        /// the last one was disposed.
        /// </summary>
        public static OnlineApiClient GetInstance()
        {
            if (onlineApiClient == null)
            {
                throw new Exception("please initialize onlineApiClient object before using it");
            }

            return onlineApiClient;
        }

        /// <summary>
        /// Posts name and password headers through the shared pipeline, which also adds the current
        /// token. It returns the raw body text, or null on a non-success status instead of throwing
        /// as Authentication.Login does.
        /// </summary>
        public string Login(string applicationId, string userName, string password)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNamePartnerApplicationId, applicationId);
            headers.Add(HeaderNameAldenoUserName, userName);
            headers.Add(HeaderNameAldenoUserPassword, password);

            using (var response = this.ExecuteHttpRequest(RequestUrlGenerateUserAuthToken, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Sends a user id and posts to the user-id token endpoint.
        /// </summary>
        public string Login(string applicationId, long userId, string password)
        {
            // No MFA headers are sent here, and the body comes back with any quotes intact, unlike
            // Authentication's user-id login.
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNamePartnerApplicationId, applicationId);
            headers.Add(HeaderNameAldenoUserId, userId.ToString());
            headers.Add(HeaderNameAldenoUserPassword, password);

            using (var response = this.ExecuteHttpRequest(RequestUrlGenerateUserAuthTokenByUserId, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsStringAsync().Result;
            }
        }

        /// <summary>
        /// Same request as Authentication.GetAvailableLogins but on the shared client, returning
        /// null rather than throwing on a failure status.
        /// </summary>
        public IEnumerable<AldenoAccount> GetAvailableLogins(string applicationId, string userName, string password)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNamePartnerApplicationId, applicationId);
            headers.Add(HeaderNameAldenoUserName, userName);
            headers.Add(HeaderNameAldenoUserPassword, password);

            using (var response = this.ExecuteHttpRequest(RequestUrlGetAvailableLogins, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoAccount>>().Result;
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Generic method to send http request and to receive json contents as server response
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="headers"></param>
        /// <param name="jsonContent">json request data</param>
        /// <returns></returns>
        private HttpResponseMessage ExecuteHttpRequest(string requestUrl, Dictionary<string, string> headers, string jsonContent)
        {
            // Declared outside the try so both catch blocks can dispose it.
            HttpResponseMessage response = null;
            try
            {
                // Clear drops the previous call's custom headers and Accept entries, so only this
                // call's headers go out.
                this.httpClient.DefaultRequestHeaders.Clear();
                this.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(AppJsonContentType));
                // The token goes out on every call, including the login and account-list calls
                // above.
                this.httpClient.DefaultRequestHeaders.Add(HeaderNameAldenoAuthToken, this.token);

                // Callers with nothing beyond the token pass null headers.
                if (headers != null)
                {
                    foreach (var key in headers.Keys)
                    {
                        this.httpClient.DefaultRequestHeaders.Add(key, headers[key]);
                    }
                }

                // A null body becomes an empty string so StringContent always has content; it is
                // sent as UTF-8 with an application/json content type.
                if (jsonContent == null)
                {
                    jsonContent = string.Empty;
                }

                using (var content = new StringContent(jsonContent, System.Text.Encoding.UTF8, AppJsonContentType))
                {
                    // Blocks on the post, so network failures arrive as AggregateException and
                    // land in the general catch.
                    response = this.httpClient.PostAsync(requestUrl, content).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        // Returned undisposed; the caller owns it and disposes it through its
                        // using statement.
                        return response;
                    }
                    else
                    {
                        // Every non-success status, not only authorization failures, becomes
                        // UnauthorizedException, so it takes the first catch below.
                        var text = response.Content.ReadAsStringAsync().Result;
                        throw new UnauthorizedException(response.StatusCode, text);

                    }
                }
            }
            catch (UnauthorizedException ex)
            {
                // Logged and reported with the status code, then swallowed: execution falls
                // through to return null, which every caller in this class treats as failure.
                Logger.Error(ex);

                if (ShowError != null)
                {
                    ShowError.Invoke(ex.Message, ex.StatusCode.ToString());
                }
                // The response is set at this point, because UnauthorizedException is thrown only
                // after the post has returned.
                response.Dispose();
            }
            catch (Exception ex)
            {
                // Any other exception is logged and reported with an empty status code, so the
                // default handler shows its fixed text, and is then rethrown to the caller.
                Logger.Error(ex);
                if (ShowError != null)
                {
                    ShowError.Invoke(ex.Message, string.Empty);
                }
                if (response != null)
                {
                    response.Dispose();
                }
                throw ex;
            }

            // Reached only after a failure status was handled above.
            return null;
        }

        /// <summary>
        /// Generic method to send a stream as http request and to receive the server response
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="headers"></param>
        /// <param name="streamContent">stream request data</param>
        /// <returns></returns>
        private HttpResponseMessage ExecuteHttpRequest(string requestUrl, Dictionary<string, string> headers, Stream streamContent)
        {
            // Same flow as the JSON overload, except that the Accept header asks for
            // application/octet-stream and the body is multipart form data.
            HttpResponseMessage response = null;
            try
            {
                this.httpClient.DefaultRequestHeaders.Clear();
                this.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/octet-stream"));
                this.httpClient.DefaultRequestHeaders.Add(HeaderNameAldenoAuthToken, this.token);
                if (headers != null)
                {
                    foreach (var key in headers.Keys)
                    {
                        this.httpClient.DefaultRequestHeaders.Add(key, headers[key]);
                    }
                }

                using (var streamData = new MultipartFormDataContent())
                {
                    // Disposing the StreamContent also disposes the caller's stream, so fileData
                    // cannot be used after StoreFile; the stream is read from its current
                    // position.
                    using (var content = new StreamContent(streamContent))
                    {
                        // The stream becomes the only part, added without a part name or file
                        // name.
                        streamData.Add(content);

                        response = this.httpClient.PostAsync(requestUrl, streamData).Result;
                        if (response.IsSuccessStatusCode)
                        {
                            return response;
                        }
                        else
                        {
                            var text = response.Content.ReadAsStringAsync().Result;
                            throw new UnauthorizedException(response.StatusCode, text);

                        }
                    }
                }
            }
            catch (UnauthorizedException ex)
            {
                // Handled the same way as in the JSON overload: logged, reported with the status
                // code and swallowed, so null is returned.
                Logger.Error(ex);
                if (ShowError != null)
                {
                    ShowError.Invoke(ex.Message, ex.StatusCode.ToString());
                }
                response.Dispose();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                if (ShowError != null)
                {
                    ShowError.Invoke(ex.Message, string.Empty);
                }
                if (response != null)
                {
                    response.Dispose();
                }
                throw ex;
            }

            return null;
        }


        /// <summary>
        /// Default ShowError handler. A non-empty status code is shown in the text; for example,
        /// status NotFound gives "Could not connect to the server. Status Code: NotFound". An empty
        /// one, as sent for non-HTTP errors, shows the plain fixed text.
        /// </summary>
        private void ShowErrorMessage(string message, string statusCode)
        {
            if (!string.IsNullOrEmpty(statusCode))
            {
                message = string.Format("Could not connect to the server. Status Code: {1}", message, statusCode);
            }
            else //Validation Error
            {
                message = "Could not connect to the server";
            }
            // MessageBox.Show is modal, so the failing request does not return to its caller until
            // the user dismisses the dialog.
            MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        #endregion

        #region Cabinets, Folders, Files

        /// <summary>
        /// Top-level objects; only the token header is needed.
        /// </summary>
        public IEnumerable<AldenoObject> GetCabinets()
        {
            using (var response = this.ExecuteHttpRequest(RequestUrlGetCabinets, null, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoObject>>().Result;
            }
        }

        /// <summary>
        /// Walks up one parent per request until it reaches an object with parent id -1 or type
        /// Cabinet. For a file in a folder in a drawer, this makes three lookups (folder, drawer,
        /// cabinet) and returns the cabinet's id. If a lookup returns null, the next step throws
        /// NullReferenceException.
        /// </summary>
        public long GetCabinetId(AldenoObject obj)
        {
            if (obj.ParentAldenoObjectId == -1 || obj.TypeEnum == AldenoObjectType.Cabinet)
            {
                return obj.AldenoObjectId;
            }
            else
            {
                var parentObj = GetAldenoObjectById(obj.ParentAldenoObjectId);
                return GetCabinetId(parentObj);
            }
        }

        /// <summary>
        /// Drawers, folders and files all come from the same children endpoint and differ only in
        /// the type flag sent.
        /// </summary>
        public IEnumerable<AldenoObject> GetDrawers(long cabinetId)
        {
            return GetAldenoObjectChildren(cabinetId, DrawerTypeFlag);
        }

        public IEnumerable<AldenoObject> GetFoldersByParentId(long parentId)
        {
            return GetAldenoObjectChildren(parentId, FolderTypeFlag);
        }

        public IEnumerable<AldenoObject> GetFilesByFolderId(long folderId)
        {
            return GetAldenoObjectChildren(folderId, FileTypeFlag);
        }

        /// <summary>
        /// Uploads the stream to the object with this id. It returns true on a success response,
        /// false on a failure status, and throws on any other error.
        /// </summary>
        public bool StoreFile(long aldenoObjectId, Stream fileData)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoObjectId, aldenoObjectId.ToString());

            using (var response = this.ExecuteHttpRequest(RequestUrlUploadFile, headers, fileData))
            {
                return (response != null && response.Content != null);
            }
        }

        /// <summary>
        /// The parent id and the type flag both travel as decimal strings in headers.
        /// </summary>
        public IEnumerable<AldenoObject> GetAldenoObjectChildren(long parentId, int typeFlag)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoObjectId, parentId.ToString());
            headers.Add(HeaderNameAldenoObjectTypeFlag, typeFlag.ToString());

            using (var response = this.ExecuteHttpRequest(RequestUrlGetChildren, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoObject>>().Result;
            }
        }

        /// <summary>
        /// Same children request with no type-flag header, so no type filter is sent.
        /// </summary>
        public IEnumerable<AldenoObject> GetAldenoObjectChildren(long aldenoObjectId)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoObjectId, aldenoObjectId.ToString());
            using (var response = this.ExecuteHttpRequest(RequestUrlGetChildren, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoObject>>().Result;
            }
        }

        /// <summary>
        /// Returns the deserialized object, or null on a failure status.
        /// </summary>
        public AldenoObject GetAldenoObjectById(long aldenoObjectId)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoObjectId, aldenoObjectId.ToString());
            using (var response = this.ExecuteHttpRequest(RequestUrlGetAldenoObject, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoObject>().Result;
            }
        }

        /// <summary>
        /// Serializes the whole object with Json.NET as the body and returns the object
        /// deserialized from the response.
        /// </summary>
        public AldenoObject CreateAldenoObject(AldenoObject aldenoObject)
        {
            var jsonContent = JsonConvert.SerializeObject(aldenoObject);
            using (var response = this.ExecuteHttpRequest(RequestUrlCreateAldenoObject, null, jsonContent))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoObject>().Result;
            }
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Returns the permission entries for one object, or null on a failure status.
        /// </summary>
        public IEnumerable<AldenoUserPermission> GetAldenoObjectPermission(long aldenoObjectId)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoObjectId, aldenoObjectId.ToString());
            using (var response = this.ExecuteHttpRequest(RequestUrlGetPermissions, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoUserPermission>>().Result;
            }

        }

        /// <summary>
        /// Gives the child each parent permission it lacks, matched on user id and permission type.
        /// Parent permissions the child already holds are skipped.
        /// </summary>
        public void CopyParentPermissionsToChild(long parentId, long childId)
        {
            // Both lists are fetched before the loop; if either comes back null after a failure
            // status, the foreach or Any call throws.
            var parentPermissions = GetAldenoObjectPermission(parentId);
            var childPermissions = GetAldenoObjectPermission(childId);

            foreach (var permission in parentPermissions)
            {
                //if node already has this permission - skip it. 
                if (childPermissions.Any(item => item.AldenoUserId == permission.AldenoUserId && item.PermissionType == permission.PermissionType))
                {
                    continue;
                }

                // The parent's permission object is retargeted in place and sent as it is, so its
                // user id and permission type carry over to the child.
                permission.AldenoObjectId = childId;
                // One request per missing permission; the returned value is not used.
                ApplyAldenoObjectPermission(permission);
            }
        }

        /// <summary>
        /// Serializes the permission as the JSON body and returns the server's response object, or
        /// null on a failure status.
        /// </summary>
        public AldenoUserPermission ApplyAldenoObjectPermission(AldenoUserPermission permission)
        {
            var jsonContent = JsonConvert.SerializeObject(permission);
            using (var response = this.ExecuteHttpRequest(RequestUrlApplyAldenoObjectPermissions, null, jsonContent))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoUserPermission>().Result;
            }
        }
        #endregion

        #region User
        /// <summary>
        /// The user is identified from the auth token header alone, with no other headers.
        /// </summary>
        public AldenoUser GetCurrentUser()
        {
            using (var response = this.ExecuteHttpRequest(RequestUrlGetCurrentUser, null, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoUser>().Result;
            }
        }
        #endregion

        #region Profiles

        /// <summary>
        /// Lists profiles with only the token header.
        /// </summary>
        public IEnumerable<AldenoProfile> GetProfiles()
        {
            using (var response = this.ExecuteHttpRequest(RequestUrlGetProfiles, null, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoProfile>>().Result;
            }
        }

        /// <summary>
        /// Reads the profile attached to one object, selected by the object id header.
        /// </summary>
        public AldenoObjectProfile GetAldenoObjectProfile(long aldenoObjectId)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoObjectId, aldenoObjectId.ToString());

            using (var response = this.ExecuteHttpRequest(RequestUrlGetDocProfile, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoObjectProfile>().Result;
            }
        }

        /// <summary>
        /// Serializes the single item as the body and returns the created item, or null on a
        /// failure status.
        /// </summary>
        public AldenoProfileItem CreateProfileItem(AldenoProfileItem aldenoProfileItem)
        {
            var jsonContent = JsonConvert.SerializeObject(aldenoProfileItem);

            using (var response = this.ExecuteHttpRequest(RequestUrlCreateProfileItem, null, jsonContent))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoProfileItem>().Result;
            }
        }

        /// <summary>
        /// The profile name goes in a header and the items form the JSON body; null items send an
        /// empty JSON array "[]" rather than an empty string.
        /// </summary>
        public AldenoProfile CreateProfile(AldenoProfile profile, IEnumerable<AldenoProfileItem> aldenoProfileItems)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add(HeaderNameAldenoProfileName, profile.Name);

            string jsonContent = "[]";
            if (aldenoProfileItems != null)
            {
                jsonContent = JsonConvert.SerializeObject(aldenoProfileItems);
            }

            using (var response = this.ExecuteHttpRequest(RequestUrlCreateProfile, headers, jsonContent))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoProfile>().Result;
            }
        }

        /// <summary>
        /// The profile id is sent under AldenoProfileId to select the items.
        /// </summary>
        public IEnumerable<AldenoProfileItem> GetProfileItems(long aldenoProfileId)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();

            headers.Add(HeaderNameAldenoProfileId, aldenoProfileId.ToString());

            using (var response = this.ExecuteHttpRequest(RequestUrlGetProfileItems, headers, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoProfileItem>>().Result;
            }
        }

        /// <summary>
        /// Same endpoint without the profile id header.
        /// </summary>
        public IEnumerable<AldenoProfileItem> GetProfileItems()
        {
            using (var response = this.ExecuteHttpRequest(RequestUrlGetProfileItems, null, string.Empty))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoProfileItem>>().Result;
            }
        }

        /// <summary>
        /// Posts to the AldenoProfile/Update path and returns the profile deserialized from the
        /// response.
        /// </summary>
        public AldenoObjectProfile CreateAldenoObjectProfile(AldenoObjectProfile docProfile)
        {
            var jsonContent = JsonConvert.SerializeObject(docProfile);
            using (var response = this.ExecuteHttpRequest(RequestUrlCreateUpdateDocProfile, null, jsonContent))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<AldenoObjectProfile>().Result;
            }
        }

        /// <summary>
        /// Same null-to-"[]" rule as CreateProfile; the result is the item list deserialized from
        /// the response.
        /// </summary>
        public IEnumerable<AldenoProfileItem> UpdateProfileItems(long profileId, IEnumerable<AldenoProfileItem> profileItems)
        {
            Dictionary<string, string> headers = new Dictionary<string, string>();

            // This call uses the header name "ProfileId", which differs from the AldenoProfileId
            // header used by GetProfileItems.
            headers.Add("ProfileId", profileId.ToString());

            string jsonContent = "[]";
            if (profileItems != null)
            {
                jsonContent = JsonConvert.SerializeObject(profileItems);
            }

            using (var response = this.ExecuteHttpRequest(RequestUrlUpdateProfileItems, headers, jsonContent))
            {
                if (response == null || response.Content == null)
                {
                    return null;
                }
                return response.Content.ReadAsAsync<IEnumerable<AldenoProfileItem>>().Result;
            }
        }
        #endregion

        /// <summary>
        /// The static instance no longer points at this object after disposal, so GetInstance
        /// makes a new one.
        /// </summary>
        public void Dispose()
        {
            // A second call finds httpClient null and skips disposal.
            if (this.httpClient != null)
            {
                this.httpClient.Dispose();
                this.httpClient = null;
            }
            // The static field is cleared only while it still refers to this object, so disposing
            // an older instance does not drop a newer one.
            if (ReferenceEquals(onlineApiClient, this))
            {
                onlineApiClient = null;
            }
        }
    }
}
