using System.ComponentModel;
using weldeRel.Data;

namespace weldeRel.GUI
{
    /// <summary>
    /// The base of the view models that stand for one cabinet item (cabinet, drawer, folder or
    /// file) in trees, grids and dialogs. Doc is the data the server sent for it.
    /// </summary>
    public abstract class DocModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual AldenoDoc Doc { get; set; }

        public virtual long DocID
        {
            get { return Doc != null ? Doc.DocID : -1; }
        }

        public virtual long CabID
        {
            get { return Doc != null ? Doc.CabinetID : -1; }
        }

        public virtual string DisplayName
        {
            get { return Doc != null ? Doc.DisplayName : string.Empty; }
            set
            {
                if (Doc != null && Doc.DisplayName != value)
                {
                    Doc.DisplayName = value;
                    Changed("DisplayName");
                }
            }
        }

        public virtual DocType DocType
        {
            get { return Doc != null ? Doc.DocType : DocType.All; }
        }

        /// <summary>
        /// The tree node (or other container) the item was listed under; it is refreshed after the
        /// item moves away.
        /// </summary>
        public IRefreshable ParentFolder { get; set; }

        /// <summary>
        /// The profile the item's data follows.
        /// </summary>
        public virtual long ProfileID
        {
            get { return Doc.ProfileID; }
            set { Doc.ProfileID = value; }
        }

        /// <summary>
        /// Whether a paste of the item from the clipboard moves it (cut) or copies it.
        /// </summary>
        public Commands.MoveType MoveAction { get; set; }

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
