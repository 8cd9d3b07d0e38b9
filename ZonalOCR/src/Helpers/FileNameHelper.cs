/*
 * Builds the display name for a file in the list. Part files are named by their one-based page
 * range and top-level files keep their own name. When the best template is identified, the form
 * name and the average confidence, truncated to a whole percent, are appended.
 */
using DrarivanOCR;
using ZonalOCR.Models;

namespace ZonalOCR.Helpers
{
    public class FileNameHelper
    {
        public static string GetFileName(FileView file)
        {
            // Page indices are zero-based, so BeginFormPage 0 and EndFormPage 2 give "Pages 1-3".
            var res = file.IsPartFile ? string.Format("Pages {0}-{1}",
                        (file.IdentificationResult.BeginFormPage + 1),
                        (file.IdentificationResult.EndFormPage + 1)) : file.Name;

            FormIdentificationResult bestTemplate = file.IdentificationResult.BestTemplate;
            if (bestTemplate == null || !bestTemplate.IsIdentified)
                return res;

            // The cast truncates, so an average of 87.9 is shown as 87.
            int confidence = (int)bestTemplate.AvgConfidence;
            // For example, that range with form "Invoice" at 87.9 gives "Pages 1-3 — Invoice -
            // [87%]".
            res = file.IsPartFile ? string.Format("Pages {0}-{1} — {2} - [{3}%]",
                    (file.IdentificationResult.BeginFormPage + 1),
                    (file.IdentificationResult.EndFormPage + 1),
                    (bestTemplate.Form.Name),
                    confidence) : string.Format("{0} — {1} - [{2}%]",
                                                    file.Name,
                                                    (bestTemplate.Form.Name),
                                                    confidence);
            return res;
        }
    }

}
