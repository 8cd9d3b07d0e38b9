using System.Linq;

namespace DrarivanOCR
{
    /// <summary>
    /// Несколько страниц не распознаны.
    /// </summary>
    public class FormIdentificationResultRepeatedPages : FormIdentificationResult
    {
        /// <summary>
        /// Среднестатистическая степень сходства страниц.
        /// </summary>
        public override double AvgConfidence { get { return PageProcessingResults.Average(item => item.RecognitionResult.IdentificationConfidence); } }
        /// <summary>
        /// Первая страница распознана.
        /// </summary>
        public override bool IsIdentified
        {
            get
            {
                // Only the first page decides, but the average here still includes unidentified
                // pages, unlike the attached-pages variants.
                return PageProcessingResults.Count > 0 && PageProcessingResults.First().IsIdentified;
            }
        }
    }
}
