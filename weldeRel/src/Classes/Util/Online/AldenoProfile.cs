using System.Collections.Generic;

namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// A profile (set of index fields) of the Online service (ported from gardeNix.Models).
    /// </summary>
    public class AldenoProfile
    {
        public int AldenoProfileId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// One field of a profile with its value. ValueOptions holds the choices of a list item.
    /// </summary>
    public class AldenoProfileItem
    {
        public long AldenoProfileItemId { get; set; }
        public int AldenoProfileId { get; set; }
        public string Name { get; set; }
        public AldenoProfileItemType TypeEnum { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public bool IsRequired { get; set; }
        public List<AldenoProfileItemOption> ValueOptions { get; set; }
        /// <summary>
        /// What to do with the item on an update.
        /// </summary>
        public AldenoAction Action { get; set; }
    }

    public class AldenoProfileItemOption
    {
        public string Value { get; set; }
    }

    /// <summary>
    /// The profile of one object with its item values.
    /// </summary>
    public class AldenoObjectProfile
    {
        public long AldenoObjectId { get; set; }
        public AldenoProfile AldenoProfile { get; set; }
        public List<AldenoProfileItem> Items { get; set; }
    }
}
