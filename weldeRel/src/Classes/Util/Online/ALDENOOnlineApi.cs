/*
 * Calls a remote HTTP service through static methods. Each method builds one POST with
 * HttpWebRequest, puts its inputs in custom headers or a serialized JSON body, and turns the reply
 * into model objects, strings, bytes or a success flag. A sign-in method has to run first, because
 * it stores the returned token in the shared static AuthToken. The methods that do not take
 * credentials send that token in their AldenoAuthToken header. Requests with a body go through
 * SetPostData, which also raises their timeouts, and header-only requests keep the default or a
 * ten-minute Timeout. File data goes up either as numbered chunks between an initialize call and a
 * finalize call, or as one streamed body, and comes back as bytes, a MemoryStream or a copy into a
 * caller's stream. GetResponseRaw turns failures into null; elsewhere, exceptions from GetResponse
 * reach the caller.
 */
using weldeRel.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;


namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// Has no instance members, so AuthToken is one value for the whole process. Signing in again,
    /// or a failed sign-in, changes the token that every later call on any thread sends.
    /// </summary>
    public class AldenoOnlineApi
    {
        /// <summary>
        /// Sent as the PartnerApplicationId header by GenerateUserAuthTokenByUserId and
        /// GetAvailableLogins. GenerateUserAuthToken takes its application id as an argument
        /// instead, so this field does not affect it.
        /// </summary>
        public static string ApplicationId = "PARTNER_APPLICATION_ID";
        /// <summary>
        /// Each method appends an endpoint path such as AldenoObject/Get directly, with no
        /// separator added, so this value has to end in a slash.
        /// </summary>
        private static string BaseUrl = "https://api.docvault.example/";

        /// <summary>
        /// Read only by SetPostData, which applies it to both Timeout and ReadWriteTimeout, so only
        /// requests that carry a body get this limit.
        /// </summary>
        private const int TimeOut = 900000;  //15 mins

        /// <summary>
        /// Null until a sign-in call succeeds, and set back to null when one fails. The two token
        /// methods write it; the other calls, apart from GetAvailableLogins, only copy it into
        /// their AldenoAuthToken header.
        /// </summary>
        public static string AuthToken;

        /// <summary>
        /// Signs in with a user name and password that travel only in request headers, with the
        /// POST body declared empty. The server's string reply, with its double quotes removed,
        /// becomes both the return value and the shared AuthToken.
        /// </summary>
        public static string GenerateUserAuthToken(string username, string password, string applicationID)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoPartner/GenerateUserAuthToken") as HttpWebRequest;

            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Method = "POST";
            wr.ContentLength = 0;

            //pass request through header
            wr.Headers.Add("PartnerApplicationId", applicationID);
            wr.Headers.Add("AldenoUserName", username);
            wr.Headers.Add("AldenoUserPassword", password);

            // The returned string becomes the shared token that every later call sends in its
            // AldenoAuthToken header. A failed sign-in gives null.
            AuthToken = GetResponseString(wr);
            return AuthToken;
        }

        /// <summary>
        /// Works like GenerateUserAuthToken, but names the user by numeric id, sent as decimal
        /// text, and takes the application id from the static field. It also replaces AuthToken,
        /// with null when the request fails.
        /// </summary>
        public static string GenerateUserAuthTokenByUserId(int aldenoUserId, string password)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoPartner/GenerateUserAuthTokenByUserId") as HttpWebRequest;

            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Method = "POST";
            wr.ContentLength = 0;

            //pass request through header
            wr.Headers.Add("PartnerApplicationId", ApplicationId);
            wr.Headers.Add("AldenoUserId", aldenoUserId.ToString());
            wr.Headers.Add("AldenoUserPassword", password);

            AuthToken = GetResponseString(wr);
            return AuthToken;
        }

        /// <summary>
        /// Sends the same credential headers as a sign-in but leaves AuthToken unchanged, and
        /// parses the JSON reply into a list of logins. A failed request throws out of GetResponse,
        /// and the finally block still closes any response that was obtained.
        /// </summary>
        public static List<AldenoLogin> GetAvailableLogins(string username, string password)
        {
            List<AldenoLogin> logins = new List<AldenoLogin>();

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoPartner/GetAvailableLogins") as HttpWebRequest;

            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Method = "POST";
            wr.ContentLength = 0;

            //pass request through header
            wr.Headers.Add("PartnerApplicationId", ApplicationId);
            wr.Headers.Add("AldenoUserName", username);
            wr.Headers.Add("AldenoUserPassword", password);

            HttpWebResponse webResponse = null;

            try
            {
                webResponse = (HttpWebResponse)wr.GetResponse();
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    logins = Deserializer.DeserializeJson<List<AldenoLogin>>(reader.ReadToEnd());
                }
            }
            finally
            {
                // Null when GetResponse threw before a response existed. The exception then
                // carries on to the caller after this check.
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }

            return logins;
        }

        /// <summary>
        /// Follows the pattern that most header-only calls below share: a POST with an empty body
        /// and the token header, the whole reply read as one string and deserialized from JSON,
        /// then the response closed. An error status makes GetResponse throw WebException, so the
        /// reader only sees success replies.
        /// </summary>
        public static AccountInfo GetAccountInfo()
        {
            AccountInfo obj = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoAccount/GetAccountInfo") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                obj = Deserializer.DeserializeJson<AccountInfo>(reader.ReadToEnd());
            }
            webResponse.Close();
            return obj;
        }

        /// <summary>
        /// Asks for the top-level cabinets, with the type flag set to All so that no object type is
        /// filtered out.
        /// </summary>
        public static List<AldenoObject> GetCabinets()
        {
            List<AldenoObject> nodes = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetCabinets") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            // Header values are strings, so the enum is cast to long and sent as its decimal text;
            // the server receives the numeric value, not the enum name.
            wr.Headers.Add("AldenoObjectTypeFlag", ((long)AldenoObject.AldenoObjectTypeFlag.All).ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                nodes = Deserializer.DeserializeJson<List<AldenoObject>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return nodes;
        }

        /// <summary>
        /// Returns the direct children of one object, with the same All type flag as GetCabinets.
        /// </summary>
        public static List<AldenoObject> GetChildren(int AldenoObjectId)
        {
            List<AldenoObject> nodes = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetChildren") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            // Raises the wait for GetResponse above the HttpWebRequest default of 100 seconds.
            wr.Timeout = 600000; //10 mins
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());
            wr.Headers.Add("AldenoObjectTypeFlag", ((long)AldenoObject.AldenoObjectTypeFlag.All).ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                nodes = Deserializer.DeserializeJson<List<AldenoObject>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return nodes;
        }

        /// <summary>
        /// Sends only the object id, with no type flag header, and parses the reply as a list of
        /// objects. It keeps the default 100-second Timeout.
        /// </summary>
        public static List<AldenoObject> GetDescendants(int AldenoObjectId)
        {
            List<AldenoObject> nodes = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetDescendants") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.ContentLength = 0;

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                nodes = Deserializer.DeserializeJson<List<AldenoObject>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return nodes;
        }

        /// <summary>
        /// Gets ALDENO Object by Id
        /// </summary>
        /// <param name="AldenoObjectId"></param>
        /// <returns>AldenoObject</returns>
        public static AldenoObject GetAldenoObjectById(int AldenoObjectId)
        {
            AldenoObject o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Get") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                // Unlike the DeserializeJson calls, this passes the reply's Content-Type to
                // Deserializer.Deserialize along with the body.
                o = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Fetches the comments on one object. The id is the only input and travels in a header.
        /// </summary>
        public static List<AldenoComment> GetComments(int AldenoObjectId)
        {
            List<AldenoComment> o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetComments") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.Deserialize<List<AldenoComment>>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Uses the same longer Timeout as GetChildren. The reply is parsed as a JSON list of file
        /// versions.
        /// </summary>
        public static List<AldenoFileVersion> GetAldenoObjectFileVersions(int AldenoObjectId)
        {
            List<AldenoFileVersion> o = null;

            HttpWebRequest wr = WebRequest.Create((BaseUrl + "AldenoObject/GetAldenoObjectFileVersions")) as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Timeout = 600000; //10 mins
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.DeserializeJson<List<AldenoFileVersion>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Posts the whole version object as a JSON body. It returns the server's reply
        /// deserialized into a new object, and nothing from the reply is copied back into the
        /// argument.
        /// </summary>
        public static AldenoFileVersion SetAldenoObjectFileVersion(AldenoFileVersion o)
        {
            AldenoFileVersion fv = null;

            HttpWebRequest wr = WebRequest.Create((BaseUrl + "AldenoObject/SetFileVersion")) as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            // SetPostData opens the request stream, after which headers can no longer be changed,
            // so every Headers.Add must come before this call. It also sets ContentLength and both
            // fifteen-minute timeouts.
            SetPostData(ref wr, Serializer.Serialize<AldenoFileVersion>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                fv = Deserializer.Deserialize<AldenoFileVersion>(reader.ReadToEnd(), webResponse.ContentType);
            }

            webResponse.Close();

            return fv;
        }

        /// <summary>
        /// Returns the permission entries for one object, again with the longer header-only
        /// Timeout.
        /// </summary>
        public static List<AldenoUserPermission> GetAldenoObjectPermissions(int AldenoObjectId)
        {
            List<AldenoUserPermission> o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetAldenoObjectPermissions") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Timeout = 600000; //10 mins
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.DeserializeJson<List<AldenoUserPermission>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Returns all AldenoObjects the given user is able to view based on the requested types.
        /// </summary>
        /// <param name="AldenoUserId">The user whose visible objects are returned.</param>
        /// <param name="typesToGet">What ALDENO File Types to return.</param>
        /// <returns>aldenoObjects</returns>
        public static List<AldenoObject> GetObjectsVisibleToUser(int AldenoUserId, AldenoObject.AldenoObjectTypeFlag typesToGet)
        {
            List<AldenoObject> o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetObjectsVisibleToUser") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentLength = 0;
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoUserId", AldenoUserId.ToString());
            // The caller's flag value is sent the same way as the All value elsewhere, as the
            // decimal text of its long value.
            wr.Headers.Add("AldenoObjectTypeFlag", ((long)typesToGet).ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.DeserializeJson<List<AldenoObject>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Posts the new object as JSON and returns the server's reply as a separate object. The
        /// argument is not updated from the reply.
        /// </summary>
        public static AldenoObject CreateAldenoObject(AldenoObject o)
        {
            AldenoObject result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Create") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoObject>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// The comment's object id goes out twice: once as the AldenoObjectId header and once
        /// inside the serialized body.
        /// </summary>
        public static AldenoComment CreateComment(AldenoComment c)
        {
            AldenoComment result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/CreateComment") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            // This zero is overwritten by SetPostData with the body's byte length.
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", c.AldenoObjectId.ToString());

            SetPostData(ref wr, Serializer.Serialize<AldenoComment>(c));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoComment>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// Sends the whole object, not just the fields that changed, and returns the server's
        /// version of it.
        /// </summary>
        public static AldenoObject UpdateAldenoObject(AldenoObject o)
        {
            AldenoObject result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Update") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoObject>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// Both ids travel as headers with an empty body, and the reply is parsed as a single
        /// object.
        /// </summary>
        public static AldenoObject CopyAldenoObjectById(int AldenoObjectId, int toParentId)
        {
            AldenoObject o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Copy") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());
            wr.Headers.Add("ParentId", toParentId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// DeleteAldenoObject, RestoreAldenoObject and PurgeAldenoObject each post the whole object
        /// as JSON and return the server's reply parsed as an object. The three differ only in the
        /// endpoint path.
        /// </summary>
        public static AldenoObject DeleteAldenoObject(AldenoObject o)
        {
            AldenoObject result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Delete") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoObject>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        public static AldenoObject RestoreAldenoObject(AldenoObject o)
        {
            AldenoObject result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Restore") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoObject>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        public static AldenoObject PurgeAldenoObject(AldenoObject o)
        {
            AldenoObject result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/Purge") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoObject>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// The search text goes in a header, so it must be valid header text; WebHeaderCollection
        /// rejects a value that contains line breaks with an ArgumentException.
        /// </summary>
        public static List<AldenoObject> SimpleSearch(string SearchCriteria)
        {
            List<AldenoObject> nodes = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoSearch/SearchSimple") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectTypeFlag", ((long)AldenoObject.AldenoObjectTypeFlag.All).ToString());
            wr.Headers.Add("SearchString", SearchCriteria);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                nodes = Deserializer.DeserializeJson<List<AldenoObject>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return nodes;
        }

        /// <summary>
        /// Asks the server which of the given ids exist and returns a map from each id to that
        /// answer. Request and reply are JSON arrays of two-element arrays, built with Json.NET
        /// directly rather than with the Serializer helper.
        /// </summary>
        public static Dictionary<int, bool> ValidateFiles(List<int> ids)
        {
            // For ids 5 and 9 the request body is [[5,false],[9,false]]. The reply is read back in
            // the same shape, with the id first and the flag second.
            List<object[]> idAndExists = ids.Select(x => new object[] { x, false }).ToList();
            Dictionary<int, bool> result = new Dictionary<int, bool>();

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/FilesExists") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            // UTF8Encoding(false) writes no byte-order mark, so the body starts directly with the
            // JSON. Disposing the writer closes the request stream, and that has to happen before
            // GetResponse sends the request.
            using (var streamWrite = new StreamWriter(wr.GetRequestStream(), new UTF8Encoding(false)))
            {
                streamWrite.Write(JsonConvert.SerializeObject(idAndExists));
            }

            HttpWebResponse webResponse = null;
            var response = string.Empty;

            try
            {
                webResponse = (HttpWebResponse)wr.GetResponse();
                using (var stream = webResponse.GetResponseStream())
                {
                    response = string.Empty;
                    // GetResponse already throws for error statuses, so this test only separates
                    // 200 and 204 from other success codes, such as 201, which throw here.
                    if (webResponse.StatusCode == HttpStatusCode.OK || webResponse.StatusCode == HttpStatusCode.NoContent)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            response = reader.ReadToEnd();
                        }
                    }
                    else
                    {
                        throw new Exception("Validate Files files failed");
                    }

                    // The reply replaces the request list, so the loop below reads the server's
                    // answer and not the false values that were sent.
                    idAndExists = JsonConvert.DeserializeObject<List<object[]>>(response);
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (webResponse != null)
                {
                    webResponse.Close();
                }
            }

            // Duplicate ids do not cause an error, because the indexer overwrites, so the last
            // pair for an id wins.
            foreach (var item in idAndExists)
            {
                // Json.NET boxes JSON integers as long and true/false as bool inside object[].
                // Convert.ToInt32 and Convert.ToBoolean handle that, whereas a direct cast to int
                // from a boxed long would throw.
                result[Convert.ToInt32(item[0])] = Convert.ToBoolean(item[1]);
            }

            return result;
        }

        /// <summary>
        /// Uploads a file from disk in three steps that run in this order: an initialize call, one
        /// UploadChunk request per 4096-byte piece numbered from 1, and a finalize call given the
        /// total byte count. The method returns the finalize result, and an error status at any
        /// step throws from GetResponse.
        /// </summary>
        public static bool UploadAldenoObjectData(int AldenoObjectId, string filePath)
        {
            var FileBytesLength = 0;
            var ContentsOrder = 0;

            UploadInitialize(AldenoObjectId);
            // The whole file is read into memory first. A 10,000-byte file gives chunks of 4096,
            // 4096 and 1808 bytes, sent with order ids 1, 2 and 3, and a final count of 10000.
            var chunkedFile = FileToArrayChunked(filePath, 4096);
            foreach (byte[] chunk in chunkedFile)
            {
                // Incremented before use, so the first chunk carries order id 1, not 0.
                ContentsOrder++;
                FileContentsChunk o = new FileContentsChunk();
                o.AldenoObjectId = AldenoObjectId;
                o.ContentsOrderId = ContentsOrder;
                o.ContentsChunk = chunk;

                UploadChunk(o);
                // The running total is the sum of the chunk sizes, which equals the file length
                // that FileToArrayChunked read.
                FileBytesLength = FileBytesLength + chunk.Length;
            }
            return UploadFinalize(AldenoObjectId, FileBytesLength);
        }

        /// <summary>
        /// Uploads file contents chunk per chunk
        /// </summary>
        /// <param name="o">FileContentsChunk</param>
        /// <returns>bool</returns>
        private static bool UploadChunk(FileContentsChunk o)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/UploadChunk") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            // Each chunk is a separate request, and its JSON body goes through SetPostData, so
            // every chunk gets the fifteen-minute timeouts.
            SetPostData(ref wr, Serializer.Serialize<FileContentsChunk>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();

            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Initializes the upload operation
        /// </summary>
        /// <param name="AldenoObjectId">int</param>
        /// <returns>bool</returns>
        private static bool UploadInitialize(int AldenoObjectId)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/UploadInitialize") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            // The object id is the only input and there is no body; UploadAldenoObjectData calls
            // this before the first chunk.
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();

            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Finalizes the upload operation.
        /// </summary>
        /// <param name="AldenoObjectId">int</param>
        /// <param name="FileBytesLength">int</param>
        /// <returns>bool</returns>
        private static bool UploadFinalize(int AldenoObjectId, int FileBytesLength)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/UploadFinalize") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());
            // The total goes as decimal text in a header; for the 10,000-byte example it is 10000.
            wr.Headers.Add("FileBytesLength", FileBytesLength.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();

            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Sends the source to the server as one request body, copying it in buffer-sized pieces
        /// rather than loading it into memory all at once.
        /// </summary>
        public static bool UploadStream(int AldenoObjectId, Stream sourceStream)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/UploadStream") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            // The length has to be known before sending. The source must therefore be seekable,
            // since Length throws NotSupportedException otherwise, and positioned at its start,
            // since Length counts every byte while the copy starts at the current position.
            wr.ContentLength = sourceStream.Length;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            Stream destinationStream = wr.GetRequestStream();

            // 209712 / 2 is 104856 bytes per read. A read may return fewer bytes, and only the
            // bytes actually read are written.
            var bufferSize = 209712 / 2;
            var bytesRead = 0;
            var buffer = new byte[bufferSize];
            // Read returns 0 only at the end of the source, which ends the loop.
            while ((bytesRead = sourceStream.Read(buffer, 0, bufferSize)) > 0)
            {
                destinationStream.Write(buffer, 0, bytesRead);
            }
            // Closing the request stream completes the body, and GetResponse then waits for the
            // server's reply.
            destinationStream.Close();
            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();
            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Uses the same streaming as UploadStream, with the same seekable and start-positioned
        /// rules, sent to its own endpoint.
        /// </summary>
        public static bool UploadDatabaseStream(int AldenoObjectId, Stream sourceStream)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/UploadDatabaseStream") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = sourceStream.Length;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            Stream destinationStream = wr.GetRequestStream();

            var bufferSize = 209712 / 2;
            var bytesRead = 0;
            var buffer = new byte[bufferSize];
            while ((bytesRead = sourceStream.Read(buffer, 0, bufferSize)) > 0)
            {
                destinationStream.Write(buffer, 0, bytesRead);
            }
            destinationStream.Close();
            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();
            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Packs the list of byte arrays into one in-memory stream with BinaryFormatter and sends
        /// it the same way UploadStream does.
        /// </summary>
        public static bool UploadImages(int AldenoObjectId, List<byte[]> imagesToConvert)
        {
            using (MemoryStream sourceStream = new MemoryStream())
            {
                // The body is in the .NET binary serialization format, so whatever reads it on the
                // server has to parse that format.
                BinaryFormatter serializer = new BinaryFormatter();
                serializer.Serialize(sourceStream, imagesToConvert);
                // Serializing leaves the position at the end. Without rewinding, the first Read
                // would return 0 and no body bytes would be written while ContentLength still
                // claims the full size.
                sourceStream.Seek(0, SeekOrigin.Begin);

                HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/UploadImages") as HttpWebRequest;

                //pass request through header
                wr.Method = "POST";
                wr.Accept = "application/json";
                wr.ContentType = "application/json";
                wr.ContentLength = sourceStream.Length;
                wr.Headers.Add("AldenoAuthToken", AuthToken);
                wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());
                Stream destinationStream = wr.GetRequestStream();

                var bufferSize = 209712/2;
                var bytesRead = 0;
                var buffer = new byte[bufferSize];
                while ((bytesRead = sourceStream.Read(buffer, 0, bufferSize)) > 0)
                {
                    destinationStream.Write(buffer, 0, bytesRead);
                }
                destinationStream.Close();
                var webResponse = (HttpWebResponse)wr.GetResponse();
                webResponse.Close();
                return webResponse.StatusCode == HttpStatusCode.OK;
            }
        }

        /// <summary>
        /// Sends the source exactly as UploadStream does, to the AppendToPDF endpoint, so the same
        /// seekable, start-positioned rule applies.
        /// </summary>
        public static bool AppendJPGToPDF(int AldenoObjectId, Stream sourceStream)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/AppendToPDF") as HttpWebRequest;
            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = sourceStream.Length;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            Stream destinationStream = wr.GetRequestStream();
            var bufferSize = 209712 / 2;
            var bytesRead = 0;
            var buffer = new byte[bufferSize];
            while ((bytesRead = sourceStream.Read(buffer, 0, bufferSize)) > 0)
            {
                destinationStream.Write(buffer, 0, bytesRead);
            }
            destinationStream.Close();
            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();
            return webResponse.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// Fetches the whole file as one deserialized object and returns its Contents bytes. The
        /// full file is held in memory, first as the reply text and then as the deserialized
        /// object.
        /// </summary>
        public static byte[] DownloadAldenoObject(int AldenoObjectId)
        {
            AldenoObjectFileContents fileContents = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetFileContents") as HttpWebRequest;
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                fileContents = Deserializer.Deserialize<AldenoObjectFileContents>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return fileContents.Contents;
        }

        /// <summary>
        /// Copies the raw reply body into a new MemoryStream that the caller owns.
        /// </summary>
        public static MemoryStream DownloadFileStream(int AldenoObjectId, out long length)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetFileContentsStream") as HttpWebRequest;
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            // ContentLength is -1 when the reply has no Content-Length header, so the length
            // returned here is not always the number of bytes copied.
            length = webResponse.ContentLength;

            MemoryStream memoryStream = new MemoryStream();

            using (var responseStream = webResponse.GetResponseStream())
            {
                // CopyTo leaves the MemoryStream positioned at its end, so the caller has to set
                // Position to 0 before reading it.
                responseStream.CopyTo(memoryStream);
            }
           
            webResponse.Close();

            return memoryStream;
        }//method

        /// <summary>
        /// Download ALDENO Object to stream, showing progress.
        /// </summary>
        /// <param name="AldenoObjectId"></param>
        /// <param name="length"></param>
        /// <param name="stream">Stream that receives the file contents and reports progress.</param>
        public static void DownloadFileStream(int AldenoObjectId, out long length, ref ProgressStream stream)
        {
            // Copies the reply body into the caller's ProgressStream instead of a new buffer. The
            // caller keeps ownership, and this method neither rewinds nor closes that stream.
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetFileContentsStream") as HttpWebRequest;
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            // Follows the same -1 rule for a missing Content-Length as the other overload.
            length = webResponse.ContentLength;
            using (var responseStream = webResponse.GetResponseStream())
            {
                //this places the response stream onto the external stream
                responseStream.CopyTo(stream);
            }
            webResponse.Close();            
        }//method

        /// <summary>
        /// Returns page from ALDENO Object
        /// TotalPages is returned as out parameter
        /// </summary>
        /// <param name="AldenoObjectId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="totalPages"></param>
        /// <returns>byte[]</returns>
        public static byte[] GetViewPage(int AldenoObjectId, int pageNumber, out int totalPages)
        {
            byte[] page = null;
            // -1 means that no page count was read. The caller gets it back when the reply is a
            // success code other than 200, because error codes throw from GetResponse instead.
            totalPages = -1;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetViewPage") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            // Asks for a PNG image, so the reply body is raw bytes, not JSON.
            wr.Accept = "image/png";
            wr.ContentType = "image/png";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());
            wr.Headers.Add("PageNumber", pageNumber.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            if (webResponse.StatusCode == HttpStatusCode.OK)
            {
                // A 200 reply must carry a TotalPages header, because int.Parse throws on a
                // missing or non-numeric value.
                totalPages = int.Parse(webResponse.Headers["TotalPages"]);

                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    // When the length is unknown (-1) or zero, no buffer is made and the page
                    // stays null.
                    long maxLength = webResponse.ContentLength;
                    if (maxLength > 0)
                    {
                        page = new byte[maxLength];
                        int read = 0;
                        int offset = 0;

                        // Read can return fewer bytes than asked, so the loop advances the offset
                        // until the buffer is full. For a 5000-byte page, reads of 4096 and then
                        // 904 bytes fill it, and the next call asks for 0 bytes, returns 0 and
                        // ends the loop. The StreamReader is used only for its BaseStream, with no
                        // text decoding.
                        while ((read = reader.BaseStream.Read(page, offset, (int)(maxLength - offset))) > 0)
                        {
                            offset += read;
                        }
                    }
                }
            }
            webResponse.Close();
            return page;
        }

        /// <summary>
        /// Works like GetViewPage, with the width and height limits added as headers, and the same
        /// TotalPages and Content-Length rules.
        /// </summary>
        public static byte[] GetViewPageScaled(int AldenoObjectId, int pageNumber, int maxWidth, int maxHeight, out int totalPages)
        {
            byte[] page = null;
            totalPages = -1;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetViewPageScaled") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "image/png";
            wr.ContentType = "image/png";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());
            wr.Headers.Add("PageNumber", pageNumber.ToString());
            wr.Headers.Add("MaxWidth", maxWidth.ToString());
            wr.Headers.Add("MaxHeight", maxHeight.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            if (webResponse.StatusCode == HttpStatusCode.OK)
            {
                totalPages = int.Parse(webResponse.Headers["TotalPages"]);

                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    long maxLength = webResponse.ContentLength;
                    if (maxLength > 0)
                    {
                        page = new byte[maxLength];
                        int read = 0;
                        int offset = 0;

                        while ((read = reader.BaseStream.Read(page, offset, (int)(maxLength - offset))) > 0)
                        {
                            offset += read;
                        }
                    }
                }
            }
            webResponse.Close();
            return page;
        }

        /// <summary>
        /// Reads a PNG the same way GetViewPage does, but with no page count. The result is null
        /// when the reply has no known length.
        /// </summary>
        public static byte[] GetThumbnail(int AldenoObjectId)
        {
            byte[] thumb = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetThumbnail") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "image/png";
            wr.ContentType = "image/png";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            if (webResponse.StatusCode == HttpStatusCode.OK)
            {
                using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
                {
                    long maxLength = webResponse.ContentLength;
                    if (maxLength > 0)
                    {
                        thumb = new byte[maxLength];
                        int read = 0;
                        int offset = 0;

                        while ((read = reader.BaseStream.Read(thumb, offset, (int)(maxLength - offset))) > 0)
                        {
                            offset += read;
                        }
                    }
                }
            }
            webResponse.Close();
            return thumb;
        }

        /// <summary>
        /// Gets Ancestry for Node by Id
        /// </summary>
        /// <param name="AldenoObjectId">The id of the node to get the ancestry for.</param>
        /// <returns>List of AldenoObject</returns>
        public static List<AldenoObject> GetAncestry(int AldenoObjectId)
        {
            List<AldenoObject> nodes = null;
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetAncestry") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            // Sends one object id and parses the reply as a JSON list of objects.
            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                nodes = Deserializer.DeserializeJson<List<AldenoObject>>(reader.ReadToEnd());
            }
            webResponse.Close();
            return nodes;
        }

        /// <summary>
        /// Requests a separate upload token and returns it to the caller without replacing
        /// AuthToken. A failed request gives null rather than an exception.
        /// </summary>
        public static string GenerateUploadToken()
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetUploadToken") as HttpWebRequest;

            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Method = "POST";
            wr.ContentLength = 0;

            //pass request through header
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            return GetResponseString(wr);
        }

        public static string GetDownloadUrl(int AldenoObjectId)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoObject/GetDownloadUrl") as HttpWebRequest;

            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Method = "POST";
            wr.ContentLength = 0;

            //pass request through header
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            // The URL is returned with its quotes removed, or null when the request fails.
            return GetResponseString(wr);
        }

        /// <summary>
        /// Fetches the profile data for one object and deserializes it together with the reply's
        /// content type.
        /// </summary>
        public static AldenoObjectProfile GetAldenoObjectProfile(int AldenoObjectId)
        {
            AldenoObjectProfile o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoProfile/Get") as HttpWebRequest;

            //pass request through header
            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            wr.Headers.Add("AldenoObjectId", AldenoObjectId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.Deserialize<AldenoObjectProfile>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Posts the whole profile object and returns the server's copy as a new object.
        /// </summary>
        public static AldenoObjectProfile UpdateAldenoProfile(AldenoObjectProfile o)
        {
            AldenoObjectProfile result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoProfile/Update") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoObjectProfile>(o));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObjectProfile>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// Creates a profile from a name, sent in a header, and its items, sent as the JSON body.
        /// </summary>
        public static AldenoProfile CreateAldenoProfile(string name, List<AldenoProfileItem> ProfileItems)
        {
            AldenoProfile result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoProfile/CreateProfile") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoProfileName", name);

            // The generic type is inferred here as List<AldenoProfileItem>, where the other calls
            // name it explicitly.
            SetPostData(ref wr, Serializer.Serialize(ProfileItems));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoProfile>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        public static AldenoProfileItem CreateProfileItem(AldenoProfileItem ProfileItem)
        {
            AldenoProfileItem result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoProfile/CreateProfileItem") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            SetPostData(ref wr, Serializer.Serialize<AldenoProfileItem>(ProfileItem));

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoProfileItem>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// The profile id travels in a header, and the reply is parsed as a list of items.
        /// </summary>
        public static List<AldenoProfileItem> GetProfileItems(int ProfileId)
        {
            List<AldenoProfileItem> o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoProfile/GetProfileItems") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoProfileId", ProfileId.ToString());

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.Deserialize<List<AldenoProfileItem>>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Sends nothing but the token and returns the list of profiles from the reply.
        /// </summary>
        public static List<AldenoProfile> GetProfiles()
        {
            List<AldenoProfile> o = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "AldenoProfile/GetProfiles") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.Headers.Add("AldenoAuthToken", AuthToken);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                o = Deserializer.Deserialize<List<AldenoProfile>>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return o;
        }

        /// <summary>
        /// Looks up one object by an external string id sent in its own header. The id is not
        /// parsed, so any text that is valid as a header value is passed on.
        /// </summary>
        public static AldenoObject QBGetLinked(string QBID)
        {
            AldenoObject result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "Quickbooks/GetLinked") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("QuickbooksId", QBID);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<AldenoObject>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// Links an object to the external id. The result depends only on the HTTP status; no reply
        /// body is read.
        /// </summary>
        public static bool QBSetLinked(int AldenoObjectID, string QBID)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "Quickbooks/SetLinked") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectID.ToString());
            wr.Headers.Add("QuickbooksId", QBID);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();

            if (webResponse.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Works like QBGetLinked, but parses the reply as a list of objects.
        /// </summary>
        public static List<AldenoObject> QBGetAssociated(string QBID)
        {
            List<AldenoObject> result = null;

            HttpWebRequest wr = WebRequest.Create(BaseUrl + "Quickbooks/GetAssociated") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("QuickbooksId", QBID);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            using (StreamReader reader = new StreamReader(webResponse.GetResponseStream()))
            {
                result = Deserializer.Deserialize<List<AldenoObject>>(reader.ReadToEnd(), webResponse.ContentType);
            }
            webResponse.Close();
            return result;
        }

        /// <summary>
        /// Sends the same pair of headers as QBSetLinked, to a different endpoint, and reports the
        /// status the same way.
        /// </summary>
        public static bool QBSetAssociated(int AldenoObjectID, string QBID)
        {
            HttpWebRequest wr = WebRequest.Create(BaseUrl + "Quickbooks/SetAssociated") as HttpWebRequest;

            wr.Method = "POST";
            wr.Accept = "application/json";
            wr.ContentType = "application/json";
            wr.ContentLength = 0;
            wr.Headers.Add("AldenoAuthToken", AuthToken);
            wr.Headers.Add("AldenoObjectId", AldenoObjectID.ToString());
            wr.Headers.Add("QuickbooksId", QBID);

            var webResponse = (HttpWebResponse)wr.GetResponse();
            webResponse.Close();

            if (webResponse.StatusCode == HttpStatusCode.OK)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads a file into a list of byte array chunks
        /// </summary>
        /// <param name="filePath">The path to the file to read</param>
        /// <param name="chunkSize">The maximum size of each chunk</param>
        /// <returns>List of byte[]</returns>
        private static List<byte[]> FileToArrayChunked(string filePath, int chunkSize)
        {
            // Reads the whole file into a list of chunkSize arrays, with a shorter last array when
            // the length is not a multiple of chunkSize. An empty file gives an empty list, so
            // UploadAldenoObjectData then sends no chunks and a count of 0.
            FileStream fileReader = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            List<byte[]> chunks = new List<byte[]>();
            long FileByteCount = 0;
            int bytesToRead = chunkSize;
            byte[] bytes = new byte[chunkSize];

            while (FileByteCount < fileReader.Length)
            {
                // For a 10,000-byte file and a chunkSize of 4096, this branch runs on the third
                // pass: 8192 + 4096 exceeds 10000, so the last array holds 10000 - 8192 = 1808
                // bytes.
                if (FileByteCount + chunkSize > fileReader.Length)
                {
                    bytesToRead = (int)(fileReader.Length - FileByteCount);
                    bytes = new byte[bytesToRead];
                }
                else
                {
                    // A new array is needed on each pass because the list keeps references;
                    // reusing one buffer would leave every entry holding the last chunk.
                    bytes = new byte[bytesToRead];
                }

                //read chunk
                fileReader.Read(bytes, 0, bytesToRead);

                chunks.Add(bytes);
                // Advances by the requested size, and that is what ends the loop once the count
                // reaches the file length.
                FileByteCount += bytesToRead;
            }
            fileReader.Close();
            return chunks;
        }

        /// <summary>
        /// Sets Post Data onto Request
        /// </summary>
        /// <param name="w">Http Web Request Object</param>
        /// <param name="PostData">Post Data String</param>
        private static void SetPostData(ref HttpWebRequest w, string PostData)
        {
            // ContentLength must be the UTF-8 byte count, not the character count; a body
            // containing é is one byte longer than its length in chars.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(PostData);
            w.ContentLength = bytes.Length;
            // Applied to every request that carries a body, replacing the default 100-second
            // Timeout and the default ReadWriteTimeout.
            w.Timeout = TimeOut;
            w.ReadWriteTimeout = TimeOut;
            // Opening the request stream fixes the headers and ContentLength, so callers add their
            // headers before calling this.
            Stream stream = w.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            // Closing the stream finishes the body, and the caller's GetResponse then sends it.
            stream.Close();
        }

        /// <summary>
        /// Gets Request Response
        /// </summary>
        /// <param name="w">Http Web Request Object</param>
        /// <returns>string</returns>
        private static string GetResponseString(HttpWebRequest w)
        {
            // Strips every double quote, not only the outer pair, so a JSON string body such as
            // "abc" comes back as abc. Any quote inside the value is lost as well. A failed
            // request stays null.
            return GetResponseRaw(w)?.Replace("\"", "");
        }

        /// <summary>
        /// Gets Request Response
        /// </summary>
        /// <param name="w">Http Web Request Object</param>
        /// <returns>string</returns>
        private static string GetResponseRaw(HttpWebRequest w)
        {
            // This empty string is overwritten on both paths: with the reply text on success, or
            // with null in the catch.
            string resp = "";

            try
            {
                // An error status throws here as a WebException and is handled by the catch below.
                HttpWebResponse s = w.GetResponse() as HttpWebResponse;
                using (StreamReader r = new StreamReader(s.GetResponseStream()))
                {
                    resp = r.ReadToEnd();
                }
                s.Close();
            }
            catch (Exception)
            {
                // Any failure, including a rejected sign-in, is returned as null, so callers never
                // take the exception text for a token or URL.
                resp = null;
            }

            return resp;
        }

    }
}
