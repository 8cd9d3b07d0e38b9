/*
 * Template OCR options: standard, one document, or split documents.
 */
namespace ZonalOCR.Constants
{
    public enum TemplateOcrMode
    {
        Standard,
        SingleDocument,
        SplitDocument
    }
}
