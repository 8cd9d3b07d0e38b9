using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using aldenoShareFileApi.Classes;
using aldenoShareFileApi.Models.Items;
using Newtonsoft.Json;

namespace aldenoShareFileApi.Api
{
    /// <summary>
    /// Log-in and folder reads of the ShareFile client. The OAuth endpoint is
    /// https://{subdomain}.sharefile.com/oauth/token unless the appSetting "ShareFileOAuthUrl"
    /// (a format with {0} for the subdomain) points elsewhere; the application's own client id
    /// and secret come from the appSettings "ShareFileClientId" and "ShareFileClientSecret".
    /// </summary>
    public partial class ShareFileApi
    {
        /// <summary>
        /// Logs in with the user's credentials (OAuth password grant) and returns the tokens.
        /// A refused log-in throws the WebException of the request.
        /// </summary>
        public AccessTokensModel Authenticate(ShFileLoginModel login)
        {
            string body = String.Format("grant_type=password&client_id={0}&client_secret={1}&username={2}&password={3}",
                HttpUtility.UrlEncode(AppSetting("ShareFileClientId")),
                HttpUtility.UrlEncode(AppSetting("ShareFileClientSecret")),
                HttpUtility.UrlEncode(login.Username ?? String.Empty),
                HttpUtility.UrlEncode(login.Password ?? String.Empty));

            AccessTokensModel tokens = PostToken(login.Subdomain, body);
            if (String.IsNullOrEmpty(tokens.Subdomain))
            {
                tokens.Subdomain = login.Subdomain;
            }
            return tokens;
        }

        private AccessTokensModel PostToken(string subdomain, string body)
        {
            string urlFormat = AppSetting("ShareFileOAuthUrl");
            if (String.IsNullOrEmpty(urlFormat))
            {
                urlFormat = "https://{0}.sharefile.com/oauth/token";
            }

            var request = (HttpWebRequest)WebRequest.Create(String.Format(urlFormat, subdomain));
            request.Method = "POST";
            request.ContentType = "application/x-www-form-urlencoded";
            request.Accept = "application/json";
            byte[] data = Encoding.UTF8.GetBytes(body);
            request.ContentLength = data.Length;
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                AccessTokensModel tokens = JsonConvert.DeserializeObject<AccessTokensModel>(reader.ReadToEnd());
                tokens.TokenExpiration = DateTime.Now.AddSeconds(tokens.ExpiresIn);
                return tokens;
            }
        }

        /// <summary>
        /// Trades the refresh token for new tokens (OAuth refresh_token grant) at the same
        /// endpoint as Authenticate. A refused refresh throws the WebException of the request.
        /// </summary>
        public AccessTokensModel RefreshAccessToken(AccessTokensModel token)
        {
            string body = String.Format("grant_type=refresh_token&refresh_token={0}&client_id={1}&client_secret={2}",
                HttpUtility.UrlEncode(token.RefreshToken ?? String.Empty),
                HttpUtility.UrlEncode(AppSetting("ShareFileClientId")),
                HttpUtility.UrlEncode(AppSetting("ShareFileClientSecret")));
            AccessTokensModel tokens = PostToken(token.Subdomain, body);
            if (String.IsNullOrEmpty(tokens.Subdomain))
            {
                tokens.Subdomain = token.Subdomain;
            }
            return tokens;
        }

        /// <summary>
        /// A folder ("top", "box" or an item id) with the items directly below it.
        /// </summary>
        public ShareFileFolderModel GetShareFileFolderWithChildren(AccessTokensModel token, string folderId)
        {
            string json = Get(token.AccessToken, String.Format("Items({0})?$expand=Children", folderId));
            return JsonConvert.DeserializeObject<ShareFileFolderModel>(json);
        }

        /// <summary>
        /// One item ("top", "box" or an item id) without its children.
        /// </summary>
        public ShareFileItemModel GetFolder(AccessTokensModel token, string folderId)
        {
            string json = Get(token.AccessToken, String.Format("Items({0})", folderId));
            return JsonConvert.DeserializeObject<ShareFileItemModel>(json);
        }

        private static string AppSetting(string name)
        {
            try
            {
                return ConfigurationManager.AppSettings[name];
            }
            catch (ConfigurationErrorsException)
            {
                return null;
            }
        }
    }
}
