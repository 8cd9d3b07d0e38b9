using Newtonsoft.Json;

namespace aldenoShareFileApi.Models.Items
{
    /// <summary>
    /// An item (folder or file) as the ShareFile REST API lists it.
    /// </summary>
    public class ShareFileItemModel
    {
        [JsonProperty("Id")]
        public string Id { get; set; }

        [JsonProperty("Name")]
        public string Name { get; set; }

        [JsonProperty("FileName")]
        public string FileName { get; set; }

        [JsonProperty("odata.type")]
        public string ODataType { get; set; }
    }
}
