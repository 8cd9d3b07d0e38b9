/*
 * The two modes of single OCR: Single or Split.
 */
namespace ZonalOCR.Constants
{
    public enum SingleOcrMode
    {
        Single,
        Split
    }
}
