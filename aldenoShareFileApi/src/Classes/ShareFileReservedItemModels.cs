using aldenoShareFileApi.Models.Items;

namespace aldenoShareFileApi.Classes
{
    /// <summary>
    /// Folders every ShareFile user has, reached through the ids ShareFile reserves for them.
    /// </summary>
    public static class ShareFileReservedItemModels
    {
        /// <summary>
        /// The user's File Box.
        /// </summary>
        public static readonly ShareFileItemModel FileBox = new ShareFileItemModel { Id = "box", Name = "File Box" };
    }
}
