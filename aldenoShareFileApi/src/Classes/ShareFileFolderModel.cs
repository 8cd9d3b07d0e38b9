using System.Collections.Generic;
using aldenoShareFileApi.Models.Items;
using Newtonsoft.Json;

namespace aldenoShareFileApi.Classes
{
    /// <summary>
    /// A folder with the items directly below it, as ShareFile lists it with $expand=Children.
    /// </summary>
    public class ShareFileFolderModel : ShareFileItemModel
    {
        [JsonProperty("Children")]
        public List<ShareFileItemModel> Children { get; set; }

        public ShareFileFolderModel()
        {
            Children = new List<ShareFileItemModel>();
        }
    }
}
