/*
 * Three ways OCR can run: single, normal or by template.
 */
namespace ZonalOCR.Constants
{
    public enum OcrMode
    {
        Single,
        Normal,
        Template
    }
}
