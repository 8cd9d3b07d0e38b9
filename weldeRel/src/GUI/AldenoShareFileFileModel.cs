/*
 * Gives the GUI read access to an AldenoShareFileFile's ids, name, size and upload date. Password
 * writes through to the wrapped file, and the message type is held on the model itself.
 */
using System;
using weldeRel.Data;
using weldeRel.Classes.Util.ShareFile;
using weldeRel;

namespace weldeRel.GUI
{
    public class AldenoShareFileFileModel
    {
        private AldenoShareFileFile file;

        public int ShareFileFolderID { get { return this.file.AldenoShareFileID; } }
        public int ALDENODrawerID { get { return this.file.AldenoDocId; } }
        public String Name { get { return this.file.DisplayName; } }
        /// <summary>
        /// The size may be null. UpdateStatusBar reads .Value, which throws when the size is null.
        /// </summary>
        public Int64? SizeInBytes { get { return this.file.SizeInBytes; } }
        public DateTime UploadedDate { get { return this.file.UploadedDate; } }
        public String Password { get { return this.file.Password; } set { this.file.Password = value; } }
        public MelreRaMessageType MessageType { get; set; }
        /// <summary>
        /// The event starts with an empty handler, so it can be raised without a null check.
        /// </summary>
        public event Action FileRetreivedFromMelreRa = () => { };

        public AldenoShareFileFileModel(AldenoShareFileFile file)
        {
            this.file = file;
        }

        private void UpdateStatusBar(string displayName, int percentage, string fileId)
        {
            // Bytes done equal size × percentage / 100. For example, 4000 bytes at 25% reports
            // 1000.
            weldeRel.Util.AldenoUtil.RunFileMoveStatusUpdateHandler(new Classes.UpdateFileStatusArgs(-1, displayName, this.SizeInBytes.Value, (long)(this.SizeInBytes.Value * (percentage / 100.0)), true, fileId, true));
        }
    }
}
