/*
 * Shows the cabinets that the server reports as deleted in a grid, and lets the user restore them
 * or purge them for good. Loading, restoring and purging follow the same pattern. A UI-thread
 * starter clears the shared error collection, shows a wait overlay that disables the main panel,
 * and runs a BackgroundWorker that calls the server and records failures. The completion handler
 * then hides the overlay and shows the collected errors. Grid changes made from a worker are
 * posted back to the UI thread through Dispatcher.BeginInvoke. Purging needs the current user's
 * password first. Restoring first drops selected items whose names clash, and lists them in a
 * separate dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Data;
using weldeRel.Cryptography;
using weldeRel.GUI;
using weldeRel.Util;
using weldeRel.Ext;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlDeletedCabinets : UserControl, weldeRel.GUI.IClosableInPageControl, INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Raised only by Close_Click, always with true; nothing happens if no handler is attached.
        /// </summary>
        public event Action<bool> CloseOutAction;
        #endregion
        #region enums

        /// <summary>
        /// Selects the overlay text in SetWaitDialog; a value not handled in its switch throws
        /// there.
        /// </summary>
        private enum WaitMessage
        {
            LoadDeletedItems,
            Purge,
            Restore
        }
        #endregion

        #region Properties

        public System.Windows.Window CurentWindow { get; set; }

        /// <summary>
        /// Always read from resources; the setter discards the value, so a binding that writes
        /// Title has no effect.
        /// </summary>
        public string Title { get { return StringExt.GetStringFromResource("DeletedCabinetsTitle"); } set { } }

        /// <summary>
        /// The same instance stays the grid's DataSource for the control's lifetime, so the code
        /// clears and mutates it rather than replacing it. Additions and removals go through the UI
        /// thread.
        /// </summary>
        private ObservableCollection<weldeRel.GUI.AldenoCabinetModel> cabinets { get; set; }

        private string password;

        /// <summary>
        /// Raises change notifications for both Password and IsPasswordValid, so anything bound to
        /// validity is re-evaluated whenever the text changes.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { if (password != value) { password = value; Changed("Password"); Changed("IsPasswordValid"); } }
        }

        /// <summary>
        /// Recomputed on every read: hashes whatever is currently typed in txtPassword and compares
        /// it with the stored hash of the current user. Both purge triggers read it at the moment
        /// they fire.
        /// </summary>
        public bool IsPasswordValid
        { get { return PasswordHasher.ComputePasswordHash(txtPassword.Password) == AldenoUser.Current.PasswordHash; } }

        /// <summary>
        /// Keyed by error title, so only the first message per title is kept. It is cleared when
        /// each operation starts and read by every completion handler to decide whether to show the
        /// error dialog.
        /// </summary>
        private Dictionary<string, string> errorMessages = new Dictionary<string, string>();
        /// <summary>
        /// One line per item skipped during a restore. It is replaced with a new builder when each
        /// restore starts, and its length decides whether the duplicates dialog and the reload
        /// follow.
        /// </summary>
        private StringBuilder duplicateMessages = new StringBuilder();

        #endregion

        #region Constructor and private members

        /// <summary>
        /// DataContext is the control itself, so XAML bindings resolve against its properties, such
        /// as Password.
        /// </summary>
        public UserControlDeletedCabinets()
        {
            InitializeComponent();

            //set up items
            cabinets = new ObservableCollection<weldeRel.GUI.AldenoCabinetModel>();

            //set the binding
            this.DataContext = this;
            xamDataGridDeletedItems.DataSource = cabinets;
        }

        /// <summary>
        /// Each Loaded event starts a full fetch from the server; WPF can raise Loaded again when
        /// the control re-enters the visual tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDeletedItemsInGrid();
        }

        #endregion

        #region Button clicks

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridDeletedItems.SelectAll();
        }

        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridDeletedItems.SelectNone();
        }

        /// <summary>
        /// With an empty selection nothing happens; a restore starts at once, without confirmation.
        /// </summary>
        private void Restore_Click(object sender, RoutedEventArgs e)
        {
            if (xamDataGridDeletedItems.SelectedItems.Records.Count > 0)
                RestoreDeletedItems();
        }

        /// <summary>
        /// Only opens the warning overlay; the purge itself waits for a password confirmed through
        /// btnConfirmPurge_Click or the Return key.
        /// </summary>
        private void Purge_Click(object sender, RoutedEventArgs e)
        {
            if (xamDataGridDeletedItems.SelectedItems.Records.Count > 0)
                SetPurgeWarningDialog(true);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
                CloseOutAction.Invoke(true);
        }

        #region purge

        /// <summary>
        /// A wrong password leaves the overlay open and shows no message; the purge starts only
        /// when the hashes match.
        /// </summary>
        private void btnConfirmPurge_Click(object sender, RoutedEventArgs e)
        {
            if (IsPasswordValid)
                PurgeDeletedItems();
        }

        /// <summary>
        /// Return gives the same result as the confirm button, so both paths are gated by the same
        /// hash check.
        /// </summary>
        private void txtPassword_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return && IsPasswordValid)
                PurgeDeletedItems();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SetPurgeWarningDialog(false);
            xamDataGridDeletedItems.SelectNone();  //and don't purge your selected items!
        }
        #endregion
        #endregion

        #region Error messages
        /// <summary>
        /// Adding ("A", "x") and then ("A", "y") keeps only "x", since a second call with the same
        /// title is ignored.
        /// </summary>
        private void AddErrorMessage(string error, string message)
        {
            //Only show unique error messages, so the user
            //doesn't get a dialog for every single item.
            if (!errorMessages.ContainsKey(error))
                errorMessages.Add(error, message);
        }

        /// <summary>
        /// Unlike errors, duplicates are not deduplicated: every call appends its own tab-indented
        /// line.
        /// </summary>
        private void AddDuplicateMessage(string error, string message)
        {
            duplicateMessages.AppendLine(string.Format("\t- {0}:  {1}", error, message));
        }

        /// <summary>
        /// Builds the resource header followed by one tab-indented "title: message" line per unique
        /// title, in dictionary order, and shows it owned by the application's main window.
        /// </summary>
        private void ShowErrorDialog()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(StringExt.GetStringFromResource("UserControlDeletedItemsErrorsOccurred"));

            foreach (KeyValuePair<string, string> pair in errorMessages)
                sb.AppendFormat("\t- {0}:  {1}\n", pair.Key.ToString(), pair.Value.ToString());

            weldeRel.GUI.Client.WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString());
        }

        /// <summary>
        /// The header is inserted at the front only when the dialog is shown, so the builder holds
        /// just item lines until then.
        /// </summary>
        private void ShowDuplicatesDialog()
        {
            duplicateMessages.Insert(0, "\nThe following items could not be restored:\n\n");

            weldeRel.GUI.Client.WindowExceptionViewer.Show(Application.Current.MainWindow, duplicateMessages.ToString(), "Duplicate Named Items Exist");
        }
        #endregion

        #region Wait and Purge warning dialogs
        /// <summary>
        /// Works like a modal: it disables dpnlMain while the warning is visible. On showing, it
        /// resets Password and moves focus to the password box so the user can type straight away
        /// and press Return.
        /// </summary>
        private void SetPurgeWarningDialog(bool showDialog)
        {
            dpnlMain.IsEnabled = !showDialog;
            grdPurgeWarning.Visibility = (showDialog) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            if (showDialog)
            {
                Password = string.Empty;
                txtPassword.Focus();
            }
        }

        /// <summary>
        /// The message is required even when hiding; the text is set whatever the value of
        /// showWait, and an unhandled enum value throws before the method returns.
        /// </summary>
        private void SetWaitDialog(bool showWait, WaitMessage message)
        {
            dpnlMain.IsEnabled = !showWait;
            grdWait.Visibility = (showWait) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;

            switch (message)
            {
                case WaitMessage.LoadDeletedItems:
                    txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlDeletedItemsLoadingDeletedItems");
                    break;
                case WaitMessage.Purge:
                    txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlDeletedItemsPurgingItems");
                    break;
                case WaitMessage.Restore:
                    txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlDeletedItemsRestoringItems");
                    break;
                default:
                    throw new NotImplementedException("WaitMessage not implemented yet.");
            }
        }
        #endregion

        #region Do the cabinets
        #region LoadDeletedItemsInGrid
        /// <summary>
        /// Errors and rows are cleared on the UI thread before the worker starts, so the grid is
        /// empty while the wait overlay shows and the new results fill it.
        /// </summary>
        private void LoadDeletedItemsInGrid()
        {
            //for long running tasks, use a background worker or it will lock up the current thread
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((s, arg) => { bgwLoadDeletedItemsInGrid(); });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwLoadDeletedItems_RunWorkerCompleted);

            errorMessages.Clear();
            cabinets.Clear();
            this.SetWaitDialog(true, WaitMessage.LoadDeletedItems);
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. If the endpoint cannot be reached, the failure is only
        /// logged, so the user sees an empty list without an error dialog. Server faults go to the
        /// shared handler. Any other exception ends up in errorMessages for the completion handler.
        /// </summary>
        private void bgwLoadDeletedItemsInGrid()
        {
            try
            {
                List<AldenoCabinet> items;

                using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        items = client.CabinetGetDeleted();

                        // The rows are added through the dispatcher because the grid-bound
                        // collection belongs to the UI thread.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            foreach (AldenoCabinet item in items)
                                cabinets.Add(new weldeRel.GUI.AldenoCabinetModel(item));
                        }));
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> es)
                    {
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(es.Detail);
                    }
                    finally
                    {
                        if (client != null)
                            client.Close();
                    }
                }
            }
            catch (Exception e)
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlDeletedItemsGeneralException"), e.Message);
            }
        }

        /// <summary>
        /// Runs on the UI thread after the worker returns; errors are shown only when the worker
        /// recorded at least one.
        /// </summary>
        private void bgwLoadDeletedItems_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetWaitDialog(false, WaitMessage.LoadDeletedItems);

            if (this.errorMessages.Count > 0)
                this.ShowErrorDialog();
        }
        #endregion

        #region RestoreDeletedItems
        /// <summary>
        /// Clears the errors and starts a fresh duplicates builder before the worker runs, so
        /// messages from an earlier restore never carry over.
        /// </summary>
        private void RestoreDeletedItems()
        {
            //for long running tasks, use a background worker or it will lock up the current thread
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((s, arg) => { bgwRestoreDeletedItems(); });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwRestoreDeletedItems_RunWorkerCompleted);

            errorMessages.Clear();
            duplicateMessages = new StringBuilder();
            SetWaitDialog(true, WaitMessage.Restore);
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// The worker reads the selection, filters out name clashes (one server call per selected
        /// item), and sends the remaining IDs in one batch. If the call throws, result stays false.
        /// For example, an unreachable endpoint records both a communication error and the generic
        /// unable-to-restore message. An empty filtered list is still sent.
        /// </summary>
        private void bgwRestoreDeletedItems()
        {
            try
            {
                bool result = false;
                List<long> cabIDs = new List<long>();

                List<AldenoCabinetModel> selectedItems = ConvertSelectedRecordsToItems();

                //check for duplicate named item, and send error if one exists
                selectedItems = RemoveSiblingItemsWithDuplicateNames(selectedItems);
                selectedItems.ForEach(c => cabIDs.Add(c.CabID));
                
                using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        result = client.CabinetBatchRestore(cabIDs);
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteLine("UserControlDeletedItems", "Failed to talk to server in RestoreDeletedItems()");
                        DebugLogger.WriteException(ex);
                        AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message);
                    }
                    catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> es)
                    {
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(es.Detail);
                    }
                    finally
                    {
                        if (client != null)
                            client.Close();
                    }
                }

                // The IDs to remove are matched against a snapshot of the collection taken on the
                // worker, and the removal itself is posted to the UI thread.
                if (result)
                {
                    //remove the items from the list
                    List<AldenoCabinetModel> itemsToRemove = cabinets.ToList()
                        .FindAll(i => cabIDs.Contains(i.CabID));
                    
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        itemsToRemove.ForEach(c => cabinets.Remove(c));
                    }));
                }
                else
                    AddErrorMessage(StringExt.GetStringFromResource("UserControlDeletedItemsUnableToRestore"), StringExt.GetStringFromResource("UserControlDeletedItemsRestoreError"));
            }
            catch (Exception e)
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlDeletedItemsGeneralException"), e.Message);
            }
        }

        /// <summary>
        /// Each selected record is cast to a DataRecord and its DataItem taken as
        /// AldenoCabinetModel. Exceptions are logged and rethrown, so the caller's general handler
        /// records them.
        /// </summary>
        private List<AldenoCabinetModel> ConvertSelectedRecordsToItems()
        {
            try
            {
                List<AldenoCabinetModel> selectedItems = new List<AldenoCabinetModel>();
                foreach (Infragistics.Windows.DataPresenter.Record rec in xamDataGridDeletedItems.SelectedItems.Records)
                {
                    AldenoCabinetModel item = (rec as Infragistics.Windows.DataPresenter.DataRecord).DataItem as AldenoCabinetModel;
                    selectedItems.Add(item);
                }
                return selectedItems;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "General exception in ConvertSelectedRecordsToItems()");
                throw;
            }
        }

        /// <summary>
        /// Two passes. First, every item whose lower-cased name matches a non-deleted cabinet is
        /// dropped. Then each loop iteration takes the first unchecked item, groups all items with
        /// the same case-insensitive name, and marks the group checked; in a group larger than one,
        /// only items with the latest DateDeleted survive. Example: "A" deleted at 10:00, "a" at
        /// 12:00 and "B" at 09:00 give [a, B], and "A" is reported. The loop stops once every item
        /// is checked; an empty list stops it at once.
        /// </summary>
        private List<AldenoCabinetModel> RemoveSiblingItemsWithDuplicateNames(List<AldenoCabinetModel> items)
        {
            bool allChecked = false;
            try
            {
                items.RemoveAll(c => NonDeletedSiblingWithDuplicateNameExists(c.DisplayName.ToLower()));

                while (!allChecked)
                {
                    List<AldenoCabinetModel> siblings = new List<AldenoCabinetModel>();

                    foreach (AldenoCabinetModel item in items)
                    {
                        if (item.beenChecked == false)
                        {
                            siblings.AddRange(items.FindAll(c => string.Compare(c.DisplayName, item.DisplayName, true) == 0));
                            siblings.ForEach(c => { c.beenChecked = true; });
                            break;  //we have found all of our siblings
                        }
                    }
                    // A group of one has no clash, so nothing is removed and the loop moves on.
                    if (siblings.Count > 1)
                    {
                        //Grab the most recently deleted one and restore it.
                        //The others will be added to the message to tell the user
                        //that an item was not restored and why.
                        DateTime mostRecentDeletedDate = DateTime.MinValue;
                        foreach (AldenoCabinetModel item in siblings)
                        {
                            if (item.DateDeleted > mostRecentDeletedDate)
                                mostRecentDeletedDate = item.DateDeleted;
                        }

                        //remove and add to the duplicates messageList
                        List<AldenoCabinetModel> doomed = new List<AldenoCabinetModel>();

                        // Items whose DateDeleted equals the latest date are all kept, so a tie
                        // leaves more than one item with that name.
                        items.FindAll(c => string.Compare(c.DisplayName, siblings[0].DisplayName, true) == 0 && c.DateDeleted != mostRecentDeletedDate)
                            .ForEach(d =>
                                {
                                    doomed.Add(d);
                                    AddDuplicateMessage(string.Format(StringExt.GetStringFromResource("UserControlDeletedItemsUnableToRestoreItem"), d.DisplayName), StringExt.GetStringFromResource("UserControlDeletedItemsAnotherItemExists"));
                                });

                        // Removal happens after FindAll has finished, so the list is not changed
                        // while it is being searched.
                        doomed.ForEach(d => items.Remove(d));
                    }
                    allChecked = items.TrueForAll(c => c.beenChecked == true);
                }

                return items;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "General exception in RemoveSiblingItemsWithDuplicateNames()");
                throw;
            }
        }

        /// <summary>
        /// Fetches the full non-deleted cabinet list on every call and compares lower-cased names.
        /// On a match it appends a duplicate line using the lower-cased name and returns true.
        /// Communication and server errors are logged or handled and then rethrown, which aborts
        /// the whole restore through the caller's general handler.
        /// </summary>
        private bool NonDeletedSiblingWithDuplicateNameExists(string name)
        {
            using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    #region Cabinets

                    foreach (AldenoCabinet item in client.CabinetGetList(false, weldeRel.Commands.GetCabinetsOption.NonDeleted))
                    {
                        if (name == item.Name.ToLower())
                        {
                            AddDuplicateMessage(string.Format(StringExt.GetStringFromResource("UserControlDeletedItemsUnableToRestoreItem"), name),
                                StringExt.GetStringFromResource("UserControlDeletedItemsAnotherDrawerExists"));
                            return true;
                        }
                    }
                    #endregion

                    return false;
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlDeletedItems", "Failed to talk to server in NonDeletedSiblingWithDuplicateNameExists");
                    DebugLogger.WriteException(ex);
                    throw;
                }
                catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> es)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(es.Detail);
                    throw;
                }
                catch (Exception)
                { throw; }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        /// <summary>
        /// After hiding the overlay and clearing the selection, it shows errors first and then
        /// duplicates. When duplicates were reported, a full reload is queued at Background
        /// priority, which runs after pending higher-priority work such as the removal posted by
        /// the worker.
        /// </summary>
        private void bgwRestoreDeletedItems_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetWaitDialog(false, WaitMessage.Restore);
            xamDataGridDeletedItems.SelectNone();

            if (this.errorMessages.Count > 0)
                this.ShowErrorDialog();

            if (this.duplicateMessages.Length > 0)
            {
                this.ShowDuplicatesDialog();

                //refresh the list with the background priority
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new System.Action(this.LoadDeletedItemsInGrid));
            }
        }
        #endregion

        #region PurgeDeletedItems
        /// <summary>
        /// The warning overlay is hidden before the wait overlay is shown. Both set
        /// dpnlMain.IsEnabled, so the reverse order would leave the panel enabled during the purge.
        /// </summary>
        private void PurgeDeletedItems()
        {
            //for long running tasks, use a background worker or it will lock up the current thread
            BackgroundWorker bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((s, arg) => { bgwPurgeDeletedItems(); });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwPurgeDeletedItems_RunWorkerCompleted);

            errorMessages.Clear();
            SetPurgeWarningDialog(false);
            SetWaitDialog(true, WaitMessage.Purge);
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Unlike a restore, no name filtering happens: every selected record's CabID is sent in
        /// one batch. A call that throws leaves result false, so the generic unable-to-purge
        /// message is added as well.
        /// </summary>
        private void bgwPurgeDeletedItems()
        {
            bool result = false;
            List<long> cabIDs = new List<long>();
            List<AldenoCabinetModel> itemsToRemove = new List<AldenoCabinetModel>();

            try
            {
                foreach (Infragistics.Windows.DataPresenter.Record rec in xamDataGridDeletedItems.SelectedItems.Records)
                {
                    AldenoCabinetModel item = (rec as Infragistics.Windows.DataPresenter.DataRecord).DataItem as AldenoCabinetModel;
                    cabIDs.Add(item.CabID);
                }

                using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        result = client.CabinetBatchPurge(cabIDs);
                    }
                    catch (System.ServiceModel.EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteLine("UserControlDeletedItems", "Failed to talk to server in bgwPurgeDeletedItems()");
                        DebugLogger.WriteException(ex);
                        AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message);
                    }
                    catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> es)
                    {
                        weldeRel.Util.AldenoUtil.RunServerErrorHandler(es.Detail);
                    }
                    finally
                    {
                        if (client != null)
                            client.Close();
                    }
                }

                if (result)
                {
                    //remove the items from the list
                    itemsToRemove = cabinets.ToList().FindAll(i => cabIDs.Contains(i.CabID));

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        itemsToRemove.ForEach(c => cabinets.Remove(c));
                    }));
                }
                else
                    AddErrorMessage(StringExt.GetStringFromResource("UserControlDeletedItemsUnableToPurge"), StringExt.GetStringFromResource("UserControlDeletedItemsPurgeError"));
            }
            catch (Exception e)
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlDeletedItemsGeneralException"), e.Message);
            }
        }

        /// <summary>
        /// Unlike a restore, nothing is reloaded; purged rows were already removed from the
        /// collection by the worker's posted action.
        /// </summary>
        private void bgwPurgeDeletedItems_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.SetWaitDialog(false, WaitMessage.Purge);
            xamDataGridDeletedItems.SelectNone();

            if (this.errorMessages.Count > 0)
                this.ShowErrorDialog();
        }

        #endregion
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property; does nothing when no subscriber is
        /// attached.
        /// </summary>
        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
