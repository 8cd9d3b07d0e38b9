/*
 * Carries the FileView to remove, given to the constructor and exposed as FileToRemove.
 */
using ZonalOCR.Models;

namespace ZonalOCR.Messaging
{
    public class RemoveFileAfterSave
    {
        public FileView FileToRemove { get; set; }

        public RemoveFileAfterSave(FileView fileToRemove)
        {
            this.FileToRemove = fileToRemove;
        }
    }
}
