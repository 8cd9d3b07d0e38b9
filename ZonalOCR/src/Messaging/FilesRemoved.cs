/*
 * Carries one FilesRemoveType value, given to the constructor and exposed as RemovingType.
 */
using ZonalOCR.Constants;

namespace ZonalOCR.Messaging
{
    public class FilesRemoved
    {
        #region Properties

        public FilesRemoveType RemovingType { get; set; }

        #endregion

        #region Constructors

        public FilesRemoved(FilesRemoveType removingType)
        {
            this.RemovingType = removingType;
        }

        #endregion
    }
}
