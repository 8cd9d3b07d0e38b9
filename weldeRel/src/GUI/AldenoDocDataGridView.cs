namespace weldeRel.GUI
{
    using System;
    using System.ComponentModel;

    using Commands;

    using Data;

    using Ext;

    /// <summary>
    /// One row of a content grid: a drawer, folder or file with the values its columns show. A
    /// change on the model is raised again under the column names (DisplayName as Name,
    /// DateModified as LastModified, SizeInBytes as Size).
    /// </summary>
    public class AldenoDocDataGridView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private readonly AldenoDocModel _doc;

        private string _path;

        public AldenoDocDataGridView(AldenoDocModel doc)
        {
            _doc = doc;
            if (_doc != null)
                _doc.PropertyChanged += Doc_PropertyChanged;
        }

        private void Doc_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayName":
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

        public string DisplayName => _doc.DisplayName;

        /// <summary>
        /// The kind of item the row shows.
        /// </summary>
        public DocType Type => _doc.DocType;

        public virtual ImageName Name => new ImageNameDoc(_doc.Doc);

        /// <summary>
        /// The file size in readable units; folders and drawers show none.
        /// </summary>
        public virtual string Size => _doc.DocType == DocType.File ? _doc.Doc.SizeInBytes.ToFileSize() : string.Empty;

        public virtual DateTime CreatedOn => _doc.Doc.DateCreated;

        public virtual DateTime LastModified => _doc.Doc.DateModified;

        /// <summary>
        /// Where the item lives (drawer and folders), read from the server on first use.
        /// </summary>
        public string Path
        {
            get
            {
                if (_path == null)
                    _path = _doc.GetLogicalPath();
                return _path;
            }
        }

        public DateTime RetentionDate => _doc.Doc.RetentionDate;

        public SuggestedRetentionAction SuggestedAction => _doc.Doc.RetentionSuggestedAction;

        public virtual DocModelBase GetDoc()
        {
            return _doc;
        }

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
