namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading.Tasks;

    using Classes.Data;

    using Data;

    using Infragistics.Controls.Menus;

    /// <summary>
    /// The base of the cabinet / drawer / folder tree nodes. A node loads its children when it is
    /// first expanded while it shows only the "loading" placeholder; subclasses say how.
    /// </summary>
    public abstract class TreeViewViewBase : INotifyPropertyChanged, IAldenoTreeViewContentLoadable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isSelected;

        private bool _isExpanded;

        private IAldenoTreeViewContentLoadable _parent;

        /// <summary>
        /// Held while the children load, so overlapping loads skip instead of queueing.
        /// </summary>
        protected readonly object LockLoadingChildren = new object();

        public abstract long CabID { get; }

        public abstract long DocID { get; }

        public virtual string DisplayName { get; set; }

        public virtual string ImageUri
        {
            get { return string.Empty; }
        }

        public virtual string TooltipText
        {
            get { return DisplayName; }
        }

        public virtual bool HasChildren
        {
            get { return false; }
        }

        public virtual bool HasDummyChild
        {
            get { return false; }
        }

        public virtual bool IsGoToLocation { get; set; }

        /// <summary>
        /// The names from the top of the tree down to this node, separated by '\'.
        /// </summary>
        public virtual string FullPath
        {
            get
            {
                if (Parent == null || string.IsNullOrEmpty(Parent.FullPath))
                    return DisplayName;
                return Parent.FullPath + "\\" + DisplayName;
            }
        }

        public virtual DocModelBase Doc
        {
            get { return null; }
        }

        public virtual List<AldenoDocModel> FilesAndDirectories
        {
            get { return new List<AldenoDocModel>(); }
        }

        public IAldenoTreeViewContentLoadable Parent
        {
            get { return _parent; }
            set
            {
                if (_parent != value)
                {
                    _parent = value;
                    Changed("Parent");
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    Changed("IsSelected");
                }
            }
        }

        /// <summary>
        /// Expanding a node that shows only the placeholder loads its children off the UI thread.
        /// </summary>
        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded != value)
                {
                    _isExpanded = value;
                    Changed("IsExpanded");
                }
                if (value && HasDummyChild)
                    Task.Factory.StartNew(() => LoadContentFromServer(IsGoToLocation));
            }
        }

        public Action PostRefreshAction { get; set; }

        public long SelectedChildID { get; set; }

        public AldenoFileModel FileToSelect { get; set; }

        /// <summary>
        /// The XamDataTree node that shows this item, once the tree has created it.
        /// </summary>
        public XamDataTreeNode XamNode { get; set; }

        public long GetID()
        {
            return DocID;
        }

        public virtual void Refresh()
        {
        }

        public virtual TreeViewViewBase FindNode(long docID)
        {
            return docID == DocID ? this : null;
        }

        public virtual void SortChildren()
        {
        }

        protected virtual void BeforeLoadChildren()
        {
        }

        protected virtual void LoadChildren()
        {
        }

        public virtual void LoadContentFromServer(bool isGoToLocation)
        {
            LoadChildren();
        }

        /// <summary>
        /// The defined words (predefined names) offered for new items below this node.
        /// </summary>
        public virtual List<AldenoPredefinedName> LoadDefinedWordsFromServer()
        {
            return new List<AldenoPredefinedName>();
        }

        protected void Changed(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
