/*
 * A comment's integer id, its text and the creating AldenoUser.
 */
namespace gardeNix.Models
{
    public class AldenoComment
    {
        public int CommentId { get; set; }
        public string Text { get; set; }
        public AldenoUser CreatedByUser { get; set; }
    }
}
