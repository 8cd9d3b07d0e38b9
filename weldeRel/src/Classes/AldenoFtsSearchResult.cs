/*
 * Pairs a document id with its search score; it holds data only.
 */
namespace weldeRel.Classes
{
    public class AldenoFtsSearchResult
    {
        public long DocID { get; set; }
        public int SearchScore { get; set; }

        public AldenoFtsSearchResult()
            : base()
        {
        }
    }
}
