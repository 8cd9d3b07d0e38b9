/*
 * Error reply shape: an error string plus a nested error_description object of ExpressErrorData.
 */
using Newtonsoft.Json;

namespace ExpressApiClient.Models
{
    public class ExpressErrorInfo
    {
        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("error_description")]
        public ExpressErrorData Description { get; set; }
    }
}
