/*
 * Adapts a ShareFile document model to a row of the document grid. It maps the model's folder or
 * file kind to the name, size and creation-date cells. The view listens to its own PropertyChanged
 * event and, when a DisplayName, DateModified or SizeInBytes change arrives, raises notifications
 * under the names of the cells built from those values.
 */
using System;
using System.ComponentModel;
using taskFactory = System.Threading.Tasks.Task;
using System.ServiceModel.Channels;
using System.Windows;
using System.Windows.Threading;
using weldeRel.Data;
using weldeRel.GUI.Client;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel;
using weldeRel.Ext;

namespace weldeRel.GUI
{
    public class AldenoFolderContentShareFileDataGridViewView : AldenoDocDataGridView
    {
        public AldenoShareFileDocModel doc;

        public AldenoFolderContentShareFileDataGridViewView(AldenoShareFileDocModel doc)
            : base(doc)
        {
            this.doc = doc;
            // The handler is attached to this view's own event, so it reacts to whatever
            // notifications the base class or the view raises for those three names.
            PropertyChanged += View_PropertyChanged;
        }  

        public bool IsMessage()
        {
            return false;
        }
              

        public override ImageName Name
        {
            get
            {
                // A folder's name cell is built from the underlying AldenoDoc. A file gets a new
                // AldenoFile that carries only the display name.
                if (doc.DocType == DocType.ShareFileFolder)
                {
                    return new ImageNameDoc(doc.Doc);
                }
                return new ImageNameDoc(new AldenoFile() { DisplayName = doc.DisplayName});
            }
        }

        public override String Size
        {
            get
            {
                // A folder shows an empty size cell. A file's byte count is formatted with
                // ToFileSize.
                if (doc.DocType == DocType.ShareFileFolder)
                {
                    return String.Empty;
                }

                return doc.SizeInBytes.ToFileSize();
            }
        }

        public override DateTime CreatedOn
        {
            get
            {
                return doc.DateCreated;
            }
        }

        public override DocModelBase GetDoc()
        {
            return this.doc;
        }

        public String TagedFile { get { return null; } }

        public string CommentedImageUri
        {
            get
            {
                return null;
            }
        }

        private void View_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayName":
                    Changed("DisplayName");
                    Changed("Name");
                    break;
                case "DateModified":
                    // The model's DateModified drives the grid's LastModified column, so the two
                    // names differ here.
                    Changed("LastModified");
                    break;
                case "SizeInBytes":
                    Changed("Size");
                    break;
            }
        }
    }
}
