using DrarivanFormsApi;
using Drarivan.Forms;

namespace DrarivanOCR
{
    /// <summary>
    /// Результат распознавания.
    /// </summary>
    public class FieldRecognitionResult
    {
        public string FieldName { get; set; }
        /// <summary>
        /// Результат Ocr.
        /// </summary>
        public string ocrResult { get; set; }

        /// <summary>
        /// Степень Ocr достоверности.
        /// </summary>
        public int ocrConfidence { get; set; }

        /// <summary>
        /// Получение результата распознавания для конкретного поля (OCR, ICR, Barcode) при помощи библиотек Акусофт.
        /// </summary>
        public static FieldRecognitionResult GetFieldRecognitionResult(FieldResult r)
        {
            // Only a CommonTextResult supplies text and confidence. Any other result type gives an
            // empty string and 0.
            var result = new FieldRecognitionResult()
            {
                FieldName = r.FieldName
            };

            if (r.Result is CommonTextResult)
            {
                result.ocrResult = (r.Result as CommonTextResult).Text;
                result.ocrConfidence = (r.Result as CommonTextResult).Confidence;
            }
            else
            {
                result.ocrResult = string.Empty;
                result.ocrConfidence = 0;
            }
            return result;
        }
    }
}
