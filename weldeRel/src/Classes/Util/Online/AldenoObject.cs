using System;

namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// A cabinet, drawer, folder or file of the Online service (ported from gardeNix.Models).
    /// </summary>
    public class AldenoObject
    {
        /// <summary>
        /// Single bits, so kinds combine: All = 1 | 2 | 4 | 8 = 15 (the value the API sends as
        /// the AldenoObjectTypeFlag header).
        /// </summary>
        [Flags]
        public enum AldenoObjectTypeFlag : long
        {
            Cabinet = 1,
            Drawer = 2,
            Folder = 4,
            File = 8,
            All = 15
        }

        public long AldenoObjectId { get; set; }
        public long ParentAldenoObjectId { get; set; }
        public string Name { get; set; }
        /// <summary> File extension (ie. .jpg) </summary>
        public string Extension { get; set; }
        public DateTime DateCreated { get; set; }
        public DateTime DateModified { get; set; }
        public AldenoObjectTypeFlag TypeEnum { get; set; }
        public AldenoUser CreatedByUser { get; set; }
    }
}
