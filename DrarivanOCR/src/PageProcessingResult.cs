/*
 * Pairs a page's recognition result with its page number, form and template page number;
 * IsIdentified reads through RecognitionResult, which must be set first.
 */
#region

using DataAccess.EntityModel;

#endregion

namespace DrarivanOCR  
{
    public class PageProcessingResult
    {
        public PageRecognitionResult RecognitionResult { get; set; }
        public int PageNumber { get; set; }
        public Form Form { get; set; }
        public int TemplatePageNumber { get; set; }

        public bool IsIdentified
        {
            get { return RecognitionResult.IsIdentified; }
        }
    }
}
