/*
 * Builds a URL from a base and query parameters. Each value is URL-encoded, so q = "a b" becomes
 * q=a+b. The new query replaces any query already in the base, even when the dictionary is empty,
 * while null parameters leave the base's query as it is.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;

namespace ExpressApiClient.Helpers
{
    public static class UrlHelper
    {
        public static string CreateUrl(string baseUrl, Dictionary<string, string> urlParams)
        {
            UriBuilder builder = new UriBuilder(baseUrl);
            if (urlParams != null)
            {
                NameValueCollection parameters = HttpUtility.ParseQueryString(string.Empty);

                foreach (var param in urlParams)
                {
                    parameters[param.Key] = param.Value;
                }
                builder.Query = parameters.ToString();
            }

            var tempUri = builder.Uri;

            return builder.ToString();
        }
    }
}
