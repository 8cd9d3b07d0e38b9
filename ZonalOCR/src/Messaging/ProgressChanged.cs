/*
 * Carries processing progress: either file, page and form counters, or just a completion flag.
 */
namespace ZonalOCR.Messaging
{
    public class ProgressChanged
    {
        #region Constructors

        public ProgressChanged(string filename, int? pagesCount, int? currentPage, int? currentForm, int? processedFormsCount)
        {
            this.FileName = filename;
            this.PagesCount = pagesCount;
            this.CurrentPage = currentPage;
            this.CurrentForm = currentForm;
            // The counters are nullable so a sender can leave any of them unknown; this
            // constructor leaves IsCompleted false.
            this.ProcessedFormsCount = processedFormsCount;
        }

        public ProgressChanged(bool isCompleted)
        {
            // This constructor leaves FileName and all four counters null.
            this.IsCompleted = isCompleted;
        }

        #endregion

        #region Properties

        public string FileName { get; set; }

        public int? PagesCount { get; set; }

        public int? CurrentPage { get; set; }

        public int? CurrentForm { get; set; }

        public int? ProcessedFormsCount { get; set; }

        public bool IsCompleted { get; set; }

        #endregion
    }
}
