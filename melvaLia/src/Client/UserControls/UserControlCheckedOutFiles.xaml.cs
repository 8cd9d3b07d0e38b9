/*
 * Shows the user's currently checked-out files in a grid and lets them check selected ones back
 * in. On load, a BackgroundWorker takes the checked-out list from ClientFileManager, asks the
 * server for each document, and posts the results to the dispatcher to fill the observable
 * collection bound to the grid. Check-in follows the same pattern: it checks in each selected
 * record, then records the successes in checkedInFiles and removes them from the grid. Both paths
 * show a wait overlay, gather errors into a shared dictionary, and report them once the worker
 * completes. The host listens to CloseOutAction and can then read CheckedInFiles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using weldeRel.GUI.Client.Views;
using System.ServiceModel;
using weldeRel.Data;
using weldeRel.Util;
using System.ComponentModel;
using weldeRel.Ext;
using weldeRel.Commands;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlCheckedOutFiles.xaml
    /// </summary>
    public partial class UserControlCheckedOutFiles : UserControl, weldeRel.GUI.IClosableInPageControl
    {
        /// <summary>
        /// Data source of the grid; both worker paths change it only through
        /// Dispatcher.BeginInvoke, so the bound grid is updated on the UI thread.
        /// </summary>
        ObservableCollection<AldenoCheckedOutFileDataGridView> files { get; set; }
        /// <summary>
        /// Keyed by a resource error title, with the exception message as value; cleared when each
        /// worker run starts and read in its RunWorkerCompleted handler.
        /// </summary>
        private Dictionary<string, string> errorMessages = new Dictionary<string, string>();

        /// <summary>
        /// Files checked in while this control is shown, plus every remaining grid file when an
        /// UnexpectedCloseWarning control is closed; exposed through CheckedInFiles.
        /// </summary>
        private List<weldeRel.GUI.AldenoFileModel> checkedInFiles;
        private CheckedOutFilesType checkedOutFilesType;

        private enum WaitMessage
        {
            LoadCheckedOutFiles,
            CheckInFiles
        }

        /// <summary>
        /// Reset after the first automatic selection, so a later load keeps the user's own
        /// selection.
        /// </summary>
        private bool firstLoad; // for selecting all checked out files on the first load, without having to click the select all item first

        public UserControlCheckedOutFiles(CheckedOutFilesType type)
        {
            InitializeComponent();

            // Each type reveals its own warning border and buttons; any other value throws, so the
            // control cannot be built for an unhandled type.
            switch (type)
            {
                case CheckedOutFilesType.LogOutWarning:

                    bdrLogoutWarning.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnLogOut.Visibility = Visibility.Visible;
                    break;
                
                case CheckedOutFilesType.UnexpectedCloseWarning:

                    bdrUnexpectedCloseWarning.Visibility = Visibility.Visible;
                    btnClose.Visibility = Visibility.Visible;
                    break;
                
                case CheckedOutFilesType.NoWarning:

                    btnClose.Visibility = Visibility.Visible;
                    break;

                default: throw new NotImplementedException("CheckedOutFilesType type not implemented yet.");
            }

            firstLoad = true;
            this.checkedOutFilesType = type;
            checkedInFiles = new List<weldeRel.GUI.AldenoFileModel>();
            // The grid is bound to an empty collection here; rows arrive only once
            // UserControl_Loaded starts the load.
            files = new ObservableCollection<AldenoCheckedOutFileDataGridView>();
            xamDataGridCheckedOutFiles.DataSource = files;

            // Index 0 places the animated loader ahead of the panel's other wait content.
            spnlWaitContent.Children.Insert(0, new weldeRel.GUI.GifImage(new Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif")));
        }

        private void LoadCheckedOutFilesInGrid()
        {

            // A fresh worker is made per call, with both handlers attached before RunWorkerAsync.
            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += new DoWorkEventHandler((a, b) =>
            {
                bgwLoadCheckedOutFilesInGrid();
            });

            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwLoadCheckedOutFilesInGrid_RunWorkerCompleted);

            // Clearing before the run means the completion handler reports only this run's errors.
            errorMessages.Clear();
            SetWaitDialog(true, WaitMessage.LoadCheckedOutFiles);
            bgw.RunWorkerAsync();
        }

        private void bgwLoadCheckedOutFilesInGrid()
        {
            try
            {
                List<weldeRel.GUI.AldenoFileModel> checkOutFiles = CheckedOutFiles();

                // The server calls above ran on the worker thread; changes to the bound collection
                // are posted to the UI thread instead.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    files.Clear();

                    checkOutFiles.ForEach(d =>
                    {
                        files.Add(new AldenoCheckedOutFileDataGridView(d));
                    });

                    // In the two warning modes every file starts selected, so one check-in covers
                    // all of them; NoWarning starts with nothing selected.
                    if (firstLoad && checkedOutFilesType != CheckedOutFilesType.NoWarning)
                    {
                        firstLoad = false;
                        xamDataGridCheckedOutFiles.SelectAll();
                    }
                }));
            }

            catch (Exception ex)
            {
                // The error is recorded rather than rethrown, so the worker completes normally and
                // its completion handler shows it.
                AddErrorMessage(StringExt.GetStringFromResource("UserControlCheckedOutFilesLoadingCheckedOutFilesException"), ex.Message);
            }
        }

        /// <summary>
        /// Asks the server for each DocID in ClientFileManager's checked-out list and skips
        /// documents it returns null for. Endpoint and server faults are handled here and the files
        /// gathered so far are returned; for example, if the call for the second of three documents
        /// fails, the list holds only the first.
        /// </summary>
        private List<weldeRel.GUI.AldenoFileModel> CheckedOutFiles()
        {
            List<weldeRel.GUI.AldenoFileModel> files = new List<weldeRel.GUI.AldenoFileModel>();

            List<CheckedOutItem> currentlyCheckedOut = ClientFileManager.Instance.CurrentlyCheckedOut;

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    foreach (var doc in currentlyCheckedOut)
                    {
                        AldenoFile file = client.DocGetAldenoFile(doc.DocID);

                        if (file != null)
                        {
                            files.Add(new weldeRel.GUI.AldenoFileModel(client.DocGetAldenoFile(file.DocID)));
                        }
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlCheckedOutFiles", "Failed to talk to server in CheckedOutFiles");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        // Runs whether or not a server call failed, so the client is closed on
                        // every path.
                        client.Close();
                    }
                }

            }

            return files;
        }

        /// <summary>
        /// Runs on the UI thread after the worker; hides the overlay and shows any collected
        /// errors.
        /// </summary>
        private void bgwLoadCheckedOutFilesInGrid_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetWaitDialog(false, WaitMessage.LoadCheckedOutFiles);

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
            }
        }

        private void CheckInFiles()
        {
            BackgroundWorker bgw = new BackgroundWorker();

            bgw.DoWork += new DoWorkEventHandler((a, b) =>
            {
                bgwCheckInFiles();
            });

            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwCheckInFiles_RunWorkerCompleted);

            errorMessages.Clear();
            SetWaitDialog(true, WaitMessage.CheckInFiles);
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Calls CheckInFile on each selected model and keeps the DocIDs of those that returned
        /// true. Matching grid items are then added to checkedInFiles and removed from the grid.
        /// Example: three selected, two succeed, so two rows disappear and one stays.
        /// </summary>
        private void bgwCheckInFiles()
        {
            try
            {
                List<long> docIDs = new List<long>();

                foreach (Record record in xamDataGridCheckedOutFiles.SelectedItems.Records)
                {
                    var item = ((record as Infragistics.Windows.DataPresenter.DataRecord).DataItem as AldenoCheckedOutFileDataGridView);

                    weldeRel.GUI.AldenoFileModel file = item.GetDoc();

                    if (file.CheckInFile())
                    {
                        docIDs.Add(file.DocID);
                    }
                }

                // ToList takes a snapshot, so this loop does not iterate the collection that the
                // posted removals change.
                files.ToList().FindAll(f => docIDs.Contains(f.GetDoc().DocID)).ForEach(f =>
                {
                    checkedInFiles.Add(f.GetDoc());

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        files.Remove(f);
                    }));
                });
            }
            catch (Exception ex)
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlCheckedOutFilesCheckingInFilesException"), ex.Message);
            }
        }

        private void bgwCheckInFiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetWaitDialog(false, WaitMessage.CheckInFiles);

            // Clears the selection so rows that failed to check in are not left selected.
            xamDataGridCheckedOutFiles.SelectNone();

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
            }
        }

        /// <summary>
        /// Disables the main panel and shows the overlay while a worker runs; the message text is
        /// set even when hiding, and an unhandled message value throws.
        /// </summary>
        private void SetWaitDialog(bool showWait, WaitMessage message)
        {
            dpnlMain.IsEnabled = !showWait;
            grdWait.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;

            switch (message)
            {
                case WaitMessage.LoadCheckedOutFiles: txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlCheckedOutFilesLoadingCheckedOutFiles"); break;
                case WaitMessage.CheckInFiles: txtblkWaitMessage.Text = StringExt.GetStringFromResource("UserControlCheckedOutFilesCheckingInFiles"); break;
                default: throw new NotImplementedException("WaitMessage not implemented yet.");
            }
        }

        /// <summary>
        /// Only the first message per error title is kept, so repeated failures of the same kind
        /// are reported once.
        /// </summary>
        private void AddErrorMessage(string error, string message)
        {
            if (!errorMessages.ContainsKey(error))
            {
                errorMessages.Add(error, message);
            }
        }

        /// <summary>
        /// Builds a heading followed by one tab-indented line per error, then shows it in the
        /// exception viewer over the main window.
        /// </summary>
        private void ShowErrorDialog()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(StringExt.GetStringFromResource("UserControlCheckedOutFilesErrorsOccurred"));

            foreach (KeyValuePair<string, string> pair in errorMessages)
            {
                sb.AppendFormat("\t- {0}:  {1}\n", pair.Key.ToString(), pair.Value.ToString());
            }

            weldeRel.GUI.Client.WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString());
        }

        #region Event handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadCheckedOutFilesInGrid();
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridCheckedOutFiles.SelectAll();
        }

        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridCheckedOutFiles.SelectNone();
        }

        private void CheckIn_Click(object sender, RoutedEventArgs e)
        {
            // With no selected rows the click does nothing and no worker starts.
            if (xamDataGridCheckedOutFiles.SelectedItems.Records.Count > 0)
            {
                CheckInFiles();
            }
        }

        /// <summary>
        /// Acts only when the host has subscribed. For UnexpectedCloseWarning, every row still in
        /// the grid is added to checkedInFiles before signalling true, so CheckedInFiles then lists
        /// them too.
        /// </summary>
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                if (checkedOutFilesType == CheckedOutFilesType.UnexpectedCloseWarning)
                {
                    foreach (var record in xamDataGridCheckedOutFiles.Records)
                    {
                        var item = ((record as Infragistics.Windows.DataPresenter.DataRecord).DataItem as
                                    AldenoCheckedOutFileDataGridView);

                        weldeRel.GUI.AldenoFileModel file = item.GetDoc();
                        checkedInFiles.Add(file);
                    }
                }

                CloseOutAction(true);
            }
        }

        /// <summary>
        /// Signals false, unlike close and log out, which signal true.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        private void LogOut_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        #endregion

        /// <summary>
        /// Raised with true by close and log out, and with false by cancel.
        /// </summary>
        public event Action<bool> CloseOutAction;

        public List<weldeRel.GUI.AldenoFileModel> CheckedInFiles { get { return checkedInFiles; } }

        #region Interface requirements

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Read from resources on each get; the setter ignores any assigned value.
        /// </summary>
        public string Title
        {
            get { return StringExt.GetStringFromResource("CheckedOutFiles"); }
            set { }
        }

        #endregion
    }
}
