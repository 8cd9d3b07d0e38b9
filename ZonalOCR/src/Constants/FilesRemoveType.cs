/*
 * Whether removing files takes every file or only the successfully processed ones.
 */
namespace ZonalOCR.Constants
{
    public enum FilesRemoveType
    {
        All,
        SucessfullyProcessed
    }
}
