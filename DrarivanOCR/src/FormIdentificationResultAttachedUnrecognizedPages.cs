using System.Linq;

namespace DrarivanOCR
{
    /// <summary>
    /// Действие, выполняемое при сопоставлениии не распознанной страницы. 
    /// </summary>
    public class FormIdentificationResultAttachedUnrecognizedPages : FormIdentificationResult
    {
        /// <summary>
        /// Среднестатистическая степень сходства распознанных страниц.
        /// </summary>
        public override double AvgConfidence { get { return PageProcessingResults.Where(item => item.IsIdentified).Average(item => item.RecognitionResult.IdentificationConfidence); } }
        /// <summary>
        /// Количество распознанных страниц совпадает с количеством страниц шаблона.
        /// </summary>

        public override bool IsIdentified
        {
            get
            {
                // Counts only identified pages against the template page count, so unidentified
                // extra pages do not block identification. For example, 3 pages with 2 identified
                // match a 2-page template.
                return PageProcessingResults.Count(item => item.IsIdentified) == FormPagesCount;
            }
        }
    }
}
