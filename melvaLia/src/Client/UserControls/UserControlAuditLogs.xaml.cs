/*
 * Shows audit log entries fetched from the server in a grid, filtered by a date range, a set of
 * users and item/action checkboxes, and scoped to everything or to one cabinet or document given
 * through a decorator. On Loaded the filter controls are filled; load failures are collected in
 * errorMessages, and if there are any the dialog is shown and the control closes through
 * CloseOutAction. ApplyFilter copies the control values into the filter fields on the UI thread,
 * then a BackgroundWorker queries the server and posts each row back through the Dispatcher into
 * dgviewLogs. When the worker completes, the first record is selected, its detail is shown and
 * pending errors are reported. Saving to CSV collects the grid records on the UI thread and writes
 * them on a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client.Views;
using weldeRel.Util;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Editors;
using System.IO;
using System.Windows.Media.Imaging;
using weldeRel.Settings;


namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlAuditLogs.xaml
    /// </summary>
    public partial class UserControlAuditLogs : UserControl, weldeRel.GUI.IClosableInPageControl
    {
        #region Enums

        /// <summary>
        /// Picks which resource text SetWaitDialog puts in the overlay; any other value makes
        /// SetWaitDialog throw.
        /// </summary>
        private enum WaitMessage
        {
            LoadingLogs,
            SavingFile,
        }

        #endregion


        #region Events

        /// <summary>
        /// Raised with true by CloseUserControl, both from the Close button and when Loaded finds
        /// errors; nothing happens if no handler is attached.
        /// </summary>
        public event Action<bool> CloseOutAction;

        #endregion


        #region Fields

        /// <summary>
        /// -1 means no scope; the decorator constructor sets exactly one of docID and cabinetID,
        /// and both are sent to AuditGetLogs on every query.
        /// </summary>
        private long docID;
        private long cabinetID;
        /// <summary>
        /// Filled by LoadAllUsers, with deleted users' names suffixed; handed to each grid row and
        /// searched by FindUserName when writing CSV.
        /// </summary>
        private List<AldenoUser> allUsers;
        /// <summary>
        /// Null when built with the parameterless constructor; it decides GetAuditLogItem and the
        /// header icon.
        /// </summary>
        private weldeRel.GUI.DocModelBase decorator;
        /// <summary>
        /// Data source of the grid; it is changed only inside Dispatcher callbacks, so additions
        /// made from the worker land on the UI thread.
        /// </summary>
        private ObservableCollection<AldenoAuditLogDataGridView> dgviewLogs { get; set; }
        /// <summary>
        /// Keyed by error title; a repeated title keeps its first message. Filled during loads and
        /// emptied after the dialog in the load completion handler.
        /// </summary>
        Dictionary<string, string> errorMessages = new Dictionary<string, string>();

        // filter options
        private DateTime startDate;
        /// <summary>
        /// These filter fields are rewritten by PrepareFilterValues before each query and read by
        /// AuditLogs on the worker thread.
        /// </summary>
        private DateTime endDate;
        /// <summary>
        /// Empty means no user restriction, which PrepareFilterValues produces when none or all
        /// users are selected.
        /// </summary>
        private List<long> userIDs;
        /// <summary>
        /// Holds tab Tag plus checkbox Tag for each checked action; empty when none or all actions
        /// are checked.
        /// </summary>
        private List<long> itemActionValues;

        #endregion


        #region Properties

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Always the resource text; assignments are ignored.
        /// </summary>
        public string Title
        {
            get { return StringExt.GetStringFromResource("AuditLogsTitle"); }
            set { }
        }

        #endregion


        #region Constructors

        /// <summary>
        /// Sets the unscoped defaults: both pickers on today, no scope IDs, empty lists and a
        /// header saying all items are shown.
        /// </summary>
        public UserControlAuditLogs()
        {
            InitializeComponent();

            dpkStart.Value = DateTime.Today;
            dpkEnd.Value = DateTime.Today;
            ChkAllDates.IsChecked = false;

            docID = -1;
            cabinetID = -1;
            allUsers = new List<AldenoUser>();
            decorator = null;

            dgviewLogs = new ObservableCollection<AldenoAuditLogDataGridView>();
            xamDataGridAuditLogs.DataSource = dgviewLogs;

            // The decorator constructor clears this header and replaces it with the decorator's
            // name and icon.
            TextBlock txtblkFilterOptionsNone = new TextBlock
                {
                    VerticalAlignment = System.Windows.VerticalAlignment.Center,
                    TextWrapping = TextWrapping.Wrap,
                    Text = StringExt.GetStringFromResource("UserControlAuditLogsFilterOptionsAll"),
                    Margin = new Thickness(0, 0, 8, 0)
                };

            dpnlFilterOptionsHeader.Children.Add(txtblkFilterOptionsNone);

            startDate = DateTime.Today;
            // Overwritten by PrepareFilterValues before the first query.
            endDate = DateTime.MaxValue;

            userIDs = new List<long>();
            itemActionValues = new List<long>(); 

            // Inserted at index 0 so the animated loader sits before the wait text in the panel.
            spnlWaitContent.Children.Insert(0, new GifImage(new Uri(@"pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif")));
        }

        /// <summary>
        /// Runs this() first so the controls exist. A cabinet model scopes by CabID; any other
        /// model scopes by DocID.
        /// </summary>
        public UserControlAuditLogs(weldeRel.GUI.DocModelBase decorator) : this()
        {
            weldeRel.GUI.AldenoCabinetModel decoratorCab = decorator as weldeRel.GUI.AldenoCabinetModel;
            this.decorator = decorator;
            if (decoratorCab != null)
            {
                cabinetID = this.decorator.CabID;
            }
            else
            {
                docID = this.decorator.DocID;
            }

            dpnlFilterOptionsHeader.Children.Clear();
            SetupFilterOptionsHeader();
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Filter options must load first, because PrepareFilterValues reads the user list and the
        /// action tabs built here. If any load failed, the control closes without querying.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadFilterOptions();

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                CloseUserControl();
            }
            else
            {
                ApplyFilter();
            }
        }

        /// <summary>
        /// Keeps the detail panel in step with the grid selection.
        /// </summary>
        private void xamDataGridAuditLogs_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            LoadDetailPanel();
        }

        private void btnApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseUserControl();
        }

        private void CloseUserControl()
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        /// <summary>
        /// Linear search of allUsers; a user ID not in the list gives an empty name instead of
        /// null.
        /// </summary>
        private string FindUserName(long userID)
        {
            AldenoUser user = allUsers.Find(delegate(AldenoUser u)
            {
                return u.UserID == userID;
            });

            if (user == null)
                return string.Empty;

            return user.Name;
        }

        /// <summary>
        /// Doubles embedded quotes for a field the caller wraps in quotes: a"b becomes a""b,
        /// written as "a""b". Null becomes an empty field.
        /// </summary>
        private static string EscapeCsvField(string value)
        {
            if (value == null)
                return string.Empty;

            return value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Disables the main panel while the overlay is visible. The message text is set even when
        /// hiding, so both branches need a valid WaitMessage.
        /// </summary>
        private void SetWaitDialog(WaitMessage message, bool showWait)
        {
            dpnlMain.IsEnabled = !showWait;
            grdWait.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;
            switch (message)
            {
                case WaitMessage.LoadingLogs:
                    {
                        txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlAuditLogsLoadingLogs");
                    } break;
                case WaitMessage.SavingFile:
                    {
                        txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlAuditLogsSavingFile");
                    } break;
                default:
                    throw new NotImplementedException("WaitMessage not implemented yet.");
            }
        }


        private void AddErrorMessage(string error, string message)
        {
            if (!errorMessages.ContainsKey(error))
            {
                errorMessages.Add(error, message);
            }
        }

        /// <summary>
        /// Builds a heading followed by one tab-indented "- title:  message" line for each
        /// collected error.
        /// </summary>
        private void ShowErrorDialog()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(StringExt.GetStringFromResource("UserControlAuditLogsErrorsoccurred"));
            foreach (KeyValuePair<string, string> pair in errorMessages)
            {
                sb.AppendFormat("\t- {0}:  {1}\n", pair.Key.ToString(), pair.Value.ToString());
            }

            System.Windows.MessageBox.Show(sb.ToString(), StringExt.GetStringFromResource("UserControlAuditLogsError"));
        }

        /// <summary>
        /// Filter values are read synchronously while on the UI thread; the load is then queued at
        /// Background priority so pending UI work runs before the overlay appears.
        /// </summary>
        private void ApplyFilter()
        {
            PrepareFilterValues();

            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(LoadAuditLogsInGrid));
        }

        /// <summary>
        /// Copies the detail text of the active record, or an empty string after the panel was
        /// cleared.
        /// </summary>
        private void CopyToClipboard_Click(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(txtblkDetail.Text);
        }

        /// <summary>
        /// Lays out a label, the decorator's type icon and its display name; it dereferences
        /// decorator, so only the decorator constructor calls it.
        /// </summary>
        private void SetupFilterOptionsHeader()
        {
            TextBlock txtblkFilterOptions = new TextBlock
            {
                TextAlignment = TextAlignment.Right,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap,
                Text = StringExt.GetStringFromResource("UserControlAuditLogsFilterOptions"),
                Margin = new Thickness(0, 0, 8, 0),
                MaxWidth = 120
            };

            TextBlock txtblkDocumentname = new TextBlock
            {
                MinWidth = 200,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                Margin = new Thickness(4, 0, 4, 0),
                Text = decorator.DisplayName
            };

            DockPanel dockPanelForImageAndTextblock = new DockPanel();
            dockPanelForImageAndTextblock.Children.Add(txtblkFilterOptions);
            dockPanelForImageAndTextblock.Children.Add(GetDecoratorImage());
            dockPanelForImageAndTextblock.Children.Add(txtblkDocumentname);

            dpnlFilterOptionsHeader.Children.Add(dockPanelForImageAndTextblock);
        }

        /// <summary>
        /// A cabinet model gets the cabinet icon, a directory model gets the drawer or folder icon
        /// by DocType, and a file model gets the image its ImageNameDoc names. With no match, or if
        /// loading throws, an 18x18 image without a source is returned.
        /// </summary>
        private System.Windows.Controls.Image GetDecoratorImage()
        {
            System.Windows.Controls.Image imgDecoratorType = new System.Windows.Controls.Image
            {
                Width = 18,
                Height = 18
            };
            try
            {
                if (this.decorator as weldeRel.GUI.AldenoCabinetModel != null)
                {
                    imgDecoratorType.Source = new BitmapImage(new Uri(@"pack://application:,,,/selnoTo;component/Resource/cabinet16x16.png", UriKind.RelativeOrAbsolute));
                }

                weldeRel.GUI.AldenoDirectoryModel decoratorDir = this.decorator as weldeRel.GUI.AldenoDirectoryModel;
                if (decoratorDir != null)
                {
                    if (decoratorDir.Doc.DocType == DocType.Drawer)
                    {
                        imgDecoratorType.Source = new BitmapImage(new Uri(@"pack://application:,,,/selnoTo;component/Resource/drawer16x16.png", UriKind.RelativeOrAbsolute));
                    }
                    else if (decoratorDir.Doc.DocType == DocType.Folder)
                    {
                        imgDecoratorType.Source = new BitmapImage(new Uri(@"pack://application:,,,/selnoTo;component/Resource/folder16x16.png", UriKind.RelativeOrAbsolute));
                    }
                }

                weldeRel.GUI.AldenoFileModel decoratorFile = this.decorator as weldeRel.GUI.AldenoFileModel;
                if (decoratorFile != null)
                {
                    imgDecoratorType.Source = new BitmapImage(new Uri(new weldeRel.GUI.ImageNameDoc(decoratorFile.Doc).ImageUri, UriKind.RelativeOrAbsolute));
                }

                return imgDecoratorType;
            }
            catch
            {
                return imgDecoratorType;
            }
        }

        /// <summary>
        /// A new worker is made for each load; the overlay shown here is hidden in
        /// bgwLoadAuditLogsInGrid_RunWorkerCompleted.
        /// </summary>
        private void LoadAuditLogsInGrid()
        {
            BackgroundWorker bg = new BackgroundWorker();
            bg.DoWork += (s, args) => bgwLoadAuditLogsInGrid();
            bg.RunWorkerCompleted += bgwLoadAuditLogsInGrid_RunWorkerCompleted;

            SetWaitDialog(WaitMessage.LoadingLogs, true);
            bg.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. The clear and every row addition are posted to the Dispatcher
        /// at the same priority, in that order, so old rows go before new ones arrive. A failed
        /// query is stored in errorMessages for the completion handler instead of being thrown.
        /// </summary>
        private void bgwLoadAuditLogsInGrid()
        {
            try
            {
                ClearAuditLogsInGrid();

                AuditLogs().ForEach(delegate(AldenoAuditLog l)
                {
                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        AldenoAuditLogDataGridView logView = new AldenoAuditLogDataGridView(l, allUsers);
                        dgviewLogs.Add(logView);
                    }));
                });
            }
            catch (Exception e)
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlAuditLogsUnableToLoadLogs"), e.Message);
                DebugLogger.WriteExceptionWithComments(e, "Unable to load log list in bgwLoadAuditLogsInGrid()");
            }
        }

        /// <summary>
        /// Posts the clear to the Dispatcher, so it can be called from the worker or from the UI
        /// thread.
        /// </summary>
        private void ClearAuditLogsInGrid()
        {
            try
            {
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    dgviewLogs.Clear();
                }));
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Unable to clear audit log list");
            }
        }

        /// <summary>
        /// Sends every filter field plus the scope in one server call. Each failure is logged and
        /// rethrown so bgwLoadAuditLogsInGrid records it; the client is closed in every case.
        /// </summary>
        private List<AldenoAuditLog> AuditLogs()
        {
            List<AldenoAuditLog> logs = new List<AldenoAuditLog>();
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    logs = client.AuditGetLogs(startDate, endDate, GetAuditLogItem(), docID, cabinetID, userIDs, itemActionValues);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlAuditLogs", "Failed to talk to server in AuditLogs()");
                    DebugLogger.WriteException(ex);
                    throw;
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                    throw;
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "Unable to get the logs list in AuditLogs()");
                    throw;
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }

            return logs;
        }

        /// <summary>
        /// No decorator queries the Auditing category. Drawer, Folder and File map to their
        /// categories, and any other DocType falls through to Cabinets.
        /// </summary>
        private AldenoAuditLogItem GetAuditLogItem()
        {
            if (decorator == null)
            {
                return AldenoAuditLogItem.Auditing;
            }
            if (decorator.DocType == DocType.Drawer)
            {
                return AldenoAuditLogItem.Drawers;
            }
            if (decorator.DocType == DocType.Folder)
            {
                return AldenoAuditLogItem.Folders;
            }
            if (decorator.DocType == DocType.File)
            {
                return AldenoAuditLogItem.Files;
            }
            return AldenoAuditLogItem.Cabinets;
        }

        /// <summary>
        /// Runs on the UI thread. Errors are shown only once the overlay is hidden, then cleared so
        /// a later load starts with none.
        /// </summary>
        private void bgwLoadAuditLogsInGrid_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // activate first record and load its detail
            if (xamDataGridAuditLogs.Records.Count > 0)
            {
                xamDataGridAuditLogs.ActiveRecord = xamDataGridAuditLogs.Records[0];
                LoadDetailPanel();
            }
            else
            {
                ClearDetailPanel();
            }

            SetWaitDialog(WaitMessage.LoadingLogs, false);

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                errorMessages.Clear();
            }
        }

        private void LoadDetailPanel()
        {
            // Assumes ActiveRecord is a DataRecord bound to a AldenoAuditLogDataGridView. When
            // no record is active, the detail panel is cleared instead.
            DataRecord activeRecord = xamDataGridAuditLogs.ActiveRecord as DataRecord;
            if (activeRecord == null || !(activeRecord.DataItem is AldenoAuditLogDataGridView))
            {
                ClearDetailPanel();
                return;
            }
            // When GetLog returns null the panel keeps the previous record's text.
            AldenoAuditLog log = (activeRecord.DataItem as AldenoAuditLogDataGridView).GetLog();
            if (log != null)
            {
                txtblkFullDate.Text = log.LogDate.ToLongDateString();
                txtblkTime.Text = log.LogDate.ToLongTimeString();
                txtblkIPAddress.Text = log.IPAddress;
                txtblkDetail.Text = log.Detail;
            }
        }

        /// <summary>
        /// Used when no record is active or the grid is empty after a load.
        /// </summary>
        private void ClearDetailPanel()
        {
            txtblkFullDate.Text = string.Empty;
            txtblkTime.Text = string.Empty;
            txtblkIPAddress.Text = string.Empty;
            txtblkDetail.Text = string.Empty;
        }

        /// <summary>
        /// Resets the controls and empties the grid; the filter fields keep their old values until
        /// the next ApplyFilter.
        /// </summary>
        private void btnClearAll_Click(object sender, RoutedEventArgs e)
        {
            ClearAllFilterOptions();
            ClearAuditLogsInGrid();
        }

        /// <summary>
        /// With all dates checked the pickers are ignored by PrepareFilterValues, so they are
        /// disabled to match.
        /// </summary>
        private void ChkAllDates_Checked(object sender, RoutedEventArgs e)
        {
            dpkStart.IsEnabled = false;
            dpkEnd.IsEnabled = false;
        }

        private void ChkAllDates_Unchecked(object sender, RoutedEventArgs e)
        {
            dpkStart.IsEnabled = true;
            dpkEnd.IsEnabled = true;
        }

        private void lstUsers_SelectAll_Click(object sender, RoutedEventArgs e)
        {
            lstUsers.SelectAll();
        }

        private void lstUsers_SelectNone_Click(object sender, RoutedEventArgs e)
        {
            lstUsers.UnselectAll();
        }

        /// <summary>
        /// Clears the selection first, since the list is given a new ItemsSource. Errors recorded
        /// by the reload surface only when a later load completes.
        /// </summary>
        private void lstUsers_Reload_Click(object sender, RoutedEventArgs e)
        {
            lstUsers.UnselectAll();
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(LoadAllUsers));
        }

        /// <summary>
        /// Dates: with all dates checked the range is MinValue to MaxValue; otherwise an unparsable
        /// picker is reset to today, and an end day D becomes D + 1 day - 1 second, so today to
        /// today covers 00:00:00 through 23:59:59. Users: only a partial selection restricts.
        /// Actions: a checked box with Tag a in a tab with Tag t adds t + a.
        /// </summary>
        private void PrepareFilterValues()
        {
            userIDs.Clear();
            itemActionValues.Clear();

            DateTime dateValue;

            // dates
            if (ChkAllDates.IsChecked.Value)
            {
                startDate = DateTime.MinValue;
                endDate = DateTime.MaxValue;
            }
            else
            {
                if (!DateTime.TryParse(Convert.ToString(dpkStart.Value), out dateValue))
                {
                    dpkStart.Value = DateTime.Today;
                }
                if (!DateTime.TryParse(Convert.ToString(dpkEnd.Value), out dateValue))
                {
                    dpkEnd.Value = DateTime.Today;
                }

                // The casts need both pickers to hold DateTime values, which the resets above
                // provide.
                startDate = (DateTime)dpkStart.Value;
                endDate = ((DateTime)dpkEnd.Value).AddDays(1).AddSeconds(-1);
            }

            // user
            if (lstUsers.SelectedItems.Count != 0 && lstUsers.SelectedItems.Count != lstUsers.Items.Count)
            {
                foreach (AldenoUser user in lstUsers.SelectedItems)
                {
                    userIDs.Add(user.UserID);
                }
            }

            // actions
            int actionCount = 0;
            foreach (var tabItem in tabItemActions.Items)
            {
                // Every tab must be a TabItem with a long Tag and ScrollViewer, WrapPanel and
                // CheckBox content, as LoadItemActions builds it; otherwise these casts fail.
                var tabItemValue = (long) (tabItem as TabItem).Tag;
                foreach (var record in (((tabItem as TabItem).Content as ScrollViewer).Content as WrapPanel).Children)
                {
                    var checkBox = record as CheckBox;
                    actionCount++;
                    if (checkBox.IsChecked.Value)
                    {
                        itemActionValues.Add(tabItemValue + (long)checkBox.Tag);
                    }
                }
            }
            // If every checkbox is checked, a new empty list is used, which AuditGetLogs receives
            // as no action restriction.
            if (itemActionValues.Count == actionCount)
            {
                // clear the list since the user selected all of the options
                itemActionValues = new List<long>();
            }
        }

        /// <summary>
        /// Checks all dates, resets both pickers and unchecks every action, leaving no user or
        /// action restriction.
        /// </summary>
        private void ClearAllFilterOptions()
        {
            ChkAllDates.IsChecked = true;
            dpkStart.Value = DateTime.Today;
            dpkEnd.Value = DateTime.Today;

            lstUsers.UnselectAll();

            foreach (var tabItem in tabItemActions.Items)
            {
                foreach (var record in (((tabItem as TabItem).Content as ScrollViewer).Content as WrapPanel).Children)
                {
                    (record as CheckBox).IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Each loader records its failure in errorMessages instead of throwing, so all three run
        /// and UserControl_Loaded checks the result once.
        /// </summary>
        private void LoadFilterOptions()
        {
            LoadDates();
            LoadAllUsers();
            LoadItemActions();
        }

        private void LoadDates()
        {
            dpkStart.Value = DateTime.Today;
            dpkEnd.Value = DateTime.Today;
        }

        /// <summary>
        /// Requests deleted users too; a user with DeletedByUserID above -1 gets a deleted suffix
        /// on its Name, which the list displays. Server fault details go to RunServerErrorHandler
        /// and are not added to errorMessages.
        /// </summary>
        private void LoadAllUsers()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    allUsers = client.UserGetList(GetUserOptions.ReturnIfDeleted, true).ToList();
                    foreach (AldenoUser user in allUsers)
                    {
                        if (user.DeletedByUserID > -1)
                        {
                            user.Name = string.Format("{0} ({1})",
                                                       user.Name,
                                                       StringExt.GetStringFromResource("UserControlAuditLogsDeleted"));
                        }
                    }
                    lstUsers.ItemsSource = allUsers;
                    lstUsers.DisplayMemberPath = "Name";
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlAuditLogs", "Failed to talk to server in LoadAllUsers()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteLine("UserControlAuditLogs", "Unhandled exception in LoadAllUsers()");
                    DebugLogger.WriteException(e);
                    AddErrorMessage(StringExt.GetStringFromResource("UserControlAuditLogsUnableToLoadUsers"), e.Message);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        /// <summary>
        /// Builds one tab per AldenoAuditLogItem value. Each tab has one checkbox per action
        /// hooked to that item, plus a context menu to check or clear all of them. The Tag values
        /// set here are what PrepareFilterValues and SetIsCheckedForAllActionsUnderItem rely on.
        /// </summary>
        private void LoadItemActions()
        {
            try
            {
                // One tab per value of AldenoAuditLogItem, each holding only the actions whose
                // hookup names that item.
                foreach (long itemValue in Enum.GetValues(typeof(AldenoAuditLogItem)))
                {
                    System.Windows.Controls.Image imgCheck = new System.Windows.Controls.Image
                    {
                        Source = new BitmapImage(new Uri(@"pack://application:,,,/selnoTo;component/Resource/check16x16.png", UriKind.RelativeOrAbsolute)),
                        Width = 16,
                        Height = 16
                    };

                    System.Windows.Controls.Image imgClose = new System.Windows.Controls.Image
                    {
                        Source = new BitmapImage(new Uri(@"pack://application:,,,/selnoTo;component/Resource/close16x16.png", UriKind.RelativeOrAbsolute)),
                        Width = 16,
                        Height = 16
                    };

                    ContextMenu contextMenu = new ContextMenu();
                    MenuItem miSelectAll = new MenuItem
                    {
                        Header = StringExt.GetStringFromResource("UserControlAuditLogsSelectAll"),
                        Tag = itemValue,
                        Icon = imgCheck
                    };
                    // The handlers read the menu item's Tag, the same value the tab carries, to
                    // find their tab.
                    miSelectAll.Click += delegate
                    {
                        SetIsCheckedForAllActionsUnderItem((long)miSelectAll.Tag, true);
                    };
                    contextMenu.Items.Add(miSelectAll);

                    MenuItem miClearAll = new MenuItem
                    {
                        Header = StringExt.GetStringFromResource("UserControlAuditLogsClearAll"),
                        Tag = itemValue,
                        Icon = imgClose
                    };
                    miClearAll.Click += delegate
                    {
                        SetIsCheckedForAllActionsUnderItem((long) miClearAll.Tag, false);
                    };
                    contextMenu.Items.Add(miClearAll);

                    TabItemEx tabItem = new TabItemEx
                    {
                        Tag = itemValue,
                        Header = AuditItemActionUtility.ItemDisplayName(itemValue)
                    };

                    WrapPanel wrapPanel = new WrapPanel
                    {
                        Orientation = System.Windows.Controls.Orientation.Horizontal,
                        Margin = new Thickness(0, 12, 12, 12)
                    };

                    // The context menu sits on the ScrollViewer, so right-clicking anywhere in a
                    // tab's content offers select all and clear all for that tab.
                    ScrollViewer sv = new ScrollViewer
                    {
                        ContextMenu = contextMenu,
                        VerticalScrollBarVisibility = ScrollBarVisibility.Auto
                    };
                    
                    foreach (AuditItemActionHookup i in AuditItemActionUtility.ItemActionHookups)
                    {
                        if (i.itemValue == itemValue)
                        {
                            TextBlock txtblkFilterOptionsAll = new TextBlock
                                {
                                    TextWrapping = TextWrapping.Wrap,
                                    Text = AuditItemActionUtility.ActionDisplayName(i.actionValue)
                                };

                            // The checkbox Tag holds the action value that PrepareFilterValues
                            // adds to the tab's Tag.
                            CheckBox chkActivity = new CheckBox
                                {
                                    Content = txtblkFilterOptionsAll,
                                    Tag = i.actionValue,
                                    Margin = new Thickness(12, 3, 0, 3),
                                    Width = 136
                                };
                            wrapPanel.Children.Add(chkActivity);
                        }
                    }

                    sv.Content = wrapPanel;
                    tabItem.Content = sv;
                    tabItemActions.Items.Add(tabItem);
                }
            }
            catch (Exception e)
            {
                DebugLogger.WriteLine("UserControlAuditLogs", "Error in LoadItemActions()");
                DebugLogger.WriteException(e);
                AddErrorMessage(StringExt.GetStringFromResource("UserControlAuditLogsUnableToLoadCategoryItems"), e.Message);
            }
        }

        /// <summary>
        /// Checks or unchecks every action in the first tab whose Tag equals itemValue, then stops;
        /// no match changes nothing.
        /// </summary>
        private void SetIsCheckedForAllActionsUnderItem(long itemValue, bool isChecked)
        {
            foreach (var tabItem in tabItemActions.Items)
            {
                if ((long)(tabItem as TabItem).Tag == itemValue)
                {
                    foreach (var record in (((tabItem as TabItem).Content as ScrollViewer).Content as WrapPanel).Children)
                    {
                        (record as CheckBox).IsChecked = isChecked;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Saving needs at least one row in dgviewLogs; otherwise an information message is shown.
        /// </summary>
        private void SaveToCSV_Click(object sender, RoutedEventArgs e)
        {
            if (dgviewLogs.Count > 0)
            {
                SaveCSVFile();
            }
            else
            {
                System.Windows.MessageBox.Show(StringExt.GetStringFromResource("UserControlAuditLogsNoFilteredRecordsToSave"),
                               StringExt.GetStringFromResource("UserControlAuditLogsUnableToSave"),
                               MessageBoxButton.OK,
                               MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// records is captured on the UI thread and enumerated there, through the dispatcher,
        /// before the worker thread writes the file.
        /// </summary>
        private void SaveCSVFile()
        {
            RecordCollectionBase records = xamDataGridAuditLogs.Records;

            System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();
            dlg.DefaultExt = "csv";
            dlg.Filter = "All Files|*.*|Comma Seperated Values|*.csv";
            dlg.RestoreDirectory = true;
            dlg.SupportMultiDottedExtensions = true;
            dlg.Title = StringExt.GetStringFromResource("UserControlAuditLogsSaveLogToCSVTitle");
            // The suggested name is a resource prefix, the date as yyyy-MM-dd and the time as
            // hhmmss, for example prefix_2020-01-31_093015.csv.
            dlg.FileName = string.Format("{0}_{1}_{2}.csv",
                                         StringExt.GetStringFromResource("UserControlAuditLogsAuditLogCSVNameStart"),
                                         DateTime.Now.ToString("yyyy-MM-dd"),
                                         DateTime.Now.ToString("hhmmss"));

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = dlg.FileName;

                if (!string.IsNullOrEmpty(fileName))
                {
                    // A failed delete is reported, and the save still goes ahead.
                    if (File.Exists(fileName))
                    {
                        try
                        {
                            File.Delete(fileName);
                        }
                        catch (Exception e)
                        {
                            System.Windows.MessageBox.Show(e.Message,
                                           StringExt.GetStringFromResource("UserControlAuditLogsUnableToDeleteFile"),
                                           MessageBoxButton.OK,
                                           MessageBoxImage.Information);
                        }
                    }

                    BackgroundWorker bg = new BackgroundWorker();
                    bg.DoWork += (s, args) => bgwSaveCSVFile(fileName, records);
                    bg.RunWorkerCompleted += bgwSaveCSVFile_RunWorkerCompleted;

                    // The overlay is hidden by bgwSaveCSVFile_RunWorkerCompleted whether or not
                    // writing succeeded.
                    SetWaitDialog(WaitMessage.SavingFile, true);
                    bg.RunWorkerAsync();
                }
            }
        }

        /// <summary>
        /// Writes a quoted header row, then one quoted row per record in the grid's record order.
        /// The records belong to the grid, so they are read with a synchronous Dispatcher.Invoke
        /// and the file is written after it returns. Line breaks in Detail become spaces so each
        /// log stays on one row.
        /// </summary>
        private void bgwSaveCSVFile(string fileName, RecordCollectionBase records)
        {
            try
            {
                using (StreamWriter sw = File.CreateText(fileName))
                {
                    sw.WriteLine("\"DateTime\",\"User\",\"Category\",\"Action\",\"IPAddress\",\"Detail\"");
                    List<AldenoAuditLog> logs = new List<AldenoAuditLog>();
                    this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        foreach (Record r in records)
                        {
                            logs.Add(((r as DataRecord).DataItem as AldenoAuditLogDataGridView).GetLog());
                        }
                    }));
                    foreach (AldenoAuditLog log in logs)
                    {
                        string logLine = string.Format("\"{0}\",\"{1}\",\"{2}\",\"{3}\",\"{4}\",\"{5}\"",
                                                       string.Format("{0} {1}", log.LogDate.ToShortDateString(), log.LogDate.ToLongTimeString()),
                                                       EscapeCsvField(FindUserName(log.UserID)),
                                                       EscapeCsvField(AuditItemActionUtility.ItemDisplayName(log.ItemActionValue)),
                                                       EscapeCsvField(AuditItemActionUtility.ActionDisplayName(log.ItemActionValue)),
                                                       EscapeCsvField(log.IPAddress),
                                                       EscapeCsvField(log.Detail.Replace(Environment.NewLine, " ").Replace("\r", " ").Replace("\n", " ")));
                        sw.WriteLine(logLine);
                    }
                    sw.Flush();
                    sw.Close();
                }

                // The SaveToCSV audit entry is added only after the file was written and only when
                // server settings allow audit tracking.
                if (ServerSettings.Instance.CanTrackAuditLogs())
                {
                    AddSaveToCSVAuditLog();
                }
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message,
                               StringExt.GetStringFromResource("UserControlAuditLogsUnableToSaveFile"),
                               MessageBoxButton.OK,
                               MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Records the export as an Auditing entry with no detail; failures are only logged or
        /// passed to RunServerErrorHandler, so they never interrupt the save.
        /// </summary>
        private void AddSaveToCSVAuditLog()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    client.AuditAddLog(AldenoAuditLogItem.Auditing, AldenoAuditLogAction.SaveToCSV, string.Empty);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlAuditLogs", "Failed to talk to server in AddSaveToCSVAuditLog");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "UserControlAuditLogs");
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
        }

        private void bgwSaveCSVFile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetWaitDialog(WaitMessage.SavingFile, false);
        }

        #endregion
    }
}
