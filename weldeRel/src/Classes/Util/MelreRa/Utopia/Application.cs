/*
 * Maps an application record to and from JSON with Newtonsoft.Json, each property bound to the
 * camelCase key in its attribute.
 */
using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public class Application
    {
        #region GET/SET
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("website")]
        public string Website { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("organization")]
        public string Organization { get; set; }

        [JsonProperty("acceptedTermsOfUse")]
        public bool AcceptedTermsOfUse { get; set; }
        
        /// <summary>
        /// Read as a Guid, so the JSON value must be GUID text; any other string makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("applicationSecret")]
        public Guid ApplicationSecret { get; set; }

        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }

        [JsonProperty("allowRefreshToken")]
        public bool AllowRefreshToken { get; set; }
        #endregion
    }
}
