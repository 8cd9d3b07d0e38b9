using System;

namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// A comment on an object of the Online service (ported from gardeNix.Models).
    /// </summary>
    public class AldenoComment
    {
        public int CommentId { get; set; }
        public long AldenoObjectId { get; set; }
        public string Text { get; set; }
        public DateTime DateCreated { get; set; }
        public AldenoUser CreatedByUser { get; set; }
    }
}
