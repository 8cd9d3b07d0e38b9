/*
 * Holds the two choices of a remove-files dialog: remove every file, or only the processed ones.
 */
namespace ZonalOCR.Models
{
    public class RemoveFilesDialogView
    {
        public bool RemoveAll { get; set; }

        public bool RemoveProcessed { get; set; }
    }
}
