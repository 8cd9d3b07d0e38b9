using System.Linq;

namespace DrarivanOCR
{
    /// <summary>
    /// Несколько страниц в конце файла не распознаны.
    /// </summary>
    public class FormIdentificationResultRepeatedAttachUnrecPages : FormIdentificationResult
    {
        /// <summary>
        /// Среднестатистическая степень сходства распознанных страниц.
        /// </summary>
        public override double AvgConfidence { get { return PageProcessingResults.Where(item => item.IsIdentified).Average(item => item.RecognitionResult.IdentificationConfidence); } }
        
        /// <summary>
        /// true, если первая страница распознана.
        /// </summary>
        public override bool IsIdentified
        {
            get
            {
                // Only the first page decides. It is the lowest page number because
                // GetIdentificationResult sorts the pages. The Count check keeps First() from
                // throwing on an empty list.
                return PageProcessingResults.Count > 0 && PageProcessingResults.First().IsIdentified;
            }
        }
    }
}
