using System.Collections.Generic;

namespace gardeNix.Models
{
    /// <summary>
    /// One field of a profile with its value. Type holds the display name of TypeEnum, and
    /// ValueOptions the choices of a list item.
    /// </summary>
    public class AldenoProfileItem
    {
        public long AldenoProfileItemId { get; set; }
        public string Name { get; set; }
        public TypeEnum TypeEnum { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
        public bool IsRequired { get; set; }
        public List<AldenoProfileItemOption> ValueOptions { get; set; }
    }
}
