/*
 * Shows a cabinet as a tree node whose drawer children are filled in from the wrapped cabinet
 * model. A dummy child marks a cabinet whose drawers are not loaded yet. When the model reports a
 * Drawers change, LoadChildren sorts the drawers and swaps Children on the UI dispatcher, and it
 * records each added id in a lock-guarded dictionary that the add paths check before adding.
 * Expand walks a path of drawer names; if only the dummy is present, it first waits for
 * ChildrenLoaded. A drawer missing from Children is pulled from the local list or the server
 * before the walk goes down into it. The refresh methods all pass through to the model.
 */
namespace weldeRel.GUI
    {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;

    using Classes;

    using Classes.Util;

    using Commands;

    using Data;

    using Ext;

    using Infragistics.Controls.Menus;

    using Settings;

    using Util;

    public class CabinetTreeViewView : TreeViewViewBase, IContentGridDisplayLoadable, IRefreshable, ICabinetPermissions
    {
        /// <summary>
        /// Maps the ids of drawers already in Children to their display names. The add paths use it
        /// to skip duplicates, and ExpandChildren uses it to look up names. It is guarded by
        /// _lockChildrenIds because LoadChildren reads it off the UI thread.
        /// </summary>
        private Dictionary<long, string> _childrenIds = new Dictionary<long, string>();

        /// <summary>
        /// Holds the model's drawers, reordered by SortChildren. Its count is also compared with
        /// the server item limit to pick the icon and the tooltip.
        /// </summary>
        private List<AldenoDrawerTreeViewView> _drawersToLoad;

        private object _lockChildrenIds = new object();

        /// <summary>
        /// LoadChildrenThreadProcess checks this between steps so a load can stop part way.
        /// </summary>
        private bool _cancelLoad;

        /// <summary>
        /// Sets the batch size for LoadChildrenThreadProcess. With 25 drawers it posts 10, pauses,
        /// posts 10, pauses, then posts the last 5 after the loop.
        /// </summary>
        private const int LoadIncrement = 10;

        /// <summary>
        /// Sets the pause in milliseconds between posted batches, which gives the UI thread time to
        /// draw each batch.
        /// </summary>
        private const int LoadPauseTime = 200;

        private System.Nullable<bool> isChecked = false;

        /// <summary>
        /// Starts with an empty delegate so raising the event needs no null check.
        /// </summary>
        public event Action ChildrenLoaded = () => { };

        public string SearchFilter {
            get {
                return _cab.SearchFilter;
            }
            set {
                _cab.SearchFilter = value;
            }
        }

        public long SelectedChildID { get; set; }

        private List<string> _iPath;

        private bool _isInStoreDialog;

        private AldenoCabinetModel _cab;

        public ObservableCollection<AldenoDrawerTreeViewView> Children { get; set; }

        public System.Nullable<bool> IsChecked {
            get {
                return isChecked;
            }
            set {
                isChecked = value;
                Changed("IsChecked");
            }
        }

        public CabinetTreeViewView(AldenoCabinet cab, bool isInStoreDialog)
        {
            _isInStoreDialog = isInStoreDialog;
            Children = new ObservableCollection<AldenoDrawerTreeViewView>();
            _cab = new AldenoCabinetModel(cab, isInStoreDialog);
            _cab.PropertyChanged += _cab_PropertyChanged;
            // The dummy gives the node an expander before its drawers are read, and HasDummyChild
            // later detects it.
            if (cab.HasChildren)
                Children.Add(new DummyTreeViewView());
            IsGoToLocation = false;
        }

        private void _cab_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A Drawers change reloads the children. A FilesAndDirectorys change notifies first
            // and then runs PostRefreshAction, if one is set.
            switch (e.PropertyName)
            {
                case "DisplayName":
                    Changed("Name");
                    Changed("DisplayName");
                    return;
                case "Drawers":
                    LoadContentFromServer(IsGoToLocation);
                    return;
                case "FilesAndDirectorys":
                    Changed("FilesAndDirectorys");
                    PostRefreshAction?.Invoke();
                    return;
            }
        }

        public override DocModelBase Doc => _cab;

        public AldenoCabinetModel DCab => _cab;

        public override long CabID  =>  _cab.CabID;

        public override long DocID  =>  _cab.DocID;

        public override string DisplayName {
            get {
                return _cab.DisplayName;
            } set {
                if (_cab.DisplayName != value)
                {
                    _cab.DisplayName = value;
                    Changed("DisplayName");
                }
            }
        }

        public override string ImageUri {
            get {
                // When the drawer count reaches the server's per-request limit, the add icon
                // replaces the plain icon. For example, a limit of 500 with 500 drawers loaded
                // shows cabinet_add16x16.png.
                if (_drawersToLoad != null && _drawersToLoad.Count >= ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).ItemsReturnedFromServerLimit)
                    return "/weldeRel;component/GUI/Client/Resource/cabinet_add16x16.png";
                else
                    return "/weldeRel;component/GUI/Client/Resource/cabinet.png";
            }
        }

        public override string TooltipText {
            get {
                // This uses the same limit test as ImageUri, so the icon and the tooltip change
                // together.
                if (_drawersToLoad != null && _drawersToLoad.Count >= ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).ItemsReturnedFromServerLimit)
                    return ResourceUtility.RetrieveResource("ItemsCountLimitReached");
                return base.TooltipText;
            }
        }

        public override bool HasChildren {
            get {
                // A null model is treated as having children.
                if (_cab == null)
                    return true;
                return _cab.HasChildren;
            }
        }

        public override bool HasDummyChild {
            get {
                try {
                    // The node counts as unloaded only when its single child is a dummy, and any
                    // exception while reading Children yields false.
                    return Children.Count == 1 && Children[0] is DummyTreeViewView;
                } catch {
                    return false;
                }
            }
        }

        private bool _showDragHighlight;

        public bool ShowDragHighlight {
            get {
                return _showDragHighlight;
            } set {
                if (_showDragHighlight != value)
                {
                    _showDragHighlight = value;
                    Changed("ShowDragHighlight");
                }
            }
        }

        public void Delete()
        {
            _cab.Delete();
        }

        public override TreeViewViewBase FindNode(long docID)
        {
            // The search is depth first: it checks this node, then each drawer subtree in Children
            // order, and returns the first match or null.
            if (docID == DocID)
                return this;
            if (Children == null) return null;
            TreeViewViewBase ret = null;
            foreach (var child in Children)
            {
                ret = child.FindNode(docID);
                if (ret != null)
                    return ret;
            }
            return ret;
        }

        private bool _isGoToLocation;
        public override bool IsGoToLocation {
            get {
                return _isGoToLocation;
            }
            set {
                _isGoToLocation = value;
            }
        }

        public override void Refresh()
        {
            _cab.Refresh();
        }

        /// <summary>
        /// Refreshes on the calling thread; ChildrenLoaded is raised once the drawers are in.
        /// </summary>
        public void RefreshSync()
        {
            _cab.Refresh();
        }

        /// <summary>
        /// Shows the cabinet and drawers the caller already read from the server (several
        /// cabinets are read in one batch).
        /// </summary>
        public void Refresh(AldenoCabinet cabinet, List<AldenoDrawer> drawers)
        {
            _cab.Refresh(cabinet, drawers);
        }

        public void RefreshOnNewThread()
        {
            // With a search filter set, the dummy is cleared on the UI thread so the filtered
            // cabinet stops showing the placeholder. The model refresh then runs on a pool thread.
            if (!string.IsNullOrWhiteSpace(_cab.SearchFilter) && HasDummyChild)
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                {
                    Children.Clear();
                }));
            System.Threading.Tasks.Task.Factory.StartNew(_cab.Refresh);
        }

        public void AldenoDrawerCreate(AldenoDrawer theDrawer)
        {
            _cab.AldenoDrawerCreate(theDrawer);
        }

        public override void SortChildren()
        {
            // The base sort runs first, then _drawersToLoad is rebuilt. Every DisplayName must be
            // non-empty, because Substring(0, 1) is taken from each one.
            base.SortChildren();
            var drawersStartingWithNumbers = new List<AldenoDrawerTreeViewView>();
            var drawersNonNumbers = new List<AldenoDrawerTreeViewView>();
            foreach (var d in _drawersToLoad)
            {
                // The test keeps characters between '/' and ':', which are the digits 0 to 9. So
                // "10 Misc" and "2 Tax" go to the digit list and "Archive" goes to the other list.
                if (Convert.ToChar(d.DisplayName.Substring(0, 1)) > '/' && Convert.ToChar(d.DisplayName.Substring(0, 1)) < ':')
                    drawersStartingWithNumbers.Add(d);
                else
                    drawersNonNumbers.Add(d);
            }

            drawersStartingWithNumbers.Sort(delegate (AldenoDrawerTreeViewView x, AldenoDrawerTreeViewView y)
            {
                return LogicalStringSorter.Compare(x.DisplayName, y.DisplayName);
            });
            var drawersNonNumbersSorted = drawersNonNumbers.OrderBy(w => w.DisplayName);
            var ret = new List<AldenoDrawerTreeViewView>();
            // Names that start with a digit come first, ordered by LogicalStringSorter. The rest
            // follow, ordered by OrderBy on the name.
            ret.AddRange(drawersStartingWithNumbers);
            ret.AddRange(drawersNonNumbersSorted);
            _drawersToLoad = ret;
        }

        protected override void LoadChildren()
        {
            // TryEnter returns at once when another load holds the lock. An overlapping call then
            // does nothing and raises no ChildrenLoaded, rather than waiting to load again.
            if (Monitor.TryEnter(LockLoadingChildren))
            {
                try
                {
                    // The drawer list is read from the model before the UI work, so the icon and
                    // tooltip limit checks see the new count.
                    _drawersToLoad = _cab.Drawers;
                    Changed("ImageUri");
                    Changed("TooltipText");

                    // Children is bound to the UI, so the clear, sort and refill run synchronously
                    // on the dispatcher. The id map is cleared under its lock together with
                    // Children so the two stay in step.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate {
                        lock (_lockChildrenIds)
                        {
                            _childrenIds.Clear();
                            Children.Clear();
                        }
                        SortChildren();
                        AddItemsToChildren(_drawersToLoad.ToArray());
                    }));
                    bool cIdContainsAllValue = false;
                    lock (_lockChildrenIds)
                    {
                        // ChildrenLoaded listeners, such as ExpandOnLoaded, run only when no entry
                        // with key -5 was added.
                        cIdContainsAllValue = _childrenIds.ContainsKey(-5);
                    }
                    if (!cIdContainsAllValue)
                        ChildrenLoaded();
                }
                finally
                {
                    Monitor.Exit(LockLoadingChildren);
                }
            }
        }

        /// <summary>
        /// This loads children in batches: it clears Children synchronously, raises ChildrenLoaded
        /// before any drawer is added, then posts the drawers a batch at a time. It returns early
        /// whenever _cancelLoad is set or the application has gone away.
        /// </summary>
        private void LoadChildrenThreadProcess()
        {
            if (_cancelLoad) return;
            if (System.Windows.Application.Current == null) return;
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                lock (_lockChildrenIds)
                {
                    Children.Clear();
                    _childrenIds.Clear();
                }
            }));
            ChildrenLoaded();
     
            List<AldenoDrawerTreeViewView> drawersToAdd = new List<AldenoDrawerTreeViewView>(LoadIncrement);
            try
            {
                foreach (var drawerTree in _drawersToLoad)
                {
                    if (_cancelLoad) return;
                    drawersToAdd.Add(drawerTree);
                    if (_cancelLoad) return;
                    if (drawersToAdd.Count >= LoadIncrement)
                    {
                        if (System.Windows.Application.Current == null) return;
                        // ToArray takes a snapshot for the queued call, because drawersToAdd is
                        // cleared and reused right after.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<object>(AddItemsToChildren), drawersToAdd.ToArray());
                        drawersToAdd.Clear();
                        if (_cancelLoad) return;
                        System.Threading.Thread.Sleep(LoadPauseTime);
                        if (_cancelLoad) return;
                    }
                }
                if (drawersToAdd.Count > 0)
                {
                    if (System.Windows.Application.Current == null) return;
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action<object>(AddItemsToChildren), drawersToAdd.ToArray());
                }
            }
            catch (InvalidOperationException)
            { }
            catch (Exception e)
            {
                DebugLogger.WriteException(e);
            }
        }

        /// <summary>
        /// This runs on the UI thread. param must be an AldenoDrawerTreeViewView array; any other
        /// type makes the as-cast give null and the foreach throw.
        /// </summary>
        private void AddItemsToChildren(object param)
        {
            foreach (var t in param as AldenoDrawerTreeViewView[])
            {
                t.Parent = this;
                // Only the first drawer whose id matches SelectedChildID is selected, because the
                // id is then reset to -1.
                if (t.DocID == SelectedChildID) {
                    t.IsSelected = true;
                    SelectedChildID = -1;
                }
                lock (_lockChildrenIds)
                {
                    if (!_childrenIds.ContainsKey(t.DocID))
                    {
                        Children.Add(t);
                        _childrenIds.Add(t.DocID, t.DisplayName);
                    }
                }
            }
        }

        public void Expand(List<string> iPath)
        {
            // If the drawers are not loaded, the path is stored and ExpandOnLoaded is hooked so
            // the walk goes on after LoadChildren. If LoadChildren is skipped because another load
            // holds the lock, the handler stays hooked until a later load raises the event.
            if (!IsExpanded && HasDummyChild)
            {
                _iPath = iPath;
                ChildrenLoaded += ExpandOnLoaded;
                LoadChildren();
            }
            else
                ExpandChildren(iPath);
        }

        private void ExpandChildren(List<string> iPath)
        {
        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
            {
                try
                {
                    // Each level takes off the first name and hands the rest of the path to the
                    // matching drawer. For example, ["Drawer A", "Sub"] expands Drawer A here and
                    // passes ["Sub"] down. The caller's list is used up in place, and an empty
                    // path selects this cabinet and refreshes it.
                    if (iPath.Count > 0)
                    {
                        var wantedNode = iPath[0].Trim();
                        iPath.RemoveAt(0);
                        // A name not yet among the children is fetched and placed at the top of
                        // Children before the query below runs.
                        if (!_childrenIds.ContainsValue(wantedNode))
                        {
                            AttemptToPreLoad(wantedNode);
                        }
                        var query = from c in Children where c.DisplayName == wantedNode select c;
                        if (query.Count() > 0)
                        {
                            var dirTree = query.First();
                            try
                            {
                                // This activates the tree-control node bound to the drawer so the
                                // control highlights it. A failure is logged and does not stop the
                                // expand.
                                var q = from n in XamNode.Nodes where n.Data == dirTree select n;
                                if (q.First() != null)
                                    q.First().IsActive = true;
                            }
                            catch (Exception e)
                            {
                                DebugLogger.WriteExceptionWithComments(e, "Attempting to set active node in CabinetTreeView");
                            }
                            dirTree.Expand(iPath);

                        }
                    } else
                    {
                        IsSelected = true;
                        ((IRefreshable)this).Refresh();
                    }
                    IsExpanded = true;

                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "Attempting to expand to node in CabinetTreeView");
                }
                }));
        }

        private void ExpandOnLoaded()
        {
            // The handler is unhooked first so that it runs once for each deferred Expand.
            ChildrenLoaded -= ExpandOnLoaded;
            ExpandChildren(_iPath);
        }

        private void AttemptToPreLoad(string wantedNode)
        {
            // This does nothing while _drawersToLoad is null or empty, so the server is only asked
            // once drawers are loaded. The drawer is looked up by exact name in the loaded list
            // first, and the server is asked only when that finds nothing.
            if (_drawersToLoad != null && _drawersToLoad.Count > 0)
            {
                AldenoDrawerTreeViewView item = null;
                var cQuery = from d in _drawersToLoad where d.DisplayName == wantedNode select d;
                if (cQuery.Count() > 0)
                    item = cQuery.First();
                else
                    item = GetDrawerFromServer(wantedNode);
                if (item != null)
                {
                    item.Parent = this;
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
                    {
                        lock (_lockChildrenIds)
                        {
                            // The id check keeps a drawer that is already shown from being
                            // inserted twice.
                            if (!_childrenIds.ContainsKey(item.DocID))
                            {
                                _childrenIds.Add(item.DocID, item.DisplayName);
                                Children.Insert(0, item);
                            }
                        }
                    }));

                }
            }
        }
        public void SelectFirstChild()
        {
            if (Children.Count > 0)
            {
                var c = Children[0];
                c.IsSelected = true;
                // With a single result and the user setting on, the first drawer's whole subtree
                // is also expanded.
                if (Children.Count == 1 && UserSettings.Instance.AutoExpandDrawerSearchResult)
                {
                    c.ExpandAllChildren(true);
                }
            }
        }
        public void InitializeToEmpty()
        {
            // The model goes back to its loading state, and the node is collapsed, deselected and
            // given a fresh dummy if the cabinet has children.
            _cab.InitializeToEmptyLoading();
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                IsExpanded = false;
                IsSelected = false;
                if (_cab.HasChildren)
                {
                    Children.Clear();
                    Children.Add(new DummyTreeViewView());
                }
            }));
        }

        public override string ToString()
        {
            return DisplayName;
        }

        /// <summary>
        /// Returns null when the server has no drawer by that name, or after an unreachable
        /// endpoint is logged or a server fault is handled. Other exceptions propagate after the
        /// client is closed.
        /// </summary>
        private AldenoDrawerTreeViewView GetDrawerFromServer(string wantedNode)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoDrawer drawer = client.DocGetDrawerByNameAndCabinetId(wantedNode, _cab.CabID);
                    if (drawer != null)
                        return new AldenoDrawerTreeViewView(new AldenoDrawerModel(drawer), _isInStoreDialog);
                }
                catch (EndpointNotFoundException ex) { DebugLogger.WriteException(ex); }
                catch (FaultException<AldenoServerError> ex) { AldenoUtil.RunServerErrorHandler(ex.Detail); }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            return null;
        }

        public void AddDummyIfEmpty()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                // The model is marked as having children so the restored dummy and the expander
                // agree.
                _cab.HasChildren = true;
                if (Children.Count < 1)
                    Children.Add(new DummyTreeViewView());
            }));
        }

        public override void LoadContentFromServer(bool isGoToLocation)
        {
            LoadChildren();
        }

        public List<AldenoDocModel> FilesAndDirectories {
            get {
                // Each read sets ParentFolder on the returned models to this node.
                List<AldenoDocModel> ret = _cab.FilesAndDirectories;
                ret.ForEach(c => { c.ParentFolder = this; });
                return ret;
            }
        }

        public AldenoCabinetPermissions EffectivePermissions
        {
            get
            {
                return _cab.Cabinet.Permissions;
            }
            set
            {
                _cab.Cabinet.Permissions = value;
            }
        }

        public void RefreshEffectivePermissions()
        {
            _cab.RefreshEffectivePermissions();
        }
    }
}
