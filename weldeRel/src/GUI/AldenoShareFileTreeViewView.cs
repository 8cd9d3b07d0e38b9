/*
 * Represents one ShareFile folder as a node in the directory tree. The constructor starts a
 * background task. That task asks the model for its children, waits until the model reports them
 * loaded, copies the model's file list and adds a child node for each child folder on the UI
 * dispatcher. Model property changes are forwarded, and UpdateMelreRaFolders triggers
 * LoadChildren. LoadChildren rebuilds Children under the LockLoadingChildren monitor and detaches
 * the replaced nodes from their models. _childrenIds, guarded by _lockChildrenIds, records which
 * DocIDs are already present so that duplicates are dropped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using weldeRel.Data;
using weldeRel.Classes;
using weldeRel.Util;
using weldeRel.Classes.Data;
using pelvaLia;
using System.Xml.Serialization;
using aldenoShareFileApi;
using weldeRel.Classes.Util.ShareFile;

namespace weldeRel.GUI
{
    public class AldenoShareFileTreeViewView : AldenoDirectoryTreeViewView
    {
        /// <summary>
        /// This node stays subscribed to the folder view model's PropertyChanged until
        /// DetachFromModel runs.
        /// </summary>
        private AldenoShareFileFolderViewModel model;

        public override bool IsGoToLocation
        {
            get { return _isGoToLocation; }
            set
            {
                _isGoToLocation = value;
            }
        }

        #region Data

        private bool _isInStoreDialog;
        private bool _isGoToLocation;
        private bool firstTime = true;
        private object _lockChildrenIds = new object();
        /// <summary>
        /// Maps each child's DocID to its display name and is used only to reject duplicate ids.
        /// Every access goes through _lockChildrenIds because it is touched from both the
        /// background and UI threads.
        /// </summary>
        private Dictionary<long, string> _childrenIds = new Dictionary<long, string>();
        #endregion

        #region Constructor Destructor

        public AldenoShareFileTreeViewView(AldenoShareFileFolderViewModel model)
            : base(null)
        {
            this.Children = new ObservableCollection<AldenoDirectoryTreeViewView>();
            this.model = model;

            this._docId = model.DocId;

            this.model.PropertyChanged += new PropertyChangedEventHandler(_folder_PropertyChanged);

            // Loading runs in the background, so the constructor returns before any children
            // exist. Each child node built there starts its own load in turn.
            LoadShareFileChildren();

            IsGoToLocation = false;
        }

        private void LoadShareFileChildren()
        {
            Task task = new Task(() =>
            {
                model.GetChildren();
                int counter = 0;
                // Waits in 100 ms steps with no upper bound until the model sets ChildrenLoaded.
                while (!Model.ChildrenLoaded)
                {
                    Thread.Sleep(100);
                    counter++;
                }

                int id = 1;
                // Appends to the list rather than replacing it.
                FilesAndDirectories.AddRange(Model.FilesAndDirectories);
                foreach (AldenoShareFileFolderViewModel item in model.Children)
                {
                    // Overwrites each child's DocId with 1, 2, 3, … in collection order. For
                    // example, three children get 1, 2 and 3, whatever ids they had before.
                    item.DocId = id;

                    // Invoke is synchronous, so each node is built and added on the UI thread
                    // before the next id is assigned.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        AddShareFileFolder(new AldenoShareFileTreeViewView(item));
                    }));

                    id++;
                }
            });
            task.Start();
        }

        private void _folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "DisplayName":
                    Changed("Name");
                    Changed("DisplayName");
                    break;
                case "UpdateMelreRaFolders":
                    Changed("UpdateMelreRaFolders");
                    // A folder update rebuilds the child nodes from the model's current children.
                    LoadChildren();
                    break;
                case "UpdateMelreRaFiles":
                    Changed("UpdateMelreRaFiles");
                    if (this.PostRefreshAction != null)
                    {
                        PostRefreshAction();
                    }
                    break;
                default:
                    // Any other property name is forwarded unchanged.
                    Changed(e.PropertyName);
                    break;
            }
        }

        #endregion

        public bool IsMapped()
        {
            return false;
        }
   
        public AldenoShareFileFolderViewModel Model { get { return model; } }

        public override long CabID
        {
            get { return model.CabId; }
        }

        public override String DisplayName
        {
            get { return model.DisplayName; }
        }

        private long _docId { get; set; }
        public override long DocID
        {
            get { return _docId; }
        }

        /// <summary>
        /// Reflects the current Children count, so it stays false until the background load has
        /// added nodes.
        /// </summary>
        public override bool HasChildren {  get {  return Children.Count > 0;  }}
        public override bool HasDummyChild { get { return false; } }
        public override String TooltipText { get { return "ShareFile Folder"; } }
        public override string ImageUri { get { return "/melvaLia;component/GUI/Client/Resource/ShareFileFolder.png"; } }

        public override void Refresh()
        {
            this.model.Refresh();
        }

        public override TreeViewViewBase FindNode(long docID)
        {
            // Returns null for any id, so no lookup runs through this subtree.
            return null;
        }
        
        #region Endless Scrolling Publics

        private  List<AldenoDocModel> _filesAndDirectories = new List<AldenoDocModel>();
        public override List<AldenoDocModel> FilesAndDirectories
        {
            get
            {
                return _filesAndDirectories;
            }
        }

        #endregion

        /// <summary>
        /// Exposes the model's collection itself, so changes to it show here directly.
        /// </summary>
        public ObservableCollection<AldenoShareFileFolderViewModel> MelreRaFiles { get { return model.Children; } }

        
        #region ILoadData from server

        public override List<AldenoPredefinedName> LoadDefinedWordsFromServer()
        {
            return new List<AldenoPredefinedName>();
        }

        #region IEndlessScrolling

        List<AldenoShareFileTreeViewView> _foldersToLoad = new List<AldenoShareFileTreeViewView>();

        /// <summary>
        /// Takes the folders loaded by the model and assigns them to the children.
        /// </summary>
        protected override void LoadChildren()
        {
            // When another load holds the monitor, this call returns at once and this reload
            // request is dropped.
            if(Monitor.TryEnter(LockLoadingChildren))
            {
                try
                {
                    // Without an application there is no dispatcher to update Children. The
                    // finally block still releases the monitor.
                    if(Application.Current == null)
                    {
                        return;
                    }

                    _foldersToLoad.Clear();
                    int i = 0;
                    foreach (AldenoShareFileFolderViewModel folder in model.Children)
                    {
                        // Folders whose DocId is 0 get −1, −2, … in order, and others keep their
                        // ids. For example, ids 0, 5, 0 become −1, 5, −2.
                        if(folder.DocId == 0)
                        {
                            folder.DocId = --i;
                        }
                        
                        // Only folders flagged IsShareFileFolder get a tree node.
                        if (folder.IsShareFileFolder)
                        {
                            // _foldersToLoad is cleared at the start of each reload; the id check
                            // in AddItemsToChildren keeps only the first node per id.
                            _foldersToLoad.Add(new AldenoShareFileTreeViewView(folder));
                        }      
                    }

                   // Invoke blocks this thread until the UI-side clear and add finish, so the −6
                   // check below sees the new ids.
                   Application.Current.Dispatcher.Invoke(new Action(() =>
                     {
                         lock (_lockChildrenIds)
                         {
                             this._childrenIds.Clear();
                             foreach (AldenoDirectoryTreeViewView child in Children)
                             {
                                 AldenoShareFileTreeViewView shareFileChild = child as AldenoShareFileTreeViewView;
                                 if (shareFileChild != null)
                                 {
                                     // The old nodes stop listening to their models before they
                                     // are removed, so removed subtrees no longer react to model
                                     // changes.
                                     shareFileChild.DetachFromModel();
                                 }
                             }
                             Children.Clear();

                             this.BeforeLoadChildren();
                         }
                         // Runs outside the clearing lock because AddItemsToChildren takes the
                         // lock for each item.
                         AddItemsToChildren(_foldersToLoad.ToArray());
                     }));

                    bool containsLoadMore = false;
                    lock (_lockChildrenIds)
                    {
                        // ChildrenLoaded is raised only when no child was added with id −6.
                        containsLoadMore = _childrenIds.ContainsKey(-6);
                    }

                    if (!containsLoadMore)
                    {
                        ChildrenLoaded();
                    }
                }
                finally
                {
                    // The monitor is released on every path, including the early return.
                    Monitor.Exit(LockLoadingChildren);
                }
            }
        }
        #endregion// IEndlessScrolling

        /// <summary>
        /// Add loaded datas to children with safety.
        /// </summary>
        /// <param name="param"></param>
        private void AddItemsToChildren(Object param)
        {
            AldenoShareFileTreeViewView[] items = param as AldenoShareFileTreeViewView[];

            foreach(AldenoShareFileTreeViewView item in items)
            {
                // Each item gets this node as Parent. A child whose DocID matches a positive
                // SelectedChildID is marked selected.
                item.Parent = this;

                if (SelectedChildID > 0 && item.DocID == SelectedChildID)
                {
                    item.IsSelected = true;
                }

                lock (_lockChildrenIds)
                {
                    // The first node per id wins, and later ones are detached and discarded. For
                    // example, two folders with id 3 yield one node.
                    if (!_childrenIds.ContainsKey(item.DocID))
                    {
                        _childrenIds.Add(item.DocID, item.DisplayName);
                        Children.Add(item);
                    }
                    else
                    {
                        item.DetachFromModel();
                    }
                }
            }
        }

        /// <summary>
        /// Adds one folder node built by the initial load; ids already present are skipped.
        /// </summary>
        private void AddShareFileFolder(AldenoShareFileTreeViewView folder)
        {
            AddItemsToChildren(new AldenoShareFileTreeViewView[] { folder });
        }

        protected override void BeforeLoadChildren()
        {
            base.BeforeLoadChildren();
        }

        private void DetachFromModel()
        {
            // Unsubscribes this node and then recurses into ShareFile children, so the whole
            // subtree stops listening.
            model.PropertyChanged -= _folder_PropertyChanged;
            lock (_lockChildrenIds)
            {
                foreach (AldenoDirectoryTreeViewView child in Children)
                {
                    AldenoShareFileTreeViewView shareFileChild = child as AldenoShareFileTreeViewView;
                    if (shareFileChild != null)
                    {
                        shareFileChild.DetachFromModel();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// The event starts with an empty handler, so LoadChildren can raise it without a null
        /// check.
        /// </summary>
        public event Action ChildrenLoaded = () => { };
    }
}
