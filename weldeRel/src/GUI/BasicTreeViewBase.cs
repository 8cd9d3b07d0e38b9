namespace weldeRel.GUI
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The base of the tree nodes that are not cabinet items: searches and template folders. A
    /// node has a name and a parent, and raises property changes for its bindings.
    /// </summary>
    public abstract class BasicTreeViewBase : INotifyPropertyChanged, ICloneable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _displayName;

        private bool _isSelected;

        private bool _isExpanded;

        private BasicTreeViewBase _parent;

        protected BasicTreeViewBase(string dName)
        {
            _displayName = dName;
        }

        public virtual string DisplayName
        {
            get { return _displayName; }
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    Changed("DisplayName");
                }
            }
        }

        public BasicTreeViewBase Parent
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
            }
        }

        /// <summary>
        /// Marks a node cut to the clipboard, until it is pasted or the cut is cancelled.
        /// </summary>
        public bool IsCut
        {
            get { return _isCut; }
            set
            {
                if (_isCut != value)
                {
                    _isCut = value;
                    Changed("IsCut");
                }
            }
        }

        private bool _isCut;

        public virtual bool HasChildren => false;

        public virtual bool AllowDrop => true;

        /// <summary>
        /// The names from the top node down to this one, separated by '\'.
        /// </summary>
        public virtual string FullPath
        {
            get
            {
                if (Parent == null)
                    return DisplayName;
                return Parent.FullPath + "\\" + DisplayName;
            }
        }

        /// <summary>
        /// True when this node is folder or one of the nodes above it, so this node cannot be
        /// dropped into folder without making a loop.
        /// </summary>
        public virtual bool IsAncestor(AldenoTemplateFolderTreeViewView folder)
        {
            for (BasicTreeViewBase n = folder; n != null; n = n.Parent)
            {
                if (ReferenceEquals(n, this))
                    return true;
            }
            return false;
        }

        public virtual object Clone()
        {
            var copy = (BasicTreeViewBase)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }

        protected virtual void Changed(string propertyName)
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
