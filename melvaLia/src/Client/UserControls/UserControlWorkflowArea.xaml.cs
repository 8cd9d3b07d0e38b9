/*
 * Shows the current user's workflow items in three lists (pending, tracked and finished) fetched
 * from the server, and turns clicks on them into navigation events. LoadWorkflow refreshes
 * everything in a fixed order. It loads users first, because tracked items look up assignee names
 * in that list, then clears and refills each of the three lists through the dispatcher, then sets
 * the outlook group visibility. A background thread started on Loaded polls every 100 ms and, once
 * SelectWorkflowArea has armed _selectionTime, raises SelectedItemChanged and ActiveItemChanged
 * after a short delay. Clicking an openable item asks the server for its parent directory and
 * raises SelectedWorkflowItemChanged, while the context menu handlers untrack or remove items on
 * the server and in the local lists.
 */
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;

using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlWorkflowArea.xaml
    /// </summary>
    public partial class UserControlWorkflowArea : UserControl
    {
        #region Private members

        /// <summary>
        /// Workflow-filter users from the server. LoadTrackedItems searches this list by UserID for
        /// assignee names, so it has to be filled before tracked items are loaded.
        /// </summary>
        private List<AldenoUser> users;
        /// <summary>
        /// Item last clicked in the tracked list, kept for the Untrack context menu and set back to
        /// null once that menu has run.
        /// </summary>
        private AldenoWorkflowDataView selectedTrackedItem;
        /// <summary>
        /// Item last clicked in the finished list, kept for the Remove context menu and set back to
        /// null once that menu has run.
        /// </summary>
        private AldenoWorkflowDataView selectedFinishedItem;
        /// <summary>
        /// Sleep period in milliseconds of the selection thread, and also the amount added to
        /// _selectionTime on each tick.
        /// </summary>
        private const int sleepIncrement = 100;
        /// <summary>
        /// Milliseconds _selectionTime must reach before the delayed events fire. With 100 ms ticks
        /// they fire on the second tick after arming, so between about 100 and 200 ms after
        /// SelectWorkflowArea, depending on where in the sleep the call lands.
        /// </summary>
        private const int totalTimeDelay = 200;

        /// <summary>
        /// Thread running PerformSelectNode; null after StopSelectionThread.
        /// </summary>
        private Thread _selectionThread;

        /// <summary>
        /// Milliseconds counted since SelectWorkflowArea armed it, where -1 means no notification
        /// is waiting. It is written by SelectWorkflowArea and advanced and reset by the selection
        /// thread.
        /// </summary>
        private int _selectionTime = -1;

        #endregion


        #region Public constructors

        public UserControlWorkflowArea()
        {
            InitializeComponent();

            users = new List<AldenoUser>();
            selectedTrackedItem = null;
            selectedFinishedItem = null;

            // The collections exist, empty, before any load, so PendingDocIDs and the Show methods
            // see zero items rather than null until LoadWorkflow runs.
            PendingItems = new ObservableCollection<AldenoWorkflowDataView>();
            TrackedItems = new ObservableCollection<AldenoWorkflowDataView>();
            FinishedItems = new ObservableCollection<AldenoWorkflowDataView>();
        }

        #endregion



        #region Events
        /// <summary>
        /// Raised by the selection thread after the delay. LoadSelectedDocument also checks it and
        /// returns without contacting the server while it has no handler.
        /// </summary>
        public event Action<ClientLastActiveWorkArea> ActiveItemChanged;

        /// <summary>
        /// Occurs when the user selects an item in the workflow area. This event will raise
        /// a short period of time after the user clicks an item to prevent rapid repetitive events.
        /// </summary>
        public event Action<ClientLastActiveWorkArea> SelectedItemChanged;

        /// <summary>
        /// Occurs when the user selects an item in the workflow area.
        /// </summary>
        public event Action<AldenoDirectoryTreeViewView, long> SelectedWorkflowItemChanged;
        #endregion

        #region Observable collections
        /// <summary>
        /// Each Load method sets the ItemsSource of the matching list control to one of these
        /// collections.
        /// </summary>
        public ObservableCollection<AldenoWorkflowDataView> PendingItems { get; set; }
        public ObservableCollection<AldenoWorkflowDataView> TrackedItems { get; set; }
        public ObservableCollection<AldenoWorkflowDataView> FinishedItems { get; set; }
        #endregion

        #region User Control events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // When workflow is disabled in the server settings, the main panel is swapped for the
            // unavailable panel; the selection thread below is still started.
            if (ServerSettings.Instance.KeyEnabledWorkflow == false)
            {
                this.dpnlMain.Visibility = Visibility.Collapsed;
                this.dpnlUnavailable.Visibility = Visibility.Visible;
            }

            // Started on every Loaded and stopped on every Unloaded, so a control that is loaded
            // again gets a new thread.
            StartSelectionThread();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            StopSelectionThread();
        }

        /// <summary>
        /// Invoked at once by SelectWorkflowArea on the caller's thread, unlike the two delayed
        /// events.
        /// </summary>
        public Action<ClientLastActiveWorkArea> GotFocusNotify { get; set; }

        private void StopSelectionThread()
        {
            // PerformSelectNode catches the resulting ThreadAbortException and resets it, so the
            // thread ends by returning; setting the field to null lets StartSelectionThread create
            // a new one.
            if (_selectionThread != null && _selectionThread.IsAlive)
            {
                _selectionThread.Abort();
            }
            _selectionThread = null;
        }

        private void StartSelectionThread()
        {
            _selectionThread = new Thread(PerformSelectNode);
            // A background thread does not keep the process alive when the application exits.
            _selectionThread.IsBackground = true;
            _selectionThread.Start();
        }

        /// <summary>
        /// Runs until aborted. Both events are raised on this thread, not the UI thread, so
        /// handlers that touch WPF elements have to go through a dispatcher.
        /// </summary>
        private void PerformSelectNode()
        {
            try
            {
                while (true)
                {
                    Thread.Sleep(sleepIncrement);

                    // A time greater than -1 indicates the time since we first
                    // received an event about the node being selected.  We want to
                    // wait a small amount of time before starting the refresh process
                    // so we don't make the requests too quickly.
                    if (_selectionTime > -1)
                    {
                        // Trace: SelectWorkflowArea sets 0; the first tick makes it 100, which is
                        // below 200, so it waits; the second tick makes it 200 and the events
                        // fire. A new SelectWorkflowArea call in between sets it to 0 again and
                        // restarts the count, so a burst of clicks gives one pair of events.
                        _selectionTime += sleepIncrement;

                        if (_selectionTime >= totalTimeDelay)
                        {
                            // Reset before raising, so a handler that calls SelectWorkflowArea
                            // re-arms the delay instead of having its 0 overwritten by -1.
                            _selectionTime = -1;

                            if (this.SelectedItemChanged != null)
                            {
                                this.SelectedItemChanged(ClientLastActiveWorkArea.ndWorkflowArea);
                            }

                            if (this.ActiveItemChanged != null)
                            {
                                this.ActiveItemChanged(ClientLastActiveWorkArea.ndWorkflowArea);
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // ResetAbort stops the runtime from rethrowing the abort at the end of this catch,
                // so the thread ends by returning normally.
                Thread.ResetAbort();
            }
        }
        #endregion

        /// <summary>
        /// This method will load all the workflows. This should be called
        /// when refreshing the user interface.
        /// </summary>
        public void LoadWorkflow()
        {
            // LoadUsers has to come first because LoadTrackedItems resolves assignee names from
            // the users list; any user not found there gets an empty name.
            LoadUsers();
            LoadPendingItems();
            LoadTrackedItems();
            LoadFinishedItems();

            // Runs after the three loads, whose Dispatcher.Invoke adds have already completed, so
            // the counts it reads include the new items.
            UpdateWorkflowOutlookBarGroupVisible();
        }

        private void UpdateWorkflowOutlookBarGroupVisible()
        {
            // Example: 0 pending, 0 tracked and 2 finished gives true; all three empty gives false
            // and the group is hidden. The value is computed here, before BeginInvoke, so the
            // command receives the counts at this moment.
            bool showWorkflowGroup = (this.PendingItems.Count > 0 || this.FinishedItems.Count > 0 || this.TrackedItems.Count > 0);

            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    // Queued on the UI thread with BeginInvoke; this method returns without
                    // waiting for the command to run.
                    aldenoCommands.SetWorkflowOutlookGroupVisible.Execute(showWorkflowGroup, this);
                }), null);
        }

        /// <summary>
        /// This method will cause an event to be triggered indicating the last
        /// work area in the user interface. This method is called when the user
        /// takes on action in the workflow area, such as selecting a tab, etc.
        /// </summary>
        public void SelectWorkflowArea()
        {
            // Arms the delay counted by PerformSelectNode, which raises SelectedItemChanged and
            // ActiveItemChanged about 100 to 200 ms later.
            _selectionTime = 0;
            
            if (GotFocusNotify != null)
            {
                GotFocusNotify(ClientLastActiveWorkArea.ndWorkflowArea);
            }
        }

        /// <summary>
        /// This method will produce list of DocIDs of pending workflow items. 
        /// </summary>
        public List<long> PendingDocIDs()
        {
            // Ids come out in PendingItems order, duplicates included; with nothing pending the
            // list is empty.
            List<long> DocIDs = new List<long>();

            foreach (AldenoWorkflowDataView p in this.PendingItems)
                DocIDs.Add(p.DocID);

            return DocIDs;
        }

        private void PendingItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // UnselectAll below raises SelectionChanged again with nothing selected, and this
            // return ends that second call.
            if (this.icItemsPending.SelectedItems.Count == 0)
            {
                return;
            }

            var workflowView = this.icItemsPending.SelectedItem as AldenoWorkflowDataView;

            // Clearing the selection means a later click on the same item changes the selection
            // again and reaches this handler once more.
            this.icItemsPending.UnselectAll();

            // Only items whose server permissions allow opening are navigated to; the others get a
            // message built from a resource format string and the current user's name.
            if (workflowView != null && workflowView.UserCanOpen == true)
            {
                LoadSelectedDocument(workflowView.DocID);
            }
            else
            {
                MessageBox.Show(string.Format("UserControlWorkflowAreaCannotSelectFile".GetStringFromResource(), AldenoUser.Current.Name), 
                    "UserControlWorkflowAreaMessageTitle".GetStringFromResource());
            }
        }

        private void TrackedItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.icItemsTracked.SelectedItems.Count == 0)
            {
                return;
            }

            var workflowView = this.icItemsTracked.SelectedItem as AldenoWorkflowDataView;
            // Stored before UnselectAll and whichever branch follows, so the Untrack menu acts on
            // the last clicked tracked item.
            this.selectedTrackedItem = workflowView;

            this.icItemsTracked.UnselectAll();

            if (workflowView != null && workflowView.UserCanOpen == true)
            {
                LoadSelectedDocument(workflowView.DocID);
            }
            else
            {
                MessageBox.Show(string.Format("UserControlWorkflowAreaCannotSelectFile".GetStringFromResource(),
                    AldenoUser.Current.Name),
                    "UserControlWorkflowAreaMessageTitle".GetStringFromResource());
            }
        }

        private void FinishedItemSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (this.icItemsFinished.SelectedItems.Count == 0)
            {
                return;
            }

            var workflowView = this.icItemsFinished.SelectedItem as AldenoWorkflowDataView;
            this.selectedFinishedItem = workflowView;

            this.icItemsFinished.UnselectAll();

            // Finished items also need a document that is not deleted, where DocIsDeleted was set
            // from DeletedByUserID when the list was loaded.
            if (workflowView != null && workflowView.UserCanOpen == true && workflowView.DocIsDeleted == false)
            {
                LoadSelectedDocument(workflowView.DocID);
            }
            else
            {
                // The deleted check comes first, so a deleted document that the user also cannot
                // open shows the deleted-file message.
                if (workflowView.DocIsDeleted == true)
                {
                    MessageBox.Show("UserControlWorkflowAreaCannotSelectDeletedFile".GetStringFromResource(),
                        "UserControlWorkflowAreaMessageTitle".GetStringFromResource());
                }
                else
                {
                    MessageBox.Show(string.Format("UserControlWorkflowAreaCannotSelectFile".GetStringFromResource(),
                        AldenoUser.Current.Name),
                        "UserControlWorkflowAreaMessageTitle".GetStringFromResource());
                }
            }
        }

        private void LoadSelectedDocument(long docID)
        {
            // Resolves the directory that holds docID through the server and raises
            // SelectedWorkflowItemChanged with a tree view of that directory and the id. A null
            // parent raises nothing.
            if (this.ActiveItemChanged == null)
            {
                return;
            }

            // A new client is made for each call and closed in the finally block.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var parent = client.DocGetParentByChildId(docID);

                    if (parent != null)
                    {
                        var docModelParent = new AldenoDirectoryModel(parent);
                        if (docModelParent != null)
                        {
                            var directoryView = new AldenoDirectoryTreeViewView(docModelParent);
                            this.SelectedWorkflowItemChanged(directoryView, docID);
                        }
                    }
                }
                catch (EndpointNotFoundException exEndPoint)
                {
                    // Endpoint failures are only logged, and server faults go to
                    // RunServerErrorHandler with their detail; this method does not catch other
                    // exceptions.
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in LoadSelectedDocument()");
                    DebugLogger.WriteException(exEndPoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        private void LoadUsers()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // If this call fails, users keeps its previous contents (an empty list after
                    // construction), and tracked items then load with empty assignee names.
                    this.users = client.UserGetList(GetUserOptions.IncludeWorkflowFilterUsersOnly, true).ToList();
                }
                catch (EndpointNotFoundException exEndpoint)
                {
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Failed to talk to server in LoadUsers()");
                    DebugLogger.WriteException(exEndpoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception ex)
                {
                    // Unlike the other loaders, LoadUsers catches every exception, so LoadWorkflow
                    // carries on to the item lists even when this call fails.
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Unhandled exception in LoadUsers()");
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        private void LoadPendingItems()
        {
            // Loads the items assigned to the current user. The tracked and finished loaders
            // follow the same steps: clear, fetch, add each item, then queue the visibility update
            // and the ItemsSource assignment.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Cleared through Dispatcher.Invoke before the server call, so the list is
                    // empty while waiting and stays empty if the call throws.
                    this.Dispatcher.Invoke(new Action(() => { this.PendingItems.Clear(); }), null);

                    var pendingItems = client.DocGetUserAssignedWorkflowItems();

                    // A null result is reported to the user as a load failure, while an empty
                    // result only leads ShowPendingItems to show the no-items text.
                    if (pendingItems != null)
                    {
                        foreach (var item in pendingItems)
                        {
                            // Pending items leave UserAssignedName empty. DocIsDeleted is true for
                            // any DeletedByUserID of 0 or more, and a value of -1 gives false.
                            var itemView = new AldenoWorkflowDataView()
                            {
                                DocID = item.DocID,
                                DocName = item.DisplayName,
                                UserAssignedID = item.UserAssignedID,
                                UserAssignedName = string.Empty,
                                UserCanOpen = item.Permissions.UserCanOpen,
                                DocIsDeleted = (item.DeletedByUserID > -1)
                            };

                            // Invoke waits until the UI thread has added the item, so every item
                            // is in the list before the BeginInvoke below is queued.
                            this.Dispatcher.Invoke(new Action(() => { this.PendingItems.Add(itemView); }), null);
                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            WindowExceptionViewer.Show(Application.Current.MainWindow, "UnableToLoadAssignedWorkflowItems".GetStringFromResource());
                        }), null);
                    }

                    // Queued after all the adds, so ShowPendingItems sees the final count;
                    // ItemsSource is pointed at PendingItems again on every load.
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowPendingItems();
                        this.icItemsPending.ItemsSource = this.PendingItems;
                    }), null);
                }
                catch (EndpointNotFoundException exEndPoint)
                {
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Failed to talk to server in LoadPendingItems");
                    DebugLogger.WriteException(exEndPoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        private void LoadTrackedItems()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    this.Dispatcher.Invoke(new Action(() => { this.TrackedItems.Clear();}), null);

                    var trackedItems = client.DocGetUserTrackedWorkflowItems();

                    if (trackedItems != null)
                    {
                        foreach (var item in trackedItems)
                        {
                            // Linear search of users by UserID; when nothing matches, for example
                            // a user missing from the filtered list, the name stays empty.
                            var user = users.Find(c => c.UserID == item.UserAssignedID);

                            var userAssignedName = (user != null) ? user.Name : string.Empty;

                            var itemView = new AldenoWorkflowDataView()
                            {
                                DocID = item.DocID,
                                DocName = item.DisplayName,
                                UserAssignedID = item.UserAssignedID,
                                UserAssignedName = userAssignedName,
                                UserCanOpen = item.Permissions.UserCanOpen,
                                DocIsDeleted = (item.DeletedByUserID > -1)
                            };

                            this.Dispatcher.Invoke(new Action(() => { this.TrackedItems.Add(itemView); }), null);
                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            WindowExceptionViewer.Show(Application.Current.MainWindow, "UnableToLoadTrackedWorkflowItems".GetStringFromResource());
                        }), null);
                    }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowTrackedItems();
                        this.icItemsTracked.ItemsSource = this.TrackedItems;
                    }), null);
                }
                catch (EndpointNotFoundException exEndpoint)
                {
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Failed to talk to server in LoadTrackedItems");
                    DebugLogger.WriteException(exEndpoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        private void LoadFinishedItems()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    this.Dispatcher.Invoke(new Action(() => { this.FinishedItems.Clear(); }), null);

                    var finishedItems = client.DocGetUserFinishedWorkflowItems();

                    // A null result is shown as a load failure, just as in the other two loaders.
                    if (finishedItems != null)
                    {
                        foreach (var item in finishedItems)
                        {
                            var itemView = new AldenoWorkflowDataView()
                            {
                                DocID = item.DocID,
                                DocName = item.DisplayName,
                                UserAssignedID = item.UserAssignedID,
                                UserAssignedName = string.Empty,
                                UserCanOpen = item.Permissions.UserCanOpen,
                                DocIsDeleted = (item.DeletedByUserID > -1)
                            };

                            this.Dispatcher.Invoke(new Action(() => { this.FinishedItems.Add(itemView); }), null);
                        }
                    }
                    else
                    {
                        this.Dispatcher.Invoke(new Action(() =>
                        {
                            WindowExceptionViewer.Show(Application.Current.MainWindow, "UnableToLoadFinishedWorkflowItems".GetStringFromResource());
                        }), null);
                    }

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        ShowFinishedItems();
                        this.icItemsFinished.ItemsSource = this.FinishedItems;
                    }), null);
                }
                catch (EndpointNotFoundException exEndpoint)
                {
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Failed to talk to server in LoadFinishedItems");
                    DebugLogger.WriteException(exEndpoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

        private void menuUntrack_Click(object sender, RoutedEventArgs e)
        {
            // The item is removed locally only when the server reports success. UntrackItem
            // returns false for a null selection without contacting the server.
            if (this.UntrackItem(this.selectedTrackedItem) == true)
            {
                this.TrackedItems.Remove(this.selectedTrackedItem);
                ShowTrackedItems();
            }

            // Cleared in both outcomes, so the menu needs a new click on a tracked item before it
            // can act again.
            this.selectedTrackedItem = null;
        }

        private void menuUntrackAll_Click(object sender, RoutedEventArgs e)
        {
            // Each tracked item is sent to the server one call at a time.
            foreach (var item in this.TrackedItems)
            {
                this.UntrackItem(item);
            }

            // The local list is cleared whatever each call returned; the next LoadWorkflow shows
            // what the server holds.
            this.TrackedItems.Clear();
            ShowTrackedItems();
        }

        private bool UntrackItem(AldenoWorkflowDataView workflowView)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    if (workflowView != null)
                    {
                        // Returns the server's answer. A null view, an endpoint failure or a
                        // server fault all fall through to return false.
                        return client.DocUntrackWorkflowItem(workflowView.DocID);
                    }
                }
                catch (EndpointNotFoundException exEndpoint)
                {
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Failed to talk to server in UntrackItem()");
                    DebugLogger.WriteException(exEndpoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }

            return false;
        }

        private void menuRemove_Click(object sender, RoutedEventArgs e)
        {
            // The item is removed locally only when the server reports success, and the selection
            // is cleared either way, as in menuUntrack_Click.
            if (this.RemoveFinishedItem(this.selectedFinishedItem) == true)
            {
                this.FinishedItems.Remove(this.selectedFinishedItem);
                ShowFinishedItems();
            }

            this.selectedFinishedItem = null;
        }

        private void menuRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.FinishedItems)
            {
                this.RemoveFinishedItem(item);
            }

            // Cleared whatever each RemoveFinishedItem call returned.
            this.FinishedItems.Clear();
            ShowFinishedItems();
        }

        private bool RemoveFinishedItem(AldenoWorkflowDataView workflowView)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    if (workflowView != null)
                    {
                        // Returns the server's answer. A null view, an endpoint failure or a
                        // server fault all fall through to return false.
                        return client.DocRemoveFinishedWorkflowItem(workflowView.DocID);
                    }
                }
                catch (EndpointNotFoundException exEndpoint)
                {
                    DebugLogger.WriteLine("UserControlWorkflowArea", "Failed to talk to server in RemoveFinishedItem()");
                    DebugLogger.WriteException(exEndpoint);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// This method will show the correct UI based on the number of 
        /// items that are pending.
        /// </summary>
        private void ShowPendingItems()
        {
            // An empty list hides the list control and shows the no-items text, and one or more
            // items reverse that. The loaders call this through the dispatcher after filling the
            // list, and the menu handlers call it directly after removing items.
            if (this.PendingItems.Count == 0)
            {
                this.icItemsPending.Visibility = Visibility.Collapsed;
                this.txtblkNoPendingItems.Visibility = Visibility.Visible;
            }
            else
            {
                this.icItemsPending.Visibility = Visibility.Visible;
                this.txtblkNoPendingItems.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This method will show the correct UI based on the number of 
        /// items that are tracked.
        /// </summary>
        private void ShowTrackedItems()
        {
            // An empty list hides the list control and shows the no-items text, and one or more
            // items reverse that.
            if (this.TrackedItems.Count == 0)
            {
                this.icItemsTracked.Visibility = Visibility.Collapsed;
                this.txtblkNoTrackedItems.Visibility = Visibility.Visible;
            }
            else
            {
                this.icItemsTracked.Visibility = Visibility.Visible;
                this.txtblkNoTrackedItems.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// This method will show the correct UI based on the number of 
        /// items that are finished.
        /// </summary>
        private void ShowFinishedItems()
        {
            // An empty list hides the list control and shows the no-items text, and one or more
            // items reverse that.
            if (this.FinishedItems.Count == 0)
            {
                this.icItemsFinished.Visibility = Visibility.Collapsed;
                this.txtblkNoFinishedItems.Visibility = Visibility.Visible;
            }
            else
            {
                this.icItemsFinished.Visibility = Visibility.Visible;
                this.txtblkNoFinishedItems.Visibility = Visibility.Collapsed;
            }
        }

        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Opens the address read from the AboutWebsiteUrl resource.
            AldenoUtil.LaunchWebSite("AboutWebsiteUrl".GetStringFromResource());
        }
    }
}
