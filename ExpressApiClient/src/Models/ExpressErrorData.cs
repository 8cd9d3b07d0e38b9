/*
 * Maps the errorType, errorId and message JSON keys; missing numbers stay 0.
 */
using Newtonsoft.Json;

namespace ExpressApiClient.Models
{
    public class ExpressErrorData
    {
        [JsonProperty("errorType")]
        public int Type { get; set; }

        [JsonProperty("errorId")]
        public int Id { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }
}
