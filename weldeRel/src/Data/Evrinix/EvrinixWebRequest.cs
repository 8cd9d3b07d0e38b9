/*
 * Static helpers that build and send HTTP requests to the remote filing API. BuildWebRequestObject
 * prepares a request with XML headers, getUrlPramsString builds the query string carrying key,
 * credentials and action, and GetWebHost supplies the host. GetActiveCounties lists the
 * organisations a login can use and, for each, fetches its county list with a second GET,
 * returning null if any request fails. Callers write request bodies themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml.Linq;
using weldeRel.Util;

namespace weldeRel.Data.Evrinix
{
    public static class EvrinixWebRequest
    {
        /// <summary>
        /// Copies in 32 KiB chunks until Read returns 0; neither stream is flushed or closed here.
        /// </summary>
        public static void CopyStream(Stream inp, Stream outp)
        {
            byte[] buffer = new byte[32768];

            int bytesRead = inp.Read(buffer, 0, buffer.Length);
            while (bytesRead > 0)
            {
                outp.Write(buffer, 0, bytesRead);
                bytesRead = inp.Read(buffer, 0, buffer.Length);
            }
        }

        /// <summary>
        /// Timeout is 300000 ms, five minutes. ContentLength is the UTF-8 byte count of the
        /// package's unformatted XML, so the caller must write exactly those bytes; a null package
        /// sets no length, as for GET. The HTTP method is the urlMethod member name.
        /// </summary>
        public static HttpWebRequest BuildWebRequestObject(string url, urlMethod method, XDocument package)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(url);
            request.Timeout = 300000;

            request.Method = method.ToString();
            request.ContentType = "text/xml";
            if (package != null)
                request.ContentLength = Encoding.UTF8.GetByteCount(package.ToString(SaveOptions.DisableFormatting));
            request.Accept = "text/xml";

            return request;
        }

        public static string GetWebHost()
        {
            return TargetHost;
        }

        /// <summary>
        /// Returns the query part, leading ? included, to append after a path. Credentials are
        /// percent-encoded and null becomes empty: user "a b" gives api_login_username=a%20b.
        /// acceptText false asks for image/tiff instead of text/xml.
        /// </summary>
        public static string getUrlPramsString(urlMethod method, bool acceptText, string UserName, string Password)
        {
            string extraType = acceptText ? "text/xml" : "image/tiff";
            return string.Format("?key={3}&error_200=true&api_login_username={0}&api_login_password={1}&Accept={4}&content-type=text/xml&action={2}",
                        Uri.EscapeDataString(UserName ?? string.Empty), Uri.EscapeDataString(Password ?? string.Empty), method.ToString(), eFileSig, extraType);
        }

        public const string devHost = "dev.evrinix.com/test";
        public const string eFileSig = "YOUR_API_KEY";
       

        public const string devSimpFile = "evrinix.txt";

        public const string TargetHost = "api.evrinix.com";

        /// <summary>
        /// Returns null when the organisation request throws WebException or any county request
        /// fails, an empty list when the reply is empty, and otherwise one filled EvriNixInfo per
        /// list element. Other exceptions, such as from parsing, propagate.
        /// </summary>
        public static List<EvriNixInfo> GetActiveCounties(string userName, string passWord)
        {
            urlMethod method = urlMethod.GET;
            HttpWebRequest request = BuildWebRequestObject(
                string.Format("https://{0}/api/organizations?key={1}&api_login_username={2}&api_login_password={3}",
                GetWebHost(), eFileSig, Uri.EscapeDataString(userName ?? string.Empty), Uri.EscapeDataString(passWord ?? string.Empty)), method, null);
                
            string response = string.Empty;
            try
            {
                using (Stream webStream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader responseReader = new StreamReader(webStream))
                        response = responseReader.ReadToEnd();
                }
            }
            catch (WebException)
            {
                return null;
            }
            
            if (!string.IsNullOrEmpty(response))
            {
                XElement xDoc = XElement.Parse(response);
                List<EvriNixInfo> ret = new List<EvriNixInfo>();
                foreach (XElement i in xDoc.Descendants("list"))
                {
                    EvriNixInfo tmp = GetActiveCountiesForEvriNixInfo(new EvriNixInfo(i), userName, passWord);
                    if (tmp == null)
                        return null;
                    ret.Add(tmp);
                }
                return ret;
            }
            return new List<EvriNixInfo>();
        }

        /// <summary>
        /// Catches every exception and returns null. On success it stores the markup of the first
        /// CountyList element in info.Counties, and First throws if the reply has none; an empty
        /// reply returns info unchanged.
        /// </summary>
        private static EvriNixInfo GetActiveCountiesForEvriNixInfo(EvriNixInfo info, string userName, string passWord)
        {
            urlMethod method = urlMethod.GET;
            HttpWebRequest request = BuildWebRequestObject(
                string.Format("https://{0}/api/organizations/{1}/counties?key={2}&api_login_username={3}&api_login_password={4}&accept=text/xml",
                GetWebHost(), info.SubmitterID,eFileSig, Uri.EscapeDataString(userName ?? string.Empty), Uri.EscapeDataString(passWord ?? string.Empty)), method, null);
            string response = string.Empty;
            try
            {
                using (Stream webStream = request.GetResponse().GetResponseStream())
                {
                    using (StreamReader responseReader = new StreamReader(webStream))
                        response = responseReader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return null;
            }

            if (!string.IsNullOrEmpty(response))
            {
                XElement xDoc = XElement.Parse(response);
                info.Counties = xDoc.Descendants("CountyList").First().ToString();

            }
            return info;
        }
    }
}
