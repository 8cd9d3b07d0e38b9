/*
 * Carries a FileView, a flag for whether it was saved, and both a success note and a fail note;
 * both notes are stored whatever IsSaved holds.
 */
using ZonalOCR.Models;

namespace ZonalOCR.Messaging
{
    public class FileSaved
    {
        #region Constructors

        public FileSaved(FileView file, bool isSaved, string successNote, string failNote)
        {
            this.File = file;
            this.IsSaved = isSaved;
            this.SuccessNote = successNote;
            this.FailNote = failNote;
        }

        #endregion

        #region Properties

        public FileView File { get; set; }

        public bool IsSaved { get; set; }

        public string SuccessNote { get; set; }

        public string FailNote { get; set; }

        #endregion
    }
}
