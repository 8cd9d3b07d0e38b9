/*
 * Hosts a browsable tree of cabinets, drawers and folders that users can select, search, and drag
 * items into or out of. CabinetCollection is filled from the server and bound to the tree through
 * DataContext. Selection runs through SelectNode, which raises SelectedItemChanged at once and
 * arms a counter; a background thread turns that counter into a delayed ActiveItemChanged. Drawer
 * searches run on their own thread: they set a filter on cabinet views, wait for their children to
 * reload, and restore selection on the dispatcher. Drops are checked in CanDropOnTarget and
 * carried out on BackgroundWorkers, after which the affected cabinet IDs are reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using System.ComponentModel;
using weldeRel.Data;
using weldeRel.Commands;
using weldeRel.Settings;
using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Ext;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.ServiceModel.Channels;
using weldeRel.Classes;
using System.Threading;
using System.Threading.Tasks;
using weldeRel.Classes.Data;
using System.Reflection;
using System.Windows.Shapes;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows;
using Microsoft.Windows.Themes;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using Infragistics.Controls.Menus;
using Infragistics.Controls.Menus.Primitives;
using melvaLia.GUI.Client.Classes;

namespace melvaLia.GUI.Client
{
    public partial class UserControlCabinetFolderBrowser : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Keys are the cabinet IDs returned by the latest GetUsersCabinets call, and every value
        /// is zero, so the dictionary works as a set. LoadCabinetsFromServer removes any cabinet
        /// view from CabinetCollection whose ID is missing here.
        /// </summary>
        private Dictionary<long, int> cabinetIDsFromServer;
        /// <summary>
        /// Set of the cabinet IDs that LoadCabinetsFromServer has added to CabinetCollection, used
        /// to skip cabinets that are already shown. The placeholder view added by the constructor
        /// is never recorded here.
        /// </summary>
        private Dictionary<long, int> cabinetIDsInCollection;
        private Separator sepMyCabinets;
        private MenuItem menuItemMyCabinets;
        /// <summary>
        /// Cabinet IDs kept as strings, parsed from the comma-separated UserSettings.MyCabinetIDs
        /// value in GetUsersCabinets. menuItemMyCabinets_Click edits this list and writes it back
        /// in the same comma-joined format.
        /// </summary>
        private List<string> myCabinetIDs;
        /// <summary>
        /// Set by the selection-change handlers so that the qualifying left mouse down which
        /// follows does not call SelectNode a second time; the mouse-down handler clears it after
        /// every qualifying click.
        /// </summary>
        private bool ignoreLeftMouseDownEvent;  /* work around since SelectedItemChanged is not fired on single mouse click */
        /// <summary>
        /// HandleButtonDown sets this to true when a right button press lands on a node and to
        /// false for every other press.
        /// </summary>
        private bool rightClickSelection;
        /// <summary>
        /// Passed to each CabinetTreeViewView when the view is built, so the value must be set
        /// before cabinets load to affect them; views built earlier keep the value they received.
        /// </summary>
        private bool _hideMelreRaFolders;
        private bool _hideShareFileFolders;
        private Point _startPoint;
        private bool _IsDragging = false;
        /// <summary>
        /// Cleared by PreviewMouseUp when the button is released within the system drag distance of
        /// _startPoint in both directions.
        /// </summary>
        private bool _DoDrag = false;
        /// <summary>
        /// Node under the last drop, recorded by PART_Header_Drop. The move/copy menu handlers and
        /// RefreshCabinetsRelatedToDragAndDrop read it after the drop event has returned, so it has
        /// to stay valid between those calls.
        /// </summary>
        private TreeViewViewBase _targetView = null;
        /// <summary>
        /// Node whose item is being dragged, set in NodeDraggingStart before StartDrag runs. After
        /// a successful drop, its cabinet is reported together with the target's cabinet.
        /// </summary>
        private TreeViewViewBase _originalView = null;
        private AldenoSearchModel searchDecorator;
        /// <summary>
        /// Node context seen by the previous DragOver event. When the context changes, the pending
        /// auto-expand is cancelled, so the delay restarts for each node the pointer moves onto.
        /// </summary>
        private XamDataTreeNodeDataContext _lastDragHoverNode = null;
        /// <summary>
        /// Milliseconds elapsed since the last SelectNode call, or -1 when no ActiveItemChanged is
        /// pending. SelectNode sets it to 0, and PerformSelectNode adds sleepIncrement on each
        /// tick.
        /// </summary>
        private int _selectionTime = -1;
        /// <summary>
        /// With a 100 ms tick and a 300 ms total, ActiveItemChanged fires on the third tick after
        /// the last selection. A quick run of selections, such as arrowing through nodes, therefore
        /// produces a single notification.
        /// </summary>
        const int sleepIncrement = 100;
        const int totalTimeDelay = 300;
        /// <summary>
        /// Data behind the tree's active node as of the last SelectNode call. It is null when no
        /// node is active or when the node's data is not content-loadable.
        /// </summary>
        private IAldenoTreeViewContentLoadable _selectedNode = null;
        private Thread _selectionThread;
        /// <summary>
        /// Drag-over counterpart of _selectionTime, shared between the UI thread and the
        /// drag-expand thread. This counter and _lastDragOverNode are read and written only while
        /// _lockDragOverTime is held.
        /// </summary>
        private int _dragOverTime = -1;
        private Object _lockDragOverTime = new object();
        private TreeViewViewBase _lastDragOverNode = null;
        private Thread _dragOverThread;
        /// <summary>
        /// A node hovered during a drag for 500 ms, which is five 100 ms ticks, gets expanded.
        /// </summary>
        const int totalTimeDelayDragOver = 500;
        private Thread _threadDrawerSearch;
        /// <summary>
        /// Inputs for the search thread. StartDrawerSearch writes _searchText and _selectedCabinet
        /// before starting the thread. RefreshCabinetsCollection also sends _searchText to the
        /// server when reloading drawers, so the current filter survives a cabinet refresh.
        /// </summary>
        private string _searchText;
        private CabinetTreeViewView _selectedCabinet;
        private ScrollViewer _treeViewScrollViewer;
        /// <summary>
        /// Path saved by ExpandToNode when the tree has no nodes yet. The tree's Loaded handler
        /// replays it.
        /// </summary>
        private string expandPath;

        /// <summary>
        /// Write-only. The value is read only when cabinet views are constructed in
        /// GetUsersCabinets.
        /// </summary>
        public bool HideMelreRaFolders
        {
            set { _hideMelreRaFolders = value; }
        }

        public bool HideShareFileFolders
        {
            set { _hideShareFileFolders = value; }
        }

        public IAldenoTreeViewContentLoadable SelectedNode
        {
            get { return _selectedNode; }
        }
        /// <summary>
        /// Event called when user selects tree item
        /// </summary>
        public event Action<ClientLastActiveWorkArea> ActiveItemChanged = delegate { };
        /// <summary>
        /// Event fires when left mouse down event occurs
        /// </summary>
        public event Action<ClientLastActiveWorkArea> SelectedItemChanged = delegate { };
        /// <summary>
        /// Event fired when the control gets focus
        /// </summary>
        public Action<ClientLastActiveWorkArea> GotFocusNotify { get; set; }
        /// <summary>
        /// Event fired with cabinetIDs affected drag and drop operations.  Vital to know when to refresh/update. 
        /// </summary>
        public event Action<List<long>> OnSuccessfulDragItems = delegate { };

        /// <summary>
        /// Event fired after the cabinet list has been loaded from the server.
        /// </summary>
        public event Action aldenoAfterLoadCabinets = delegate { };

        /// <summary>
        /// Identifies which work area this instance serves. It is passed to every notification
        /// event, and when it is ndMyCabinetArea it limits the loaded cabinets to the user's saved
        /// list.
        /// </summary>
        public ClientLastActiveWorkArea SenderID { get; set; }

        /// <summary>
        /// Seeds CabinetCollection with one empty cabinet view so the tree has an item before the
        /// server list arrives. The first LoadCabinetsFromServer removes that view whenever the
        /// server list lacks its ID.
        /// </summary>
        public UserControlCabinetFolderBrowser()
        {
            InitializeComponent();

            cabinetIDsFromServer = new Dictionary<long, int>();
            cabinetIDsInCollection = new Dictionary<long, int>();
            myCabinetIDs = new List<string>();

            CabinetCollection = new ObservableCollection<CabinetTreeViewView>();
            CabinetCollection.Add(new CabinetTreeViewView(new AldenoCabinet(), _hideMelreRaFolders));

            // The control is its own DataContext, so XAML bindings reach CabinetCollection and the
            // other public properties directly.
            this.DataContext = this;
            gridDisplayArea.DataContext = this;

            txtSearchDrawer.Tag = StringExt.GetStringFromResource("SearchDrawers");
            UpdateAutoComplete();

            // The right-click, drag-over, mouse-move, enable, node-initialisation and load
            // handlers are attached here in code. The other handlers in this class are not
            // subscribed in this constructor.
            this.treeViewCabinetAndFolders.PreviewMouseRightButtonDown += new MouseButtonEventHandler(treeViewCabinetAndFolders_PreviewMouseRightButtonDown);
            this.treeViewCabinetAndFolders.DragOver += new DragEventHandler(treeViewCabinetAndFolders_DragOver);
            this.treeViewCabinetAndFolders.MouseMove += new MouseEventHandler(treeViewCabinetAndFolders_MouseMove);
            this.treeViewCabinetAndFolders.IsEnabledChanged += new DependencyPropertyChangedEventHandler(treeViewCabinetAndFolders_IsEnabledChanged);
            this.Loaded += new RoutedEventHandler(UserControlCabinetFolderBrowser_Loaded);
            this.Unloaded += new RoutedEventHandler(UserControlCabinetFolderBrowser_Unloaded);
            treeViewCabinetAndFolders.NodeDraggingStart += new EventHandler<Infragistics.DragDrop.DragDropStartEventArgs>(treeViewCabinetAndFolders_NodeDraggingStart);
            treeViewCabinetAndFolders.InitializeNode += new EventHandler<InitializeNodeEventArgs>(treeViewCabinetAndFolders_InitializeNode);
            treeViewCabinetAndFolders.Loaded += new RoutedEventHandler(treeViewCabinetAndFolders_Loaded);
        }

        /// <summary>
        /// Aborts the selection timer thread if it is still running. PerformSelectNode catches the
        /// abort and resets it, so the thread ends without an unhandled exception. Clearing the
        /// field lets a later Loaded start a new thread.
        /// </summary>
        private void StopSelectionThread()
        {
            if (_selectionThread != null && _selectionThread.IsAlive)
            {
                _selectionThread.Abort();
            }
            _selectionThread = null;
        }

        /// <summary>
        /// Made a background thread so it does not keep the process alive. It is started from the
        /// Loaded handler.
        /// </summary>
        private void StartSelectionThread()
        {
            _selectionThread = new Thread(new ThreadStart(PerformSelectNode));
            _selectionThread.Name = "TreeView Selection";
            _selectionThread.IsBackground = true;
            _selectionThread.Start();
        }

        /// <summary>
        /// Same stop pattern as StopSelectionThread, applied to the drag-expand thread.
        /// </summary>
        private void StopDragOverThread()
        {
            if (_dragOverThread != null && _dragOverThread.IsAlive)
            {
                _dragOverThread.Abort();
            }
            _dragOverThread = null;
        }

        private void StartDragOverThread()
        {
            _dragOverThread = new Thread(new ThreadStart(PerformExpandNodeOnDrag));
            _dragOverThread.Name = "TreeView Drag Expand";
            _dragOverThread.IsBackground = true;
            _dragOverThread.Start();
        }

        /// <summary>
        /// Rebinds the search box suggestions to the saved drawer-search history. DoDrawerSearch
        /// calls it after each new search text is saved.
        /// </summary>
        private void UpdateAutoComplete()
        {
            txtSearchDrawer.ItemsSource = UserSettings.Instance.GetAutoCompleteDrawerSearch();
        }

        /// <summary>
        /// Finds the cabinet with the given ID and asks it to locate docID. Returns null when no
        /// cabinet matches; if several cabinets matched, only the first would be searched.
        /// </summary>
        public TreeViewViewBase FindNode(long cabID, long docID)
        {
            IEnumerable<CabinetTreeViewView> result = from c in CabinetCollection where c.CabID == cabID select c;
            if (result.Count() > 0)
            {
                CabinetTreeViewView cab = result.First<CabinetTreeViewView>();
                return cab.FindNode(docID);
            }
            return null;
        }

        /// <summary>
        /// Used when Advanced search result item clicked.  expandPath - cabinet name + drawer path + file/folder name delimited by \
        /// </summary>
        public void ExpandToNode(string tPath)
        {
            // Cleared first, so a deferred path is replayed at most once. It is set again only if
            // the tree still has no nodes. When CabinetCollection is empty, the path is dropped.
            expandPath = null;
            
            if (CabinetCollection.Count > 0)
            {
                if (treeViewCabinetAndFolders.Nodes.Count > 0)
                {
                    // Example: "Cab A\Drawer\Folder" gives wantedNode "Cab A" and leaves
                    // ["Drawer", "Folder"] for cabNode.Expand. Only the first segment is trimmed
                    // before it is compared exactly with a cabinet's DisplayName.
                    List<string> nameList = new List<string>(tPath.Split('\\'));
                    string wantedNode = nameList[0].Trim();
                    nameList.RemoveAt(0);

                    IEnumerable<CabinetTreeViewView> result = from c in CabinetCollection where c.DisplayName == wantedNode select c;

                    if (result.Count() > 0)
                    {
                        CabinetTreeViewView cabNode = result.First<CabinetTreeViewView>();
                        // Makes the matching XamDataTree node active before the view expands along
                        // the rest of the path.
                        XamDataTreeNode node = treeViewCabinetAndFolders.Nodes.FirstOrDefault(n => n.Data == cabNode);
                        if(node != null)
                            node.IsActive = true;
                        cabNode.IsGoToLocation = true;

                        cabNode.Expand(nameList);
                    }
                }
                else
                {
                    // The tree nodes are not built yet, so the path waits for
                    // treeViewCabinetAndFolders_Loaded.
                    expandPath = tPath;
                }
            }
        }

        /// <summary>
        /// Marks every cabinet with a matching ID as selected. No cabinet is deselected here.
        /// </summary>
        public void SelectCabinet(long cabID)
        {
            foreach (CabinetTreeViewView cab in CabinetCollection)
            {
                if (cab.CabID == cabID)
                {
                    cab.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Refreshes every cabinet whose children have already been loaded. Cabinets still holding
        /// their dummy child are skipped.
        /// </summary>
        public void RefreshAllDrawersWithShareFileFolders()
        {
            foreach (CabinetTreeViewView cab in CabinetCollection)
            {
                if (!cab.HasDummyChild)
                {
                    cab.Refresh();
                }
            }
        }

        /// <summary>
        /// Walks the loaded cabinets and refreshes each loaded drawer that reports a melrera
        /// folder. The typed foreach casts every cabinet child to AldenoDrawerTreeViewView, so any
        /// other child type would throw an InvalidCastException.
        /// </summary>
        public void RefreshAllDrawersWithMelreRaFolders()
        {
            foreach (CabinetTreeViewView cab in CabinetCollection)
            {
                if (!cab.HasDummyChild)
                {
                    foreach (AldenoDrawerTreeViewView drawer in cab.Children)
                    {
                        if (!drawer.HasDummyChild && drawer.HasMelreRaFolder)
                        {
                            drawer.Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same walk as RefreshAllDrawersWithMelreRaFolders, but refreshes only the
        /// melrera folder node instead of the whole drawer.
        /// </summary>
        public void RefreshAllMelreRaFolders()
        {
            foreach (CabinetTreeViewView cab in CabinetCollection)
            {
                if (!cab.HasDummyChild)
                {
                    foreach (AldenoDrawerTreeViewView drawer in cab.Children)
                    {
                        if (!drawer.HasDummyChild && drawer.HasMelreRaFolder)
                        {
                            // Only the first melrera folder in each drawer is refreshed.
                            foreach (var x in drawer.Children)
                            {
                                if (x is AldenoMelreRaFolderTreeViewView)
                                {
                                    ((AldenoMelreRaFolderTreeViewView)x).Refresh();
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void RefreshAllShareFileFolders()
        {
            // Gathers the drawer IDs of all share file folders. Below, each loaded drawer whose
            // DocID appears in that list is refreshed.
            List<long> drawersWithFolders = ShareFileClientInstanceMaster.Instance.ShareFileFolders.Select(folder => folder.ALDENODrawerID).ToList();
            foreach (CabinetTreeViewView cab in CabinetCollection)
            {
                if (!cab.HasDummyChild)
                {
                    foreach (AldenoDrawerTreeViewView drawer in cab.Children)
                    {
                        if (!drawer.HasDummyChild && drawersWithFolders.Contains(drawer.DocID))
                        {
                            drawer.Refresh();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the cabinet list. Passing false skips the background reload of each cabinet's
        /// drawers.
        /// </summary>
        public void RefreshCabinetList(bool refresh = true)
        {
            LoadCabinetsFromServer(refresh);
        }

        /// <summary>
        /// Recomputes effective permissions and then reloads the cabinet. IDs not found in the
        /// collection are ignored.
        /// </summary>
        public void RefreshCabinet(long cabID)
        {
            if (CabinetCollection.Count == 0)
                return;

            CabinetTreeViewView cabView = CabinetCollection.ToList().Find(c => c.CabID == cabID);
            if (cabView != null)
            {
                cabView.RefreshEffectivePermissions();
                cabView.Refresh();
            }
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, including the server call in
        /// GetUsersCabinets, so the caller blocks until the collection is merged. Existing views
        /// are kept: only cabinets missing from the server list are removed, and only IDs not yet
        /// shown are added.
        /// </summary>
        private void LoadCabinetsFromServer(bool refresh = true)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // This call has to come before the removal loop, because GetUsersCabinets rebuilds
                // cabinetIDsFromServer, which the loop tests. If the list call fails, that set
                // stays empty and every shown cabinet is removed.
                List<CabinetTreeViewView> newCabList = GetUsersCabinets();
                                
                List<CabinetTreeViewView> removeCabs = new List<CabinetTreeViewView>();
                foreach (CabinetTreeViewView cv in CabinetCollection)
                {
                    if (!cabinetIDsFromServer.ContainsKey(cv.CabID))
                    {
                        removeCabs.Add(cv);
                    }
                }

                foreach (CabinetTreeViewView cv in removeCabs)
                {
                    CabinetCollection.Remove(cv);
                    cabinetIDsInCollection.Remove(cv.CabID);
                }

                // keepAtEnd becomes true when exactly one new cabinet is expected. For example,
                // with 4 cabinets from the server and 3 shown, 3 + 1 == 4, so the new cabinet is
                // inserted in display-name order. With more changes, new cabinets are appended in
                // server order.
                bool keepAtEnd = false;
                if (cabinetIDsFromServer.Count > 1 && ((cabinetIDsInCollection.Count + 1) == cabinetIDsFromServer.Count))
                    keepAtEnd = true;

                foreach (CabinetTreeViewView cv in newCabList)
                {
                    if (!cabinetIDsInCollection.ContainsKey(cv.CabID))
                    {
                        if (!keepAtEnd)
                        {
                            CabinetCollection.Add(cv);
                        }
                        else
                        {
                            CabinetCollection.Insert(NewCabinetIndex(cv), cv);
                        }
                        // Recording the ID keeps later loads from adding the same cabinet twice.
                        cabinetIDsInCollection.Add(cv.CabID, 0);
                    }
                }

                if (refresh) //This prevent condition where TreeView is having its cabinetcollection updated while an update is happening.
                {
                    // Drawer data is reloaded on a task so the dispatcher call can return without
                    // waiting on a second round of server calls.
                    Task.Factory.StartNew(() =>
                    {
                        RefreshCabinetsCollection(CabinetCollection);
                    });
                }
            }));
            // Raised after Invoke returns, on the caller's thread, whether or not the server call
            // succeeded.
            aldenoAfterLoadCabinets();
        }

        /// <summary>
        /// Fetches all requested cabinets in one call, then each cabinet's drawers filtered by the
        /// current _searchText, and passes both to the view. Any exception is logged and ends the
        /// loop, so the remaining cabinets are not refreshed. The client channel is closed in every
        /// case.
        /// </summary>
        private void RefreshCabinetsCollection(ObservableCollection<CabinetTreeViewView> cabinetsToRefresh)
        {
            ServerTasksClient c = ServerTaskClientExt.GetServerTaskClient();
            try
            {
                List<long> cabIds = cabinetsToRefresh.Select(cab => cab.CabID).ToList();
                // Keyed by CabinetID so each view in the loop below can look up its own record
                // directly.
                Dictionary<long, AldenoCabinet> cabDocs = c.CabinetsRetrieve(cabIds).ToDictionary(cabinet => cabinet.CabinetID, cabinet => cabinet);

                foreach (CabinetTreeViewView cv in cabinetsToRefresh)
                {
                    List<AldenoDrawer> children = c.DocGetAllDrawersByCabinet(cv.CabID, _searchText, true, true);
                    cv.Refresh(cabDocs[cv.CabID], children);
                }
            }
            catch (EndpointNotFoundException nf)
            {
                DebugLogger.WriteLine("CabinetClientDecorator", "Failed to talk to server in RefreshCabinetsCollection");
                DebugLogger.WriteException(nf);
            }
            catch (FaultException<AldenoServerError> serverFault)
            {
                AldenoUtil.RunServerErrorHandler(serverFault.Detail);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to refresh cabinet info");
            }
            finally
            {
                if (c != null)
                    ((ICommunicationObject)c).Close();
            }
        }

        /// <summary>
        /// Returns the index of the first cabinet whose display name sorts after the new one, so an
        /// alphabetical list stays in order. Example: a new "Beta" among "Alpha" and "Gamma" gives
        /// 1. If no name sorts after it, or an exception occurs (such as a null display name on an
        /// existing cabinet), the new cabinet goes at the end.
        /// </summary>
        private int NewCabinetIndex(CabinetTreeViewView cabinet)
        {
            try
            {
                for (int i = 0; i < CabinetCollection.Count; i++)
                {
                    if (CabinetCollection[i].DisplayName.CompareTo(cabinet.DisplayName) > 0)
                    {
                        return i;
                    }
                }
            }
            catch
            {
            }
            return CabinetCollection.Count;
        }

        /// <summary>
        /// Builds one view per cabinet the server returns. As side effects it rebuilds
        /// cabinetIDsFromServer and reloads myCabinetIDs from settings. In the my-cabinets area,
        /// only cabinets whose ID string appears in the saved list are kept.
        /// </summary>
        private List<CabinetTreeViewView> GetUsersCabinets()
        {
            List<CabinetTreeViewView> userCabinets = new List<CabinetTreeViewView>();
            List<AldenoCabinet> listOfCabinets = new List<AldenoCabinet>();
            ServerTasksClient c = ServerTaskClientExt.GetServerTaskClient();
            try
            {
                cabinetIDsFromServer.Clear();
                // Example: a saved value of "12,40" yields ["12", "40"], and a cabinet matches
                // when CabinetID.ToString() equals one of those entries.
                myCabinetIDs = UserSettings.Instance.MyCabinetIDs == null ? new List<string>() : UserSettings.Instance.MyCabinetIDs.Split(',').ToList();

                if (SenderID == ClientLastActiveWorkArea.ndMyCabinetArea)
                {
                    listOfCabinets = new List<AldenoCabinet>(c.CabinetGetList(true, GetCabinetsOption.OpenIfAdmin).Where(x => myCabinetIDs.Contains(x.CabinetID.ToString())));
                }
                else
                {
                    listOfCabinets = new List<AldenoCabinet>(c.CabinetGetList(true, GetCabinetsOption.OpenIfAdmin));
                }

                foreach (AldenoCabinet cabinet in listOfCabinets)
                {
                    userCabinets.Add(new CabinetTreeViewView(cabinet, _hideMelreRaFolders));
                    cabinetIDsFromServer.Add(cabinet.CabinetID, 0);
                }
            }
            catch (EndpointNotFoundException nf)
            {
                // On any failure, the views built before the exception are still returned to the
                // caller.
                listOfCabinets.Add(new AldenoCabinet { Name = "Error loading" });
                DebugLogger.WriteLine("usercontrolCabinetfolderBrowser.cs", "GetUsersCabinets");
                DebugLogger.WriteException(nf);
            }
            catch (FaultException<AldenoServerError> serverFault)
            {
                listOfCabinets.Add(new AldenoCabinet { Name = "Error loading" });
                AldenoUtil.RunServerErrorHandler(serverFault.Detail);
            }
            catch (Exception ex)
            {
                listOfCabinets.Add(new AldenoCabinet { Name = "Error loading" });
                DebugLogger.WriteLine("usercontrolCabinetfolderBrowser.cs", "GetUsersCabinets");
                DebugLogger.WriteException(ex);
            }
            finally
            {
                if (c != null)
                    ((ICommunicationObject)c).Close();
            }
            return userCabinets;
        }

        /// <summary>
        /// Allows for reselecting a selected value that has been removed
        /// </summary>
        public void ReselectNode()
        {
            // Rereads the tree's active node, so a selection that was removed is replaced by
            // whatever the tree now reports, and raises the selection events again.
            SelectNode();
        }

        /// <summary>
        /// Central selection path used by the mouse handlers, the selection-change handlers and the
        /// search code. It caches the active node's data, raises SelectedItemChanged immediately,
        /// and restarts the 300 ms countdown after which the selection thread raises
        /// ActiveItemChanged. Repeated calls inside that window postpone the event.
        /// </summary>
        private void SelectNode()
        {
            _selectedNode = treeViewCabinetAndFolders.ActiveNode?.Data as IAldenoTreeViewContentLoadable;

            SelectedItemChanged(SenderID);

            _selectionTime = 0;

            // In the main cabinet area, the my-cabinets check mark shows whether the cabinet is in
            // the saved list. In the my-cabinets area it is always checked, because every shown
            // cabinet comes from that list.
            if (_selectedNode != null && _selectedNode is CabinetTreeViewView && menuItemMyCabinets != null)
            {
                if (SenderID == ClientLastActiveWorkArea.ndCabinetArea)
                {
                    menuItemMyCabinets.IsChecked = myCabinetIDs.Contains(_selectedNode.Doc.CabID.ToString());
                }
                else if (SenderID == ClientLastActiveWorkArea.ndMyCabinetArea)
                {
                    menuItemMyCabinets.IsChecked = true;
                }
            }

            if (_selectedNode != null)
            {
                // Reloads the selected node's content on every selection, including when the same
                // node is selected again.
                _selectedNode?.Refresh();
            }
        }

        /// <summary>
        /// Polls every 100 ms. Example: after SelectNode sets 0, the ticks raise the counter to
        /// 100, 200 and 300; at 300 it resets to -1 and ActiveItemChanged fires. The event is
        /// raised on this background thread, not the UI thread, so handlers have to dispatch before
        /// touching WPF elements.
        /// </summary>
        private void PerformSelectNode()
        {
            try
            {
                while(true)
                {
                    Thread.Sleep(sleepIncrement);
                    if (_selectionTime > -1)
                    {
                        _selectionTime += sleepIncrement;

                        if (_selectionTime >= totalTimeDelay)
                        {
                            _selectionTime = -1;
                            ActiveItemChanged(SenderID);
                        }
                    }
                }
            }
            catch(ThreadAbortException)
            {
                // Resetting the abort lets the method return normally when StopSelectionThread
                // aborts it.
                Thread.ResetAbort();
            }
        }

        /// <summary>
        /// Reads the text and the active cabinet on the UI thread before the search thread starts,
        /// and shows the progress indicator. Non-blank searches are then stored in the autocomplete
        /// history and, when auditing is enabled, in the server audit log. A blank search still
        /// runs, and it clears the filters.
        /// </summary>
        private void DoDrawerSearch()
        {
            string searchText = txtSearchDrawer.Text;
            CabinetTreeViewView selectedCabinet = treeViewCabinetAndFolders.ActiveNode?.Data as CabinetTreeViewView;

            SetSearchInProgress(true);

            StartDrawerSearch(searchText, selectedCabinet);

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                UserSettings.Instance.AddAutoCompleteDrawerSearch(searchText);
                UpdateAutoComplete();

                if (ServerSettings.Instance.CanTrackAuditLogs())
                {
                    AddAuditLog(searchText);
                }
            }
        }

        /// <summary>
        /// Aborts any earlier search thread so only the newest text is applied. StartDrawerSearch
        /// calls this before it overwrites the shared search fields.
        /// </summary>
        private void StopDrawerSearch()
        {
            if (_threadDrawerSearch != null)
            {
                _threadDrawerSearch.Abort();
            }
            _threadDrawerSearch = null;
        }

        /// <summary>
        /// Stores the inputs in fields and starts a new thread that runs the parameterless
        /// overload.
        /// </summary>
        private void StartDrawerSearch(string searchText, CabinetTreeViewView selectedCabinet)
        {
            StopDrawerSearch();
            _searchText = searchText;
            _selectedCabinet = selectedCabinet;

            _threadDrawerSearch = new Thread(new ThreadStart(StartDrawerSearch));
            _threadDrawerSearch.Name = "Drawer Search";
            _threadDrawerSearch.IsBackground = true;
            _threadDrawerSearch.Start();
        }

        /// <summary>
        /// Thread entry point. An abort caused by a newer search is reset, so the thread ends
        /// without an unhandled exception.
        /// </summary>
        private void StartDrawerSearch()
        {
            try
            {
                PerformDrawerSearch();
            }
            catch (ThreadAbortException)
            {
                Thread.ResetAbort();
            }
        }

        /// <summary>
        /// Runs on the search thread. With a cabinet active and non-blank text, only that cabinet
        /// is filtered. Otherwise every cabinet gets the filter, or is reset when the text is
        /// blank. selNode captures the selection at the start, so the first-match auto-select is
        /// skipped if the user picks another node meanwhile.
        /// </summary>
        private void PerformDrawerSearch()
        {
            IAldenoTreeViewContentLoadable selNode = _selectedNode;
            if (_selectedCabinet != null && !string.IsNullOrWhiteSpace(_searchText))
            {
                _selectedCabinet.SearchFilter = _searchText;

                if (!string.IsNullOrWhiteSpace(_searchText))
                {
                    bool cabLoaded = false;
                    // The flag is set when the cabinet's ChildrenLoaded event fires. The loop
                    // below polls it every 50 ms, so the thread waits until the reload has
                    // finished.
                    _selectedCabinet.ChildrenLoaded += delegate()
                    {
                        cabLoaded = true;
                    };

                    _selectedCabinet.RefreshSync();

                    while (!cabLoaded)
                    {
                        Thread.Sleep(50);
                    }

                    // Selects the first match only if the selection is unchanged since the search
                    // began. The selection is queued to the UI thread.
                    if (selNode == _selectedNode)
                    {
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            _selectedCabinet.SelectFirstChild();
                        }));
                    }
                }
                else // clear it
                {
                    _selectedCabinet.InitializeToEmpty();
                }

                _selectedCabinet.IsExpanded = true;
            }
            else // search all cabinets
            {
                // Collects the cabinets that still have children after filtering. If exactly one
                // does, its first child is selected.
                List<CabinetTreeViewView> cabsWithChildren = new List<CabinetTreeViewView>();

                bool doSearch = !string.IsNullOrWhiteSpace(_searchText);

                foreach (CabinetTreeViewView cab in CabinetCollection)
                {
                    bool cabLoaded = false;

                    if (doSearch)
                    {
                        // Subscribed before RefreshSync runs, so a load that completes during that
                        // call still sets the flag.
                        cab.ChildrenLoaded += delegate()
                        {
                            cabLoaded = true;
                        };
                    }

                    cab.SearchFilter = _searchText;

                    if (doSearch)
                    {
                        cab.RefreshSync();
                        cab.IsExpanded = true;

                        while (!cabLoaded)
                        {
                            Thread.Sleep(50);
                        }

                        // Children is read through Invoke, which waits for the UI thread, so the
                        // count reflects the collection after it was updated there.
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            if (cab.Children.Count > 0)
                            {
                                cabsWithChildren.Add(cab);
                            }
                        }));
                    }
                    else
                    {
                        // Blank text resets each cabinet instead of searching it.
                        cab.InitializeToEmpty();
                    }
                }

                if (!doSearch)
                {
                    // Clearing the active node and then reselecting tells listeners that nothing
                    // is selected once the filter is removed.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        treeViewCabinetAndFolders.ActiveNode = null;
                        SelectNode();
                    }));
                }

                if (cabsWithChildren.Count == 1 && selNode == _selectedNode)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        cabsWithChildren[0].SelectFirstChild();
                    }));
                }
            }

            // Queued last, so with equal priority it runs after any SelectFirstChild queued above.
            // It rereads the selection and hides the progress indicator.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                ReselectNode();
                SetSearchInProgress(false);
            }));
        }

        /// <summary>
        /// Swaps the default search icon for an animated indicator and back. The Count checks keep
        /// at most one GifImage in pnlSearching, so repeated calls with the same flag add or remove
        /// nothing.
        /// </summary>
        public void SetSearchInProgress(bool searching)
        {
            imgDrawerSearchDefault.Visibility = searching ? Visibility.Collapsed : Visibility.Visible;
            pnlSearching.Visibility = searching ? Visibility.Visible : Visibility.Collapsed;

            if (searching && pnlSearching.Children.Count < 1)
            {
                pnlSearching.Children.Insert(0, new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/searching.gif")));
            }
            else if (!searching && pnlSearching.Children.Count > 0)
            {
                pnlSearching.Children.RemoveAt(0);
            }
        }

        /// <summary>
        /// Sends one audit entry per drawer search: the localized label, a colon, three spaces,
        /// then the search text. Failures are logged or passed to the server error handler and do
        /// not stop the search.
        /// </summary>
        private void AddAuditLog(string searchText)
        {
            ServerTasksClient c = ServerTaskClientExt.GetServerTaskClient();
            try
            {
                c.AuditAddLog(AldenoAuditLogItem.Searches, AldenoAuditLogAction.DrawerSearch, String.Format("{0}:   {1}", StringExt.GetStringFromResource("UserControlCabinetFolderBrowserSearchText"), searchText));
            }
            catch (EndpointNotFoundException nf)
            {
                DebugLogger.WriteLine("UserControlCabinetFolderBrowser", "Failed to talk to server in AddAuditLog");
                DebugLogger.WriteException(nf);
            }
            catch (FaultException<AldenoServerError> serverFault)
            {
                DebugLogger.WriteException(serverFault);
                AldenoUtil.RunServerErrorHandler(serverFault.Detail);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "UserControlDeletedItems");
            }
            finally
            {
                if (c != null)
                    ((ICommunicationObject)c).Close();
            }
        }

        private IInputElement _contextMenuCommandTarget;
        /// <summary>
        /// Raises PropertyChanged only when the value actually changes. The menus pick up the
        /// target only when UpdateContextMenusCommandTarget runs, which happens on Loaded, so
        /// setting it later does not retarget their items.
        /// </summary>
        public IInputElement ContextMenuCommandTarget
        {
            get { return _contextMenuCommandTarget; }
            set
            {
                if (_contextMenuCommandTarget != value)
                {
                    _contextMenuCommandTarget = value;
                    Changed("ContextMenuCommandTarget");
                }
            }
        }

        private void UpdateContextMenusCommandTarget()
        {
            // Each of the three menus is looked up as a resource. FindResource throws if a key is
            // absent, and the as-cast passes null on if the resource is not a ContextMenu.
            SetContextMenusCommandTarget(ContextMenuCommandTarget, this.FindResource("contextMenuCabinet") as ContextMenu);
            SetContextMenusCommandTarget(ContextMenuCommandTarget, this.FindResource("contextMenuDrawer") as ContextMenu);
            SetContextMenusCommandTarget(ContextMenuCommandTarget, this.FindResource("contextMenuFolder") as ContextMenu);
        }

        /// <summary>
        /// Only top-level MenuItem entries are retargeted. Nested submenu items and items of other
        /// types keep their own CommandTarget.
        /// </summary>
        private void SetContextMenusCommandTarget(IInputElement target, ContextMenu cxm)
        {
            foreach (object item in cxm.Items)
            {
                if (item is MenuItem)
                {
                    (item as MenuItem).CommandTarget = target;
                }
            }
        }

        /// <summary>
        /// Starts both timer threads, styles the search box's inner text box, and points the
        /// context menu items at the command target. Loaded can fire again after Unloaded, and
        /// because Unloaded stops the threads, each Loaded starts a fresh pair.
        /// </summary>
        private void UserControlCabinetFolderBrowser_Loaded(object sender, RoutedEventArgs e)
        {
            StartSelectionThread();
            StartDragOverThread();

            TextBox txt = this.txtSearchDrawer.GetUnderlyingTextBox();
            if (txt != null)
            {
                // Copies the outer box's Tag, the localized hint set in the constructor, onto the
                // inner text box and pads it.
                txt.Tag = txtSearchDrawer.Tag;
                txt.Padding = new Thickness(5, 3, 3, 3);
            }

            UpdateContextMenusCommandTarget();
        }

        private void UserControlCabinetFolderBrowser_Unloaded(object sender, RoutedEventArgs e)
        {
            StopSelectionThread();
            StopDragOverThread();
        }


        /// <summary>
        /// Only clicks on text, icons, borders or path glyphs count, so clicks on empty space are
        /// ignored. If a selection-change handler already called SelectNode for this click, the
        /// flag skips the second call and is then reset for the next click.
        /// </summary>
        private void treeViewCabinetAndFolders_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBlock || e.OriginalSource is Image || e.OriginalSource is Border || e.OriginalSource is Path))
                return;

            if (!ignoreLeftMouseDownEvent)
            {
                SelectNode();
            }
            ignoreLeftMouseDownEvent = false;
        }

        private void treeViewCabinetAndFolders_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The flag is set before SelectNode so the mouse-down that follows does not select the
            // node again.
            ignoreLeftMouseDownEvent = true;
            SelectNode();
        }

        /// <summary>
        /// Uses the same source filter as the right-button preview. HandleButtonDown acts only when
        /// the right button is also pressed.
        /// </summary>
        private void treeViewCabinetAndFolders_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBlock || e.OriginalSource is Image || e.OriginalSource is Border || e.OriginalSource is Path))
                return;

            HandleButtonDown(e);
        }

        /// <summary>
        /// When the tree is enabled again, this walks three levels into its template to reach the
        /// NodesPanel and enables each node control directly. Only the first child is followed at
        /// each level.
        /// </summary>
        private void treeViewCabinetAndFolders_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.treeViewCabinetAndFolders.IsEnabled)
            {
                var tkss = VisualTreeHelper.GetChild(treeViewCabinetAndFolders, 0);
                if (tkss != null)
                {
                    var tlss = VisualTreeHelper.GetChild(tkss, 0);
                    if (tlss != null)
                    {
                        var slss = VisualTreeHelper.GetChild(tlss, 0) as NodesPanel;

                        if (slss != null)
                        {
                            foreach (var node in slss.Children)
                            {
                                (node as XamDataTreeNodeControl).IsEnabled = true;
                            }
                        }
                    }
                }
            }
        }

        private void treeViewCabinetAndFolders_InitializeNode(object sender, InitializeNodeEventArgs e)
        {
            // Links each view to the XamDataTreeNode the tree creates for it. Data of any other
            // type is left alone.
            var tvv = e.Node.Data as TreeViewViewBase;
            if (tvv != null)
            {
                tvv.XamNode = e.Node;
            }
        }

        private void treeViewCabinetAndFolders_Loaded(object sender, RoutedEventArgs e)
        {
            // Replays a path that ExpandToNode deferred because the tree had no nodes yet.
            if(!string.IsNullOrEmpty(expandPath))
                ExpandToNode(expandPath);
        }

        /// <summary>
        /// Work around for single mouse clicks.
        /// </summary>
        private void treeViewCabinetAndFolders_SelectedNodesCollectionChanged(object sender, NodeSelectionEventArgs e)
        {
            // Acts only when the first selected node has actually changed. The new node is made
            // the tree's dragging node before selection, and the flag stops the following
            // mouse-down from selecting it again. When nothing is selected, n is null and only
            // SelectNode runs.
            var n = e.CurrentSelectedNodes.FirstOrDefault();
            if (e.OriginalSelectedNodes.FirstOrDefault() != n)
            {
                ignoreLeftMouseDownEvent = true;
                MakeNodeDraggable(n);
                SelectNode();
            }
        }

        /// <summary>
        /// Writes the node into XamDataTree's non-public CurrentDraggingNode property using
        /// reflection. A null node, a node without a tree, or a tree type that lacks the property
        /// leaves everything unchanged.
        /// </summary>
        private void MakeNodeDraggable(XamDataTreeNode selectedNode)
        {
            var tree = selectedNode?.NodeLayout?.Tree;
            if (tree == null)
                return;

            PropertyInfo pi = typeof(XamDataTree).GetProperty("CurrentDraggingNode", BindingFlags.Instance | BindingFlags.NonPublic);
            pi?.SetValue(selectedNode.NodeLayout.Tree, selectedNode, null);
        }

        /// <summary>
        /// The my-cabinets separator and menu item are shown only when this control's direct parent
        /// is an OutlookBarGroup. The references are kept so SelectNode can update the check mark.
        /// </summary>
        private void sepMyCabinets_Initialized(object sender, EventArgs e)
        {
            sepMyCabinets = sender as Separator;
            if (sepMyCabinets != null)
            {
                if (!(this.Parent is Infragistics.Windows.OutlookBar.OutlookBarGroup))
                {
                    sepMyCabinets.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void menuItemMyCabinets_UserControlLoaded(object sender, EventArgs e)
        {
            menuItemMyCabinets = sender as MenuItem;
            if (menuItemMyCabinets != null)
            {
                if (!(this.Parent is Infragistics.Windows.OutlookBar.OutlookBarGroup))
                {
                    menuItemMyCabinets.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// The item's current IsChecked value decides the action: checked adds the selected
        /// cabinet's ID to the saved list, and unchecked removes it. Only removal in the
        /// my-cabinets area reloads the list, so the cabinet disappears from that view. Both
        /// branches require SelectedNode to be set.
        /// </summary>
        private void menuItemMyCabinets_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as MenuItem).IsChecked && !myCabinetIDs.Contains(SelectedNode.Doc.CabID.ToString()))
            {
                myCabinetIDs.Add(SelectedNode.Doc.CabID.ToString());

                // Example: the IDs ["12", "40"] are saved as "12,40". An empty list is saved as
                // null, which GetUsersCabinets reads back as an empty list.
                UserSettings.Instance.MyCabinetIDs = myCabinetIDs.Count == 0 ? null : string.Join(",", myCabinetIDs.ToArray());
            }
            if (!(sender as MenuItem).IsChecked && myCabinetIDs.Contains(SelectedNode.Doc.CabID.ToString()))
            {
                myCabinetIDs.Remove(SelectedNode.Doc.CabID.ToString());

                UserSettings.Instance.MyCabinetIDs = myCabinetIDs.Count == 0 ? null : string.Join(",", myCabinetIDs.ToArray());
                if (SenderID == ClientLastActiveWorkArea.ndMyCabinetArea)
                {
                    LoadCabinetsFromServer();
                }
            }
        }

        private void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            // Unlike the events, this delegate has no empty default, so it has to be null-checked
            // before it is invoked.
            if(GotFocusNotify != null)
                GotFocusNotify(SenderID);
        }

        private void searchDrawer_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                DoDrawerSearch();
            }
        }

        private void btnDrawerSearch_Click(object sender, RoutedEventArgs e)
        {
            DoDrawerSearch();
        }

        private void btnClearDrawerSearch_Click(object sender, RoutedEventArgs e)
        {
            txtSearchDrawer.Text = string.Empty;
            DoDrawerSearch();
        }

        private void txtSearchDrawer_TextChanged(object sender, RoutedEventArgs e)
        {
            // Animates the clear-button panel's width to 22 when the box has text and to 0 when it
            // is empty, over 0.15 s.
            DoubleAnimation da = new DoubleAnimation(string.IsNullOrEmpty(txtSearchDrawer.Text) ? 0 : 22, new Duration(TimeSpan.FromSeconds(0.15)));

            Storyboard sb = new Storyboard();
            sb.Children.Add(da);

            Storyboard.SetTarget(da, pnlDrawerSearchClearButtons);
            Storyboard.SetTargetProperty(da, new PropertyPath(WidthProperty));

            sb.Begin();
        }

        private void txtSearchDrawer_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void treeViewCabinetAndFolders_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is TextBlock || e.OriginalSource is Image || e.OriginalSource is Border || e.OriginalSource is Path))
                return;

            HandleButtonDown(e);
        }

        /// <summary>
        /// A right press on a node that is not yet selected makes it active and selected first, so
        /// the selection and the tree's active node point at the node under the pointer. Left
        /// presses only reset rightClickSelection.
        /// </summary>
        private void HandleButtonDown(MouseButtonEventArgs e)
        {
            rightClickSelection = false;

            if (!(e.OriginalSource is ScrollChrome) && e.RightButton == MouseButtonState.Pressed)
            {
                var context = (e.OriginalSource as FrameworkElement).DataContext as XamDataTreeNodeDataContext;
                if (context != null)
                {
                    var node = context.Node;
                    if (node != null)
                    {
                        rightClickSelection = true;
                        if (!node.IsSelected)
                        {
                            treeViewCabinetAndFolders.ActiveNode = node;
                            node.IsSelected = true;
                        }
                    }
                }
            }
        }

        private void treeViewCabinetAndFolders_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Point mousePos = e.GetPosition(this.treeViewCabinetAndFolders);
            // Movement smaller than the system drag distances in both directions counts as a
            // click, and _DoDrag is cleared.
            if (Math.Abs(mousePos.X - _startPoint.X) < SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(mousePos.Y - _startPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                _DoDrag = false;
            }
        }

        private void treeViewCabinetAndFolders_PreviewMouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Records the dragged node, runs the drag through DragDropHelper, and cancels the tree's
        /// built-in drag in finally, so that drag is cancelled even when StartDrag throws. A right
        /// button held at the start offers every effect instead of Move only.
        /// </summary>
        private void treeViewCabinetAndFolders_NodeDraggingStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            try
            {
                _originalView = (e.Data as XamDataTreeNode).Data as TreeViewViewBase;
                StartDrag(Mouse.RightButton == MouseButtonState.Pressed);
            }
            finally
            {
                e.Cancel = true;
            }
        }

        private void treeViewCabinetAndFolders_PreviewQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Left-button drags keep the default handling. For right-button drags, the drag
            // continues while the button is held, drops once it is released, and cancels on
            // Escape.
            if ((e.KeyStates & DragDropKeyStates.LeftMouseButton) != 0)
                return;
            e.Handled = true;
            e.Action = DragAction.Continue;
            bool bRight = ((e.KeyStates & DragDropKeyStates.RightMouseButton) == DragDropKeyStates.None);
            if (e.EscapePressed)
            {
                e.Action = DragAction.Cancel;
                return;
            }
            else
            {
                if (bRight)
                {
                    e.Action = DragAction.Drop;
                    e.Handled = false;
                }
            }
        }

        private void StartDrag(bool rightButton)
        {
            // Cabinets, melrera folders and share file folders are never drag sources.
            if (_originalView is CabinetTreeViewView || _originalView is AldenoMelreRaFolderTreeViewView || _originalView is AldenoShareFileTreeViewView) return;

            // _IsDragging is true only while this method runs.
            _IsDragging = true;
            // Only documents the user can open are dragged. The document has to implement
            // IDocPermissions for the permission lookup.
            if (_originalView != null && (_originalView.Doc as IDocPermissions).Permissions.UserCanOpen)
            {
                // Left drags offer only Move. Right drags offer All, which PART_Header_Drop treats
                // as a request to show the move/copy menu.
                DragDropEffects dragType = DragDropEffects.Move;

                if (rightButton)
                {
                    dragType = DragDropEffects.All;
                }
                
                DragDropHelper.SetToDrag(this.treeViewCabinetAndFolders, new List<DocModelBase> { _originalView.Doc }, dragType);
            }
            _IsDragging = false;
        }

        private TreeViewViewBase GetTreeViewByDescendant(object originalSource)
        {
            // Returns the view behind the tree node whose context owns the element, or null when
            // the data context is not a node context.
            var context = (originalSource as FrameworkElement).DataContext as XamDataTreeNodeDataContext;
            if (context != null)
            {
                return context.Data as TreeViewViewBase;
            }
            return null;
        }

        private void PART_Header_Drop(object sender, DragEventArgs e)
        {
            // Handles a drop on a node header. Internal drops are filtered again by payload type;
            // then a Move goes straight to the matching routine, and other effects open the
            // move/copy menu. Melrera and share file payloads are copied into directories, and
            // anything else is stored as external files. The early returns for rejected payloads
            // skip clearing the highlight and setting e.Handled.
            ContentPresenter border = sender as ContentPresenter;
            if (border != null)
            {
                // Stored in a field because the move/copy menu handlers run after this event has
                // returned.
                _targetView = (border.DataContext as XamDataTreeNodeDataContext).Data as TreeViewViewBase;

                if (CanDropOnTarget(_targetView, e))
                {
                    List<string> fileList = DragDropHelper.GetFilesFromDrop(e);
                    if (DragDropHelper.IsInternalDrop(fileList))
                    {
                        if (_targetView is CabinetTreeViewView)
                        {
                            if (DragDropHelper.SelectedItems.Exists(i => !(i is AldenoDrawerModel)))
                            {
                                return;     //Don't allow a drop if you are trying to place a directory (folder) into a cabinet (only drawers are allowed to be placed in drawers).
                            }
                        }
                        
                        if (DragDropHelper.SelectedItems.Exists(i => (i is AldenoDrawerModel)))    //Whenever a drawer is in the payload - don't allow a drop unless we're dropping it on a cabinet.
                        {
                            if (!(_targetView is CabinetTreeViewView))
                            {
                                return;
                            }
                        }

                        if (e.AllowedEffects == DragDropEffects.Move)    // Move - Right click might be DragDropEffects.All (in which case copy)
                        {
                            // Melrera and share file targets return early, so the highlight
                            // is cleared here before leaving.
                            if (_targetView is AldenoMelreRaFolderTreeViewView)
                            {
                                DoDropOnMelreRaFolder(_targetView as AldenoMelreRaFolderTreeViewView);
                                ClearHighlightBackground(e);
                                return;
                            }
                            else if (_targetView is AldenoShareFileTreeViewView)
                            {
                                DoDropOnShareFileFolder(_targetView as AldenoShareFileTreeViewView);
                                ClearHighlightBackground(e);
                                return;
                            }
                            else if (_targetView is AldenoDirectoryTreeViewView)
                            {
                                AldenoDirectoryTreeViewView folder = _targetView as AldenoDirectoryTreeViewView;

                                DoDrop(folder, MoveType.Move);
                            }
                            else if (_targetView is CabinetTreeViewView)
                            {
                                DoDrop(_targetView, MoveType.Move);
                            }
                        }
                        else    // Copy
                        {
                            // Non-Move effects open the drag-drop menu. The copy and move handlers
                            // below finish the drop using _targetView.
                            getDesiredEffect();
                        }
                    }
                    else if (_targetView is AldenoDirectoryTreeViewView && DragDropHelperMelreRa.HasSelectedItems())
                    {
                        DoDropFromMelreRa(_targetView, MoveType.Copy);
                    }
                    else if (_targetView is AldenoDirectoryTreeViewView && DragDropHelperShareFile.HasSelectedItems())
                    {
                        DoDropFromShareFile(_targetView, MoveType.Copy);
                    }
                    else
                    {
                        // External files: StoreItems receives the file paths and the target's
                        // document, and the target is then selected. A target without a document
                        // gets nothing stored.
                        DocModelBase m = _targetView.Doc;
                        if (m != null)
                        {
                            aldenoCommands.StoreItems.Execute(new StoreItemsArgs(fileList, m), this);
                            _targetView.IsSelected = true;
                        }
                    }
                }
                ClearHighlightBackground(e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Checks edit rights on the destination, using the cabinet's effective permissions for a
        /// cabinet and the document's own permissions otherwise; missing permissions count as no
        /// rights. Without rights, a message is shown from a task and nothing moves. With rights,
        /// the wait dialog appears and DropOnTarget runs on a BackgroundWorker whose completion
        /// handler hides it.
        /// </summary>
        private void DoDrop(TreeViewViewBase destination, MoveType type)
        {
            bool canEdit = false;
            if (destination.Doc is AldenoCabinetModel)
                canEdit = (((AldenoCabinetModel)destination.Doc).EffectivePermissions as AldenoDocPermissions)?.UserCanEdit ?? false;
            else
                canEdit = destination.Doc.Doc.Permissions?.UserCanEdit ?? false;

            if (!canEdit)
            {
                Task.Factory.StartNew(() => MessageBox.Show(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle")));
                return;
            }
            aldenoCommands.ShowMainWaitDialog.Execute(type, this);
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    e.Result = DragDropHelper.DropOnTarget(UserSettings.Instance.MostRecentServer.Port, destination, type);
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.RunWorkerAsync();
        }

        private void DoDropFromMelreRa(TreeViewViewBase destination, MoveType type)
        {
            // Runs the melrera helper's drop on a worker. It shares the completion handler, which
            // hides the wait dialog and reports the affected cabinets when the result is true.
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    e.Result = DragDropHelperMelreRa.DropOnTarget(destination);
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.RunWorkerAsync();
        }

        private void DoDropFromShareFile(TreeViewViewBase destination, MoveType type)
        {
            // Same pattern as DoDropFromMelreRa, using the share file helper.
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    e.Result = DragDropHelperShareFile.DropOnTarget(destination);
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgw_RunWorkerCompleted);
            bgw.RunWorkerAsync();
        }

        private void DoDropOnMelreRaFolder(AldenoMelreRaFolderTreeViewView destination)
        {
            // The worker only queues SendToMelreRa back onto the dispatcher, so the command runs
            // on the UI thread. There is no completion handler, so no cabinet refresh follows.
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        aldenoCommands.SendToMelreRa.Execute(destination, this);
                    }));
                });

            bgw.RunWorkerAsync();
        }

        private void DoDropOnShareFileFolder(AldenoShareFileTreeViewView destination)
        {
            // Same pattern as DoDropOnMelreRaFolder, for the share file command.
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler(
                (object sender, DoWorkEventArgs e) =>
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        aldenoCommands.SendToShareFile.Execute(destination, this);
                    }));
                });

            bgw.RunWorkerAsync();
        }

        private void bgw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread. A permission error shows a message, and the wait dialog is
            // hidden in every case. The error check comes before the cast because reading Result
            // after a failed worker throws, so only an error-free true result reports the affected
            // cabinets.
            if (e.Error is InsufficientPermissionsException)
                MessageBox.Show(StringExt.GetStringFromResource("ErrorNoOpenPermissionAction"), StringExt.GetStringFromResource("ErrorNoOpenPermissionTitle"));

            aldenoCommands.HideMainWaitDialog.Execute(null, this);
            if (e.Error == null && (bool)e.Result)
            {
                RefreshCabinetsRelatedToDragAndDrop();
            }
        }

        private void RefreshCabinetsRelatedToDragAndDrop()
        {
            // Example: moving from cabinet 7 to cabinet 9 reports [9, 7], and a move within
            // cabinet 7 reports [7]. The target always comes first.
            if (OnSuccessfulDragItems != null && _originalView != null)
            {
                List<long> cabIds = new List<long>();
                cabIds.Add(_targetView.CabID);
                if (_targetView.CabID != _originalView.CabID)
                {
                    cabIds.Add(_originalView.CabID);
                }
                OnSuccessfulDragItems(cabIds);
            }
        }

        private static void ClearHighlightBackground(DragEventArgs e)
        {
            // Finds the nearest Border ancestor of the drop source and, if it is named "Bd",
            // clears its templated parent's Background. Drops whose source is itself a Grid,
            // ScrollViewer or Border are skipped.
            if (!(e.OriginalSource is Grid || e.OriginalSource is ScrollViewer || e.OriginalSource is Border))
            {
                System.Windows.Controls.Border b = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(System.Windows.Controls.Border), true) as System.Windows.Controls.Border;
                if (b != null && b.Name == "Bd")
                {
                    b.TemplatedParent.SetValue(Control.BackgroundProperty, null);
                }
            }
        }

        private void getDesiredEffect()
        {
            // Opens the dragDropMenu resource at the pointer. The call returns immediately, and
            // the choice arrives later through the menu's handlers.
            ContextMenu win = this.Resources["dragDropMenu"] as ContextMenu;
            win.Placement = System.Windows.Controls.Primitives.PlacementMode.MousePoint;
            win.IsOpen = true;
        }

        private void DoDragCopy(object sender, RoutedEventArgs e)
        {
            // Copies only into directories or cabinets. Any other target does nothing.
            if (_targetView is AldenoDirectoryTreeViewView)
            {
                AldenoDirectoryTreeViewView folder = _targetView as AldenoDirectoryTreeViewView;

                DoDrop(folder, MoveType.Copy);
            }
            else if (_targetView is CabinetTreeViewView)
            {
                DoDrop(_targetView, MoveType.Copy);
            }
        }

        private void DoDragMove(object sender, RoutedEventArgs e)
        {
            // Uses the same target dispatch as the Move branch of PART_Header_Drop.
            if (_targetView is AldenoMelreRaFolderTreeViewView)
            {
                DoDropOnMelreRaFolder(_targetView as AldenoMelreRaFolderTreeViewView);
            }
            else if (_targetView is AldenoShareFileTreeViewView)
            {
                DoDropOnShareFileFolder(_targetView as AldenoShareFileTreeViewView);
            }
            else if (_targetView is AldenoDirectoryTreeViewView)
            {
                AldenoDirectoryTreeViewView folder = _targetView as AldenoDirectoryTreeViewView;

                DoDrop(folder, MoveType.Move);
            }
            else if (_targetView is CabinetTreeViewView)
            {
                DoDrop(_targetView, MoveType.Move);
            }
        }

        private void DoDragCancel(object sender, RoutedEventArgs e)
        {
        }

        private void treeViewCabinetAndFolders_MouseMove(object sender, MouseEventArgs e)
        {
            // Flashes the node's dragHoverBorder on every mouse move over a node: the border is
            // set fully opaque and faded out over 0.2 s.
            FrameworkElement fe = e.OriginalSource as FrameworkElement;

            var context = fe.DataContext as XamDataTreeNodeDataContext;
            if (context != null && context.Data is TreeViewViewBase)
            {
                FrameworkElement main = Infragistics.Windows.Utilities.GetAncestorFromName(fe, "main");
                if (main != null)
                {
                    FrameworkElement border = Infragistics.Windows.Utilities.GetDescendantFromName(main, "dragHoverBorder");
                    if (border != null)
                    {
                        CreateHoverBackgroundFade(border);
                    }
                }
            }
        }

        private void treeViewCabinetAndFolders_DragOver(object sender, DragEventArgs e)
        {
            // Highlights valid targets and arms the auto-expand for them. On entering a new node,
            // the countdown is armed and then cancelled at once because the context differs from
            // the last one, so it really starts on the second DragOver over that node. Each event
            // also checks whether to auto-scroll.
            FrameworkElement fe = e.OriginalSource as FrameworkElement;

            var context = fe.DataContext as XamDataTreeNodeDataContext;
            if (context != null)
            {
                TreeViewViewBase node = context.Data as TreeViewViewBase;
                if (node != null && CanDropOnTarget(node, e))
                {
                    FrameworkElement main = Infragistics.Windows.Utilities.GetAncestorFromName(fe, "main");
                    if (main != null)
                    {
                        FrameworkElement border = Infragistics.Windows.Utilities.GetDescendantFromName(main, "dragHoverBorder");
                        if (border != null)
                        {
                            CreateHoverBackgroundFade(border);
                        }
                        ExpandNodeOnDrag(node);
                    }
                }
            }

            if (context != _lastDragHoverNode)
            {
                CancelExpandNodeOnDrag();
            }
            _lastDragHoverNode = context;

            TestForScroll();
        }

        private static void CreateHoverBackgroundFade(FrameworkElement border)
        {
            // Animates Opacity from 1 to 0 over 0.2 s. Each call starts a new storyboard from full
            // opacity.
            DoubleAnimation da = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(.2)));
            Storyboard.SetTarget(da, border);
            Storyboard.SetTargetProperty(da, new PropertyPath(OpacityProperty));
            Storyboard sb = new Storyboard();
            sb.Children.Add(da);
            sb.AutoReverse = false;
            sb.Begin();
        }

        public static bool CanDropOnTarget(TreeViewViewBase view, DragEventArgs e)
        {
            // Decides for each event whether a node accepts the current payload, and is also the
            // first check in PART_Header_Drop. File-group-descriptor drops are accepted
            // everywhere. File drops are split into internal drags, as identified by
            // DragDropHelper, and external ones. Any other format is rejected.
            if (view == null)
                return false;

            if (DragDropHelper.IsFileGroupDescriptorDrop(e))
            {
                return true;
            }
            else if (DragDropHelper.IsFileDrop(e))
            {
                List<string> fileList = DragDropHelper.GetFileNamesFromFileDrop(e);

                if (DragDropHelper.IsInternalDrop(fileList))
                {
                    // Internal drops: drawers may go only onto cabinets; a melrera folder
                    // accepts the payload only if it has at least one file; anything else may go
                    // on any node except a cabinet.
                    if (DragDropHelper.SelectedItems != null &&
                        DragDropHelper.SelectedItems.Exists(i => (i is AldenoDrawerModel)))    //Check to see if drawers are being selected.
                    {
                        return (view is CabinetTreeViewView);   //If a drawer is being dragged - only allow drop on a cabinet.
                    }

                    if (view is AldenoMelreRaFolderTreeViewView)
                    {
                        if (DragDropHelper.SelectedItems != null)
                        {
                            return DragDropHelper.SelectedItems.Exists(i => (i is AldenoFileModel) ); // Are any of the items a file (not drawer, not folder, not cabinet)
                        }
                        return false;
                    }
                    
                    return !(view is CabinetTreeViewView);
                }
                else
                {
                    if (view is AldenoMelreRaFolderTreeViewView)
                    {
                        return false;
                    }

                    // Melrera and share file payloads are recognised by a marker string in
                    // the first entry of the file list, and are accepted only on directory nodes
                    // while their helper still holds selected items.
                    bool fromMelreRa = fileList != null && fileList.Count > 0 ? fileList[0] == "MelreRaFile" : false;

                    bool fromShareFile = fileList != null && fileList.Count > 0 ? fileList[0] == "ShareFileFile" : false;

                    // These two flags test whether the dropped paths exist on disk as directories
                    // or as files.
                    bool fromOutlookOrWhateverDir =  fileList != null ? fileList.Exists(f => f.IsExistingDirectoryPath()) : false;

                    bool fromOutlookOrWhateverFile = fileList != null ? fileList.Exists(f => f.IsExistingFilePath()) : false;

                    if (fromMelreRa && DragDropHelperMelreRa.HasSelectedItems() && view is AldenoDirectoryTreeViewView)
                    {
                        return true;
                    }

                    if (fromShareFile && DragDropHelperShareFile.HasSelectedItems() && view is AldenoDirectoryTreeViewView)
                    {
                        return true;
                    }

                    // Dropping external directories is allowed on any node except a melrera
                    // folder, which is rejected above. External files are also allowed, except on
                    // a cabinet.
                    if (fromOutlookOrWhateverDir | fromOutlookOrWhateverFile)
                    {
                        if (fromOutlookOrWhateverFile && (view is CabinetTreeViewView))
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        private void ExpandNodeOnDrag(TreeViewViewBase node)
        {
            // Restarts the countdown only when the node differs from the one already being timed,
            // so repeated DragOver events on one node do not postpone its expansion.
            lock (_lockDragOverTime)
            {
                if (_lastDragOverNode != node)
                {
                    _lastDragOverNode = node;
                    _dragOverTime = 0;
                }
            }
        }

        private void CancelExpandNodeOnDrag()
        {
            // Disarms the countdown; PerformExpandNodeOnDrag ignores a value of -1.
            lock (_lockDragOverTime)
            {
                _lastDragOverNode = null;
                _dragOverTime = -1;
            }
        }

        /// <summary>
        /// Every 100 ms, adds to the counter under the lock. At 500 ms it disarms the counter and
        /// expands the hovered node if it is collapsed and has children. _lastDragOverNode is
        /// always set whenever the counter is armed, because both are assigned together under the
        /// lock. IsExpanded is set from this background thread.
        /// </summary>
        private void PerformExpandNodeOnDrag()
        {
            try
            {
                while(true)
                {
                    Thread.Sleep(sleepIncrement);
                    lock (_lockDragOverTime)
                    {
                        if (_dragOverTime > -1)
                        {
                            _dragOverTime += sleepIncrement;

                            if (_dragOverTime >= totalTimeDelayDragOver)
                            {
                                _dragOverTime = -1;
                                if (!_lastDragOverNode.IsExpanded && _lastDragOverNode.HasChildren)
                                {
                                    _lastDragOverNode.IsExpanded = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // Lets the method return normally when StopDragOverThread aborts it.
                Thread.ResetAbort();
            }
        }

        private void TestForScroll()
        {
            // Auto-scrolls during a drag near the ends of the vertical scroll bar. The edge zone
            // is a tenth of the bar's height, clamped to 10–20 px. Example: a 150 px bar gives 15,
            // so a pointer 12 px from the bottom adds 0.8 to Value, clamped to 0..Maximum, and
            // EndScroll is then raised. The bottom is checked before the top.
            ScrollBar sb = GetTreeViewScrollBar();

            Point pos = weldeRel.Classes.Util.MouseUtilities.CorrectGetPosition(sb);

            double diff = sb.ActualHeight - pos.Y;
            double diffTop = pos.Y;
            double max = sb.ActualHeight / 10;
            max = max < 10 ? 10 : max > 20 ? 20 : max;

            double scrollAmount = 0;
            if (diff <= max)
            {
                scrollAmount = .8;
            }
            else if (diffTop <= max)
            {
                scrollAmount = -.8;
            }
            if (scrollAmount != 0)
            {
                scrollAmount += sb.Value;

                scrollAmount = (scrollAmount < 0) ? 0 : (scrollAmount > sb.Maximum) ? sb.Maximum : scrollAmount;

                sb.Value = scrollAmount;

                sb.RaiseEvent(new ScrollEventArgs(ScrollEventType.EndScroll, sb.Value));
            }
        }

        private ScrollBar GetTreeViewScrollBar()
        {
            // Looks up the named element inside the tree's template, and returns null if it is
            // missing or is not a ScrollBar.
            return Infragistics.Windows.Utilities.GetDescendantFromName(this.treeViewCabinetAndFolders, "VerticalScrollBar") as ScrollBar;
        }

        /// <summary>
        /// Bound by the tree. Replacing the instance raises no change notification, so the code in
        /// this class changes the existing collection in place.
        /// </summary>
        public ObservableCollection<CabinetTreeViewView> CabinetCollection { get; set; }

        public System.Windows.Controls.AutoCompleteBox DrawerSearchBox
        {
            get { return txtSearchDrawer; }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; ContextMenuCommandTarget uses it.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }

    
}
