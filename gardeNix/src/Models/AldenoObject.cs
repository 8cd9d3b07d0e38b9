using System;

namespace gardeNix.Models
{
    public class AldenoObject
    {
        public long AldenoObjectId { get; set; }
        public long ParentAldenoObjectId { get; set; }
        public string Name { get; set; }
        /// <summary> File extension (ie. .jpg) </summary>
        public string Extension { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        /// <summary>
        /// This property's type is AldenoObjectType, not the TypeEnum enum in AldenoProfile.cs.
        /// </summary>
        public AldenoObjectType TypeEnum { get; set; }
        public AldenoUser CreatedByUser { get; set; }
    }

    /// <summary>
    /// Values are single bits, so types can be combined: All = 1 | 2 | 4 | 8 = 15.
    /// </summary>
    public enum AldenoObjectType
    {
        Cabinet = 1,
        Drawer = 2,
        Folder = 4,
        File = 8,
        All = 15
    }
}
