using System.Collections.Generic;

namespace gardeNix.Models
{
    public class AldenoObjectProfile
    {
        public long AldenoObjectId { get; set; }
        public AldenoProfile AldenoProfile { get; set; }
        /// <summary>
        /// Null until assigned. Items belong to the object named by AldenoObjectId.
        /// </summary>
        public List<AldenoProfileItem> Items { get; set; }
    }
}
