namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;

    using Classes;

    using Data;

    using Util;

    /// <summary>
    /// Tree node for a folder. Its sub-folders load from the model when it is first expanded, and
    /// a placeholder child stands in until they arrive.
    /// </summary>
    public class AldenoDirectoryTreeViewView : TreeViewViewBase, IContentGridDisplayLoadable, ITreeViewViewFolderActions, IDocPermissions
    {
        protected readonly bool _isInStoreDialogView;

        private readonly AldenoDirectoryModel _dir;

        private List<string> _iPath;

        public event Action ChildrenLoaded = () => { };

        public ObservableCollection<AldenoDirectoryTreeViewView> Children { get; set; }

        public AldenoDirectoryTreeViewView(AldenoDirectoryModel dir, bool isInStoreDialog = false)
        {
            _dir = dir;
            _isInStoreDialogView = isInStoreDialog;
            Children = new ObservableCollection<AldenoDirectoryTreeViewView>();
            if (_dir != null)
            {
                _dir.PropertyChanged += _dir_PropertyChanged;
                if (_dir.HasChildren)
                    Children.Add(new DummyTreeViewView());
            }
        }

        private void _dir_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayName":
                    Changed("Name");
                    Changed("DisplayName");
                    return;
                // A change to the model's folder list reloads the child nodes.
                case "Directories":
                    LoadContentFromServer(IsGoToLocation);
                    return;
                case "FilesAndDirectorys":
                    Changed("FilesAndDirectorys");
                    PostRefreshAction?.Invoke();
                    return;
                case "HasChildren":
                    Changed("HasChildren");
                    Changed("ImageUri");
                    return;
            }
        }

        public AldenoDirectoryModel DDir => _dir;

        public override DocModelBase Doc => _dir;

        public override long CabID => _dir.CabID;

        public override long DocID => _dir.DocID;

        public override string DisplayName
        {
            get { return _dir.DisplayName; }
            set { _dir.DisplayName = value; }
        }

        public override string ImageUri => ImageNameDoc.GenerateDocImageUri(_dir.Doc);

        public override bool HasChildren => _dir.HasChildren;

        public override bool HasDummyChild
        {
            get
            {
                // Children can change on the dispatcher while this runs on another thread, so a
                // failed read counts as "no placeholder".
                try
                {
                    return Children.Count == 1 && Children[0] is DummyTreeViewView;
                }
                catch
                {
                    return false;
                }
            }
        }

        public override List<AldenoDocModel> FilesAndDirectories
        {
            get
            {
                List<AldenoDocModel> ret = _dir.FilesAndDirectories;
                ret.ForEach(c => { c.ParentFolder = this; });
                return ret;
            }
        }

        public AldenoDocPermissions Permissions
        {
            get { return _dir.Doc.Permissions; }
            set { _dir.Doc.Permissions = value; }
        }

        public override void Refresh()
        {
            _dir.Refresh();
        }

        public override TreeViewViewBase FindNode(long docID)
        {
            if (docID == DocID)
                return this;
            foreach (var child in Children)
            {
                var ret = child.FindNode(docID);
                if (ret != null)
                    return ret;
            }
            return null;
        }

        protected override void LoadChildren()
        {
            if (!Monitor.TryEnter(LockLoadingChildren))
                return;
            try
            {
                List<AldenoDirectoryTreeViewView> folders = _dir.Directories
                    .ConvertAll(d => new AldenoDirectoryTreeViewView(d, _isInStoreDialogView));
                folders.Sort((x, y) => LogicalStringSorter.Compare(x.DisplayName, y.DisplayName));
                if (System.Windows.Application.Current == null)
                    return;
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                {
                    BeforeLoadChildren();
                    Children.Clear();
                    foreach (var f in folders)
                    {
                        f.Parent = this;
                        if (f.DocID == SelectedChildID)
                        {
                            f.IsSelected = true;
                            SelectedChildID = -1;
                        }
                        Children.Add(f);
                    }
                }));
                ChildrenLoaded();
            }
            catch (Exception e)
            {
                DebugLogger.WriteException(e);
            }
            finally
            {
                Monitor.Exit(LockLoadingChildren);
            }
        }

        /// <summary>
        /// Expands along a path of folder names, taking the first name at this level and passing
        /// the rest down; an empty path selects this node.
        /// </summary>
        public void Expand(List<string> iPath)
        {
            if (HasDummyChild)
            {
                _iPath = iPath;
                ChildrenLoaded += ExpandOnLoaded;
                System.Threading.Tasks.Task.Factory.StartNew(LoadChildren);
            }
            else
                ExpandChildren(iPath);
        }

        private void ExpandOnLoaded()
        {
            ChildrenLoaded -= ExpandOnLoaded;
            ExpandChildren(_iPath);
        }

        private void ExpandChildren(List<string> iPath)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    if (iPath != null && iPath.Count > 0)
                    {
                        var wantedNode = iPath[0].Trim();
                        iPath.RemoveAt(0);
                        var dirTree = Children.FirstOrDefault(c => c.DisplayName == wantedNode);
                        if (dirTree != null)
                            dirTree.Expand(iPath);
                    }
                    else
                    {
                        IsSelected = true;
                        Refresh();
                    }
                    IsExpanded = true;
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "Attempting to expand to node in AldenoDirectoryTreeViewView");
                }
            }));
        }

        /// <summary>
        /// Expands this node and, when recursive, every folder below it as it loads.
        /// </summary>
        public void ExpandAllChildren(bool recursive)
        {
            if (HasDummyChild)
            {
                Action onLoaded = null;
                onLoaded = () =>
                {
                    ChildrenLoaded -= onLoaded;
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => ExpandAllChildren(recursive)));
                };
                ChildrenLoaded += onLoaded;
                System.Threading.Tasks.Task.Factory.StartNew(LoadChildren);
                return;
            }
            IsExpanded = true;
            if (recursive)
                foreach (var c in Children)
                    c.ExpandAllChildren(true);
        }

        /// <summary>
        /// Collapses this node and, when recursive, every node below it.
        /// </summary>
        public void CollapseAllChildren(bool recursive)
        {
            IsExpanded = false;
            if (recursive)
                foreach (var c in Children)
                    c.CollapseAllChildren(true);
        }

        public void AddDummyIfEmpty()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                _dir.HasChildren = true;
                if (Children.Count < 1)
                    Children.Add(new DummyTreeViewView());
            }));
        }

        public void AldenoDirectoryCreate(AldenoDirectory theDir)
        {
            _dir.AldenoDirectoryCreate(theDir);
        }

        public void Delete()
        {
            _dir.Delete();
        }
    }

    /// <summary>
    /// Tree node for a drawer: a folder node whose model is a drawer.
    /// </summary>
    public class AldenoDrawerTreeViewView : AldenoDirectoryTreeViewView
    {
        public AldenoDrawerTreeViewView(AldenoDrawerModel drawer, bool isInStoreDialog)
            : base(drawer, isInStoreDialog)
        {
        }

        public AldenoDrawerModel Drawer => DDir as AldenoDrawerModel;

        private bool? _isChecked = false;

        /// <summary>
        /// The drawer's check box in trees that pick several drawers.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                Changed("IsChecked");
            }
        }

        public bool HasMelreRaFolder => Drawer != null && Drawer.HasMelreRaFolder;
    }
}
