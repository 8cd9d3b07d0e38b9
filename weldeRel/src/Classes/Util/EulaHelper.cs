using System;
using System.Net;
using weldeRel.Ext;
using Newtonsoft.Json;

namespace weldeRel.Classes.Util
{
    public class EulaHelper
    {   
        public int ApplicationTypeId = 1;
        public const string DefaultDesktopEulaUrl = "https://eula.docvendor.example/Eula/Default/1";
        private const string BaseUrl = "https://eula.docvendor.example/";
        private const string EulaRequestUrl = BaseUrl + "Eula/Specific/{0}";

        /// <summary>
        /// Tells if the server has agreed to the eula
        /// </summary>
        /// <returns>true if the server has agreed to the current eula</returns>
        public bool HasAgreedToCurrentEula(int userId,string serverRegKey)
        {
            // The service answers with a plain "true" or "false". Any other body makes
            // Convert.ToBoolean throw.
            var queryUrl = BaseUrl + string.Format("api/eula/AgreedToEula?applicationTypeId={0}&userId={1}&regKey={2}",ApplicationTypeId,userId,serverRegKey);

            using (var client = new WebClient())
            {
                return Convert.ToBoolean(client.DownloadString(queryUrl));
            }
        }

        public void GetApplicationID()
        {
            // Id 1 is kept both for "sybeLix" and when neither title matches.
            if (StringExt.GetStringFromResource("WindowTitle").Contains("sybeLix"))
            {
                ApplicationTypeId = 1;
                return;
            }

            if (StringExt.GetStringFromResource("WindowTitle").Contains("Belletec"))
                ApplicationTypeId = 6;
        }

        /// <summary>
        /// Makes an api request to perform an operation on a eula request
        /// </summary>
        /// <param name="request">eula definition</param>
        /// <returns>id of newly created eula</returns>
        public int GetEulaRequestId(CreateEulaRequest request)
        {
            var operationDefinition = JsonConvert.SerializeObject(request);
            var url = BaseUrl + "api/eula";

            string eulaResponse;
            using (var client = new WebClient())
            {
                client.Headers.Add("Content-Type", "application/json");
                // The POST body is the JSON of the request, and the response body is parsed as the
                // new integer id.
                eulaResponse = client.UploadString(url, "POST", operationDefinition);
            }
            return Convert.ToInt32(eulaResponse);
        }

        /// <summary>
        /// Simple EULA generation overload
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public string GetEulaUrl(int requestId)
        {
            return String.Format(EulaRequestUrl, requestId);
        }

        public EulaRequestStatus GetEulaStatus(int requestId)
        {
             var url = BaseUrl + "api/eula/" + requestId;

            using (var client = new WebClient())
            {
                return JsonConvert.DeserializeObject<EulaRequestStatus>(client.DownloadString(url));                
            }
        }
    }

    public class CreateEulaRequest
    {
        public string RegKey { get; set; }
        public int UserId { get; set; }
        public string UserName { get; set; }
        public int ApplicationTypeId { get; set; }
    }

    public class EulaRequestStatus
    {
        public int RequestId { get; set; }
        public bool Accepted { get; set; }
        public bool Declined { get; set; }
    }
}
