using System;
using System.Collections.Generic;
using System.Linq;
using DocuSign.eSign.Api;
using DocuSign.eSign.Client;
using DocuSign.eSign.Model;
using RestSharp;
using Newtonsoft.Json;
using System.Net;

namespace DocuSignAPI
{
    public class DocuSignApi
    {
        /// <summary>
        /// Base path of the DocuSign REST API
        /// </summary>
        public string DocuSignApiBasePath;

        /// <summary>
        /// The intpegrator key of the DocuSign application used for remote forms. Retrieved from the resources
        /// </summary>
        private string IntegratorKey;

        /// <summary>
        /// Configures the TLS Protocol to be SystemDefault together with every known protocol except SSL 3.0 and TLS 1.0
        /// </summary>
        private void InitializeTLSProtocol()
        {
            // SystemDefault is zero, so OR-ing every enum value in sets every defined protocol
            // bit. The two lines that follow then clear the excluded ones.
            SecurityProtocolType finalSecurityProtocol = SecurityProtocolType.SystemDefault;

            // also add in any protocols that are currently enabled
            foreach (SecurityProtocolType protocolType in Enum.GetValues(typeof(SecurityProtocolType)))
            {
                finalSecurityProtocol |= protocolType;
            }

            // but disable the insecure ones
            finalSecurityProtocol &= ~SecurityProtocolType.Ssl3;
            finalSecurityProtocol &= ~SecurityProtocolType.Tls;

            // apply the protocols to all outgoing connections
            ServicePointManager.SecurityProtocol = finalSecurityProtocol;
        }

        /// <summary>
        /// Constructor for DocuSignApi. Can take a baseUrl as an optional parameter that will be used instead of
        /// the url from the resources.
        /// </summary>
        public DocuSignApi(string baseUrl = "")
        {
            IntegratorKey = Resources.DocusignKey;

            // A null or empty baseUrl falls back to the URL from the resources.
            if (string.IsNullOrEmpty(baseUrl))
            {
                DocuSignApiBasePath = Resources.DocusignApiUrl;
            }
            else
            {
                DocuSignApiBasePath = baseUrl;
            }

            InitializeTLSProtocol();
        }

       /// <summary>
       /// Retrieves a DocuSign aouth2 key for users to request data from DocuSign.
       /// </summary>
       /// <returns>OAuth2 key from DocusignApi</returns>
        public string GetOAuth2Key(string username, string password)
        {
            // Get the API client and construct the request.
            RestClient apiClient = new RestClient(DocuSignApiBasePath);
            RestRequest request = new RestRequest("v2/oauth2/token", Method.POST);

            request.AddParameter("grant_type", "password");
            request.AddParameter("username", username);
            request.AddParameter("password", password);
            request.AddParameter("client_id", IntegratorKey);
            request.AddParameter("scope", "api");
            IRestResponse response = apiClient.Execute(request);

            // Throws before parsing, so only a 2xx completed response gets deserialized.
            CheckResponseHasError(response);

            dynamic token = JsonConvert.DeserializeObject(response.Content);

            return token.access_token;
        }

        /// <summary>
        /// Invalidates/revokes an open session provided DocuSign.
        /// </summary>
        /// <returns>True if invalidation was successful. False if invalidation was unsuccessful.</returns>
        public bool RevokeOAuth2Key(string oauth)
        {
            // Any failure, including a network error or a body that cannot be parsed, turns into
            // false. The HTTP status is not checked, so an error response with a JSON body still
            // returns true.
            try
            {
                // Get the API client and construct the request.
                RestClient apiClient = new RestClient(DocuSignApiBasePath);
                RestRequest revokeRequest = new RestRequest("v2/oauth2/revoke", Method.POST);
                revokeRequest.AddParameter("token", oauth);

                IRestResponse response = apiClient.Execute(revokeRequest);
                dynamic revoke = JsonConvert.DeserializeObject(response.Content);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string GetBaseUrl(string username, string password)
        {
            // Get the API client and construct the request.
            RestClient apiClient = new RestClient(DocuSignApiBasePath);
            RestRequest request = new RestRequest("v2/login_information", Method.GET);

            // Legacy header authentication. The credentials are sent as a JSON object in the
            // X-DocuSign-Authentication header, not as a token.
            string authenticateString = JsonConvert.SerializeObject(new { Username = username, Password = password, IntegratorKey = IntegratorKey });

            request.AddHeader("X-DocuSign-Authentication", authenticateString);

            IRestResponse response = apiClient.Execute(request);

            CheckResponseHasError(response);

            dynamic login = JsonConvert.DeserializeObject(response.Content);

            // Only the first login account is used here, unlike GetAccountId, which prefers the
            // default account. Indexing [0] of an empty array throws instead of returning null.
            if (login == null || login.loginAccounts == null || login.loginAccounts[0] == null || login.loginAccounts[0].baseUrl == null) return null;

            return GetBaseUrlFromAccountUrl((string)login.loginAccounts[0].baseUrl.ToString());
        }

        private static string GetBaseUrlFromAccountUrl(string rawUrl)
        {
            var tag = "/restapi/";
            return rawUrl.Substring(0, rawUrl.IndexOf(tag) + tag.Length);
        }


        /// <summary>
        /// Creates a new Templates on a DocuSign account
        /// </summary>
        /// <returns>New template's id</returns>

        public string CreateNewTemplate(string oauth)
        {
            string accountId = GetAccountId(oauth);
            TemplatesApi templatesApi = new TemplatesApi(GetConfiguration(oauth));
            EnvelopeTemplate newTemplateDefinition = new EnvelopeTemplate()
            {
                Status = "created",
                Documents = new List<Document>(),
                EmailSubject = "",
                Recipients = new Recipients()
            };

            newTemplateDefinition.Description = "NewTemplate";
            newTemplateDefinition.Name = "NewTemplate";

            return templatesApi.CreateTemplate(accountId, newTemplateDefinition).TemplateId;
        }
        /// <summary>
        /// Gets the envelopes of the first folder of a DocuSign account
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns> List of envelope ids</returns>
        public List<string> GetAccountEnvelopes(string accountId, string OAuth)
        {
            // Create instances of the EnvelopesApi and the 
            // FoldersApi
            var config = GetConfiguration(OAuth);
            EnvelopesApi envelopesApi = new EnvelopesApi(config);
            FoldersApi folderApi = new FoldersApi(config);

            // Find the first folder Id
            FoldersResponse folderResponse = folderApi.List(accountId);
            // Throws if the account has no folders. Only the first folder returned is searched.
            string searchFolderId = folderResponse.Folders[0].FolderId;

            // List items in the folder
            var searchItemsResponse = folderApi.ListItems(accountId, searchFolderId);

            return searchItemsResponse.Folders.SelectMany(folder => folder.FolderItems).Select(folders => folders.EnvelopeId).ToList();
        }

        public string GetTemplateCreateUrl(string accountId, string templateId, string OAuth2Key)
        {
            TemplatesApi templatesApi = new TemplatesApi(GetConfiguration(OAuth2Key));
            // An empty return URL is passed to the edit view.
            ReturnUrlRequest returnUrl = new ReturnUrlRequest("");
            return templatesApi.CreateEditView(accountId, templateId, returnUrl).Url;
        }

        public string GetSenderViewUrl(string fileName, string ext, byte[] fileBytes, string OAuth2Key, string callbackUrl)
        {
            
            string accountId = GetAccountId(OAuth2Key);

            EnvelopesApi envelopesApi = new EnvelopesApi(GetConfiguration(OAuth2Key));

            EnvelopeSummary envelope = CreateEnvelope(fileBytes, fileName, ext, OAuth2Key, envelopesApi, accountId);

            // The sender view URL comes back with send=1. Swapping it to send=0 opens the editor
            // without sending immediately. The replace matches only when the parameter is not
            // first in the query.
            return envelopesApi.CreateSenderView(accountId, envelope.EnvelopeId, new ReturnUrlRequest() { ReturnUrl = callbackUrl }).Url.Replace("&send=1", "&send=0");

        }

        public string GetSenderViewUrl(string oAuth, EnvelopeSummary envelope, string callbackUrl)
        {
            string accountId = GetAccountId(oAuth);

            EnvelopesApi envelopesApi = new EnvelopesApi(GetConfiguration(oAuth));

            return envelopesApi.CreateSenderView(accountId, envelope.EnvelopeId, new ReturnUrlRequest() { ReturnUrl = callbackUrl }).Url.Replace("&send=1", "&send=0");
        }

        private DocuSign.eSign.Client.Configuration GetConfiguration(string OAuth2Key)
        {
            ApiClient apiClient = new ApiClient(DocuSignApiBasePath);
            var config = new DocuSign.eSign.Client.Configuration() { ApiClient = apiClient };

            config.AddDefaultHeader("Authorization", "bearer " + OAuth2Key);

            return config;
        }

        /// <summary>
        /// Gets a list of all the completed DocuSign Envelopes
        /// </summary>
        /// <param name="OAuth2Key"></param>
        /// <returns>List of envelopes</returns>
        public List<DocuSignAPI.Models.FolderItemV2DTO> GetCompletedEvelopes(string OAuth2Key)
        {
            string accountId = GetAccountId(OAuth2Key);

            RestClient apiClient = new RestClient(DocuSignApiBasePath);
            RestRequest request = new RestRequest("v2/accounts/{accountId}/search_folders/{search_folder}", Method.GET);

            request.AddHeader("Authorization", "bearer " + OAuth2Key);
            request.AddUrlSegment("accountId", accountId);
            request.AddUrlSegment("search_folder", "completed");

            IRestResponse response = apiClient.Execute(request);

            CheckResponseHasError(response);

            // Uses the default ApiClient that GetAccountId just set. It deserializes the RestSharp
            // response directly, so only the JSON shape matters.
            var deserialized = DocuSign.eSign.Client.Configuration.Default.ApiClient.Deserialize(response, typeof(DocuSign.eSign.Model.FolderItemResponse));

            ApiResponse<DocuSign.eSign.Model.FolderItemResponse> apiResponse = new ApiResponse<DocuSign.eSign.Model.FolderItemResponse>((int)response.StatusCode, response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), (DocuSign.eSign.Model.FolderItemResponse)deserialized);

            List<FolderItemV2>  v = apiResponse.Data.FolderItems;

            // A missing list returns null rather than an empty list. Callers must handle both.
            if (v == null) return null;

            return v.ConvertAll(x => new DocuSignAPI.Models.FolderItemV2DTO()
            {
                EnvelopeId = x.EnvelopeId,
                EnvelopeUri = x.EnvelopeUri,
                Status = x.Status,
                SenderUserId = x.SenderUserId,
                SenderName = x.SenderName,
                SenderEmail = x.SenderEmail,
                SenderCompany = x.SenderCompany,
                CreatedDateTime = x.CreatedDateTime,
                SentDateTime = x.SentDateTime,
                Subject = x.Subject,
                ExpireDateTime = x.ExpireDateTime,
                FolderId = x.FolderId,
                FolderUri = x.FolderUri,
                RecipientsUri = x.RecipientsUri
            });
        }

        /// <summary>
        /// Retrieves the documents from a particular Envelope
        /// </summary>
        /// <param name="OAuth2Key">aouth2 Key token</param>
        /// <param name="envelopeId">envelope id</param>
        /// <returns>List of EnvelopeDocuments that came from the envelope</returns>
        public List<DocuSignAPI.Models.EnvelopeDocumentDTO> GetDocumentsFromEnvelope(string OAuth2Key, string envelopeId)
        {
            string accountId = GetAccountId(OAuth2Key);
            
            RestClient apiClient = new RestClient(DocuSignApiBasePath);
            RestRequest request = new RestRequest("v2/accounts/{accountId}/envelopes/{envelopeId}/documents", Method.GET);

            request.AddHeader("Authorization", "bearer " + OAuth2Key);
            request.AddUrlSegment("accountId", accountId);
            request.AddUrlSegment("envelopeId", envelopeId);

            IRestResponse response = apiClient.Execute(request);

            CheckResponseHasError(response);

            var deserialized = DocuSign.eSign.Client.Configuration.Default.ApiClient.Deserialize(response, typeof(DocuSign.eSign.Model.EnvelopeDocumentsResult));

            ApiResponse<DocuSign.eSign.Model.EnvelopeDocumentsResult> apiResponse = new ApiResponse<DocuSign.eSign.Model.EnvelopeDocumentsResult>((int)response.StatusCode, response.Headers.ToDictionary(x => x.Name, x => x.Value.ToString()), (DocuSign.eSign.Model.EnvelopeDocumentsResult)deserialized);

            List<EnvelopeDocument> v = apiResponse.Data.EnvelopeDocuments; 

            if (v == null) return null;

           return v.ConvertAll(x => new DocuSignAPI.Models.EnvelopeDocumentDTO()
           {
               DocumentId = x.DocumentId,
               Name = x.Name,
               Type = x.Type,
               Uri = x.Uri,
               Order = x.Order,
               Pages = x.Pages == null ? null : x.Pages.Count.ToString(),
               ContainsPdfFormFields = x.ContainsPdfFormFields
            });

        }

        public byte[] GetDocumentContent(string OAuth2Key, string envelopeId, string documentId)
        {
            string accountId = GetAccountId(OAuth2Key);

            RestClient apiClient = new RestClient(DocuSignApiBasePath);
            RestRequest request = new RestRequest("v2/accounts/{accountId}/envelopes/{envelopeId}/documents/{documentId}", Method.GET);

            request.AddHeader("Authorization", "bearer " + OAuth2Key);
            request.AddUrlSegment("accountId", accountId);
            request.AddUrlSegment("envelopeId", envelopeId);
            request.AddUrlSegment("documentId", documentId);

            IRestResponse response = apiClient.Execute(request);

            CheckResponseHasError(response);

            // The raw bytes are returned unchanged, so no text decoding touches binary document
            // content.
            return response.RawBytes;
        }

        private EnvelopeSummary CreateEnvelope(byte[][] fileBytes, string[] fileNames, string ext, string OAuth2Key, EnvelopesApi envelopesApi, string accountId)
        {
            EnvelopeDefinition envelopeDefinition = new EnvelopeDefinition();

            envelopeDefinition.EmailSubject = "Please sign these documents!";
            // Every document needs a matching name. A length mismatch fails before anything is
            // sent.
            if(fileBytes.Count() != fileNames.Count())
            {
                throw new Exception("Not all files can be loaded into the envelope.");
            }

            envelopeDefinition.Documents = new List<Document>();

            for (var i=0; i < fileBytes.Count(); i++)
            {
                Document document = new Document();
                document.DocumentBase64 = Convert.ToBase64String(fileBytes[i]);
                document.Name = fileNames[i] + "." + ext;
                // Document ids are 1-based, in array order: "1", "2", "3" for three files.
                document.DocumentId = (i+1).ToString();
                document.FileExtension = ext;

                envelopeDefinition.Documents.Add(document);
            }
            

            
            // document signer
            Signer signer1 = new Signer() { Email = "", Name = "", RecipientId = "1" };

            envelopeDefinition.Recipients = new Recipients();
            envelopeDefinition.Recipients.Signers = new List<Signer>();
            envelopeDefinition.Recipients.Signers.Add(signer1);

            // "created" keeps the envelope as a draft, so no email goes out when it is created.
            envelopeDefinition.Status = "created";

            return envelopesApi.CreateEnvelope(accountId, envelopeDefinition);
        }

        public EnvelopeSummary CreateEnvelope(byte[] fileBytes, string fileName, string ext, string OAuth2Key, EnvelopesApi envelopesApi, string accountId)
        {

            EnvelopeDefinition envelopeDefinition = new EnvelopeDefinition() ;
            Document document = new Document();

            document.DocumentBase64 = Convert.ToBase64String(fileBytes);
            document.Name = fileName + "." + ext;
            // A single document always gets id "1" and the subject becomes "name.ext - Please sign
            // this doc".
            document.DocumentId = "1";
            document.FileExtension = ext;
            envelopeDefinition.EmailSubject = document.Name + " - Please sign this doc";
            envelopeDefinition.Documents = new List<Document>();
            envelopeDefinition.Documents.Add(document);

            // document signer
            Signer signer1 = new Signer() { Email = "", Name = "", RecipientId = "1" };

            envelopeDefinition.Recipients = new Recipients();
            envelopeDefinition.Recipients.Signers = new List<Signer>();
            envelopeDefinition.Recipients.Signers.Add(signer1);

            envelopeDefinition.Status = "created";

            return envelopesApi.CreateEnvelope(accountId, envelopeDefinition);


        }

        public string GetAccountId(string OAuth2Key)
        {

            ApiClient apiClient = new ApiClient(DocuSignApiBasePath);
            // Replaces the client on the process-wide default configuration, which the
            // deserializers used below rely on. The API calls each take a configuration of their
            // own, so concurrent calls for other users neither see nor use this key.
            DocuSign.eSign.Client.Configuration.Default.ApiClient = apiClient;

            if (!string.IsNullOrEmpty(OAuth2Key))
            {
                try
                {
                    // A key may already be stored from an earlier call. Removing it first lets a
                    // new key replace it instead of the old token being reused.
                    DocuSign.eSign.Client.Configuration.Default.DefaultHeader.Remove("Authorization");
                }
                catch { }
            }

            // Count is 0 only when no default header at all is set, so the bearer header is added
            // when the Authorization header was just removed for a non-empty key or the
            // configuration started empty. Any other default header on the shared configuration
            // keeps the bearer header from being added.
            if (DocuSign.eSign.Client.Configuration.Default.DefaultHeader.Count == 0)  //First time around we authorize through the Auth api call
            {
                DocuSign.eSign.Client.Configuration.Default.AddDefaultHeader("Authorization", "bearer " + OAuth2Key);
            }

            // Get user info
            AuthenticationApi authApi = new AuthenticationApi(GetConfiguration(OAuth2Key));
            LoginInformation loginInfo = authApi.Login();

            string accountId = null;
            // The loop returns the first account flagged as default. IsDefault is compared as the
            // exact string "true".
            foreach (var loginAccount in loginInfo.LoginAccounts)
            {
                if (loginAccount.IsDefault == "true")
                {
                    accountId = loginAccount.AccountId;
                    break;
                }
            }
            if (accountId == null)  // No default found, set to first acct 
            {
                // Throws if the login returns no accounts.
                accountId = loginInfo.LoginAccounts[0].AccountId;
            }

            return accountId;
        }

        /// <summary>
        /// Checks to see if there is an error in the response and throws a message that indicates what the error is.
        /// </summary>
        private void CheckResponseHasError(IRestResponse response)
        {
            // Success needs both a 2xx status and a completed transport. A 2xx response with a
            // failed transfer still counts as an error.
            if ((int)response.StatusCode >= 200 && (int)response.StatusCode < 300 && response.ResponseStatus == ResponseStatus.Completed) return;

            if (response.ErrorException != null)
            {
                // Transport failures carry no body, so the inner exception is kept as the cause.
                throw new Exception("DocuSign response error", response.ErrorException);
            }

            string message;

            try
            {
                var error = (DocuSign.eSign.Model.ErrorDetails)DocuSign.eSign.Client.Configuration.Default.ApiClient.Deserialize(response, typeof(DocuSign.eSign.Model.ErrorDetails));
                // Uses the service's own error message when either field is present. It falls back
                // to the raw body when the payload isn't in the ErrorDetails shape.
                if (!string.IsNullOrEmpty(error.ErrorCode) || !string.IsNullOrEmpty(error.Message))
                    message = error.Message;
                else
                    message = response.Content;
            }
            catch
            {
                message = response.Content;
            }
            throw new Exception(message);
        }
    }
}
