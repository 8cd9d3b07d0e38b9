/*
 * Turns a melrera file model into a document grid row. The name, size and created date it shows
 * are read from the wrapped file each time they are asked for. GetDoc and the tag and comment
 * image properties yield null. Change notices raised on the row are passed on under the column
 * names the grid binds, so a DisplayName change also refreshes Name.
 */
namespace weldeRel.GUI
{
    using System.ComponentModel;

    using Data;

    using Ext;

    /// <summary>
    /// Grid row for a file in a melrera. Its values come from the wrapped secure file, not
    /// from the empty AldenoFile passed to the base.
    /// </summary>
    public class AldenoFolderContentMelreRaDataGridViewView : AldenoDocDataGridView
    {
        public AldenoMelreRaFileModel file;

        public AldenoFolderContentMelreRaDataGridViewView(AldenoMelreRaFileModel file)
            : base(new AldenoDocModel(new AldenoFile()))
        {
            this.file = file;

            PropertyChanged += View_PropertyChanged;
        }

        public bool IsMessage()
        {
            // Any message type other than None counts as a message.
            if (file.MessageType == MelreRaMessageType.None)
                return false;
            else
                return true;
        }

        public override ImageName Name
        {
            get
            {
                // A new image name is built on every read, so a rename of the wrapped file shows
                // the next time Name is notified.
                return new MelreRaImageNameDoc(new AldenoFile { DisplayName = file.Name}, file.MessageType);
            }
        }

        public override string Size { get { return file.SizeInBytes.ToFileSize(); } }

        public override System.DateTime CreatedOn { get { return file.UploadedDate; } }

        public override DocModelBase GetDoc()
        {
            return null;
        }

        public string TagedFile => null;

        public string CommentedImageUri => null;

        private void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This maps property names to the names of the bound columns: DateModified refreshes
            // LastModified and SizeInBytes refreshes Size.
            switch (e.PropertyName)
            {
                case "DisplayName":
                    Changed("DisplayName");
                    Changed("Name");
                    break;
                case "DateModified":
                    Changed("LastModified");
                    break;
                case "SizeInBytes":
                    Changed("Size");
                    break;
            }
        }
    }
}
