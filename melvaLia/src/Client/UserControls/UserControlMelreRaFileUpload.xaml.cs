/*
 * Shows a grid of files bound for one destination drawer and folder, lets the user set a note,
 * password and expiration date on each file or on all of them at once, then uploads them through a
 * MelreRaFileSender and reports the results. LoadFiles builds one view per file on a worker thread
 * and posts each into fileUploadViews, which the grid uses as its data source. SendFiles locks the
 * controls, creates a new sender and wires its events, then a worker thread queues every file not
 * marked canceled and calls the sender. The sender's events update the matching row by DocID and
 * add error text to fileUploadMessages; DisplayResultsDialog reads that text and
 * errorCompletingFileUpload once the send call returns. Reset runs on load and each time the
 * control becomes visible, and restores the apply-to-all values and the buttons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using System.Threading;
using System.ServiceModel;
using System.Collections.ObjectModel;
using weldeRel.GUI;
using System.Windows.Media.Animation;
using weldeRel.Ext;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Util;
using weldeRel.Settings;
using weldeRel.Data;
using weldeRel.Commands;
using weldeRel.GUI.Client;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaFileUpload.xaml
    /// </summary>
    public partial class UserControlMelreRaFileUpload : UserControl
    {
        /// <summary>
        /// Raised only by Close_Click; when nothing is subscribed, clicking Close does nothing.
        /// </summary>
        public event Action Cancel;

        /// <summary>
        /// One view per loaded file. The grid binds to it directly, LoadFiles adds to it through
        /// the dispatcher, and every sender event handler searches it by DocID.
        /// </summary>
        public ObservableCollection<AldenoMelreRaFileUploadView> fileUploadViews;

        /// <summary>
        /// Created anew for each send in Thread_SendFiles and filled by the error handlers. If it
        /// is still empty when DisplayResultsDialog runs, the send is reported as complete.
        /// </summary>
        StringBuilder fileUploadMessages;

        /// <summary>
        /// The last note, password and date applied to all files. They prefill the "all files"
        /// dialogs and are cleared in Reset; the date starts at DateTime.MinValue.
        /// </summary>
        private string noteAll;
        private string passwordAll;
        private DateTime expirationDateAll;

        /// <summary>
        /// Stays null until SendFiles runs, and again after Reset. CancelFileSend_Click and
        /// StopFileSending_Click use the null check to tell "not sending yet" apart from "send
        /// started".
        /// </summary>
        MelreRaFileSender fileSender;

        GifImage waitImage;

        /// <summary>
        /// Cleared just before each SendFiles call and set by fileSender_CompleteFileUploadError.
        /// When true, DisplayResultsDialog adds an extra header above the error list.
        /// </summary>
        private bool errorCompletingFileUpload;

        public UserControlMelreRaFileUpload()
        {
            InitializeComponent();

            // The animated image sits inside the wait panel; SetWaitDialogStatus shows or hides it
            // by switching waitDlg's visibility.
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);

            fileUploadViews = new ObservableCollection<AldenoMelreRaFileUploadView>();
        }

        #region Event Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Makes the XAML bindings under dpnlMain resolve against this control's public
            // members.
            dpnlMain.DataContext = this;

            // Reset does not touch the rows. LoadFiles is what replaces them.
            Reset();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // When a reused control is shown again, it starts with empty apply-to-all values
                // and Send enabled.
                Reset();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Passed to fileSender.SendFiles as the target folder.
        /// </summary>
        public Int32 FolderId { get; set; }

        private String drawerName;
        /// <summary>
        /// The setter also writes the name into tbDestinationDrawer. The same value is handed to
        /// the MelreRaFileSender constructor.
        /// </summary>
        public String DrawerName
        {
            get
            {
                return drawerName;
            }
            set
            {
                drawerName = value;

                tbDestinationDrawer.Text = value;
            }
        }

        #endregion

        #region Files

        private void xamDataGridFiles_Loaded(object sender, RoutedEventArgs e)
        {
            // Because the source is an ObservableCollection, rows that LoadFiles adds later appear
            // in the grid without rebinding.
            xamDataGridFiles.DataSource = fileUploadViews;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns as soon as the worker thread starts. The wait dialog stays up until the worker's
        /// final dispatcher call hides it.
        /// </summary>
        public void LoadFiles(List<AldenoFileModel> files)
        {
            //
            // set up wait dialog
            //
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlMelreRaLoadingFileData"), true);

            fileUploadViews.Clear();

            Thread t = new Thread(() => Thread_LoadFiles(files));
            t.Start();
        }

        private void Thread_LoadFiles(List<AldenoFileModel> files)
        {
            foreach (var file in files)
            {
                // The view is built on the worker thread, but the Add is posted to the UI thread,
                // because the collection is bound to the grid.
                var fileUploadViewTemp = new AldenoMelreRaFileUploadView(file);
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    fileUploadViews.Add(fileUploadViewTemp);
                }));
            }

            // BeginInvoke calls at the same priority run in the order they were posted, so the
            // wait dialog closes only after the last row has been added.
            this.Dispatcher.BeginInvoke(new Action<String, Boolean>(SetWaitDialogStatus), new object[] { String.Empty, false });
        }

        private void SetWaitDialogStatus(String statusText, Boolean show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Page Buttons

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null)
            {
                Cancel();
            }
        }

        #endregion

        #region Notes, Passwords, and Expiration Dates

        private void NoteAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EditNote(null);
        }

        private void NoteImage_Click(object sender, RoutedEventArgs e)
        {
            // If the active record's item is not a file view, the "as" cast yields null and no
            // dialog opens.
            var selectedFileUploadView = ((DataRecord)xamDataGridFiles.ActiveRecord).DataItem as AldenoMelreRaFileUploadView;
            if (selectedFileUploadView != null)
            {
                EditNote(selectedFileUploadView);
            }
        }

        private void EditNote(AldenoMelreRaFileUploadView selectedFileUploadView)
        {
            // A null view means "all files"; the same convention holds in EditPassword and
            // EditExpirationDate.
            var titleNote = selectedFileUploadView == null ? StringExt.GetStringFromResource("UserControlMelreRaNoteForAllFilesTitle") : StringExt.GetStringFromResource("UserControlMelreRaNoteForFileTitle");

            // Prefills the dialog with the stored apply-to-all note, or with the selected row's
            // own note.
            var ucMelreRaFileNote = new UserControlMelreRaFileNote(selectedFileUploadView == null ? noteAll : selectedFileUploadView.Note);

            // Runs when the dialog closes; if keepChanges is false, the edit is discarded. An "all
            // files" note also overwrites notes that were set on single rows. For example, if row
            // A has "x" and the all-note "y" is kept, A becomes "y".
            ucMelreRaFileNote.CloseOutAction += delegate(bool keepChanges)
            {
                if (keepChanges)
                {
                    if (selectedFileUploadView == null)
                    {
                        noteAll = ucMelreRaFileNote.Note;
                        foreach (AldenoMelreRaFileUploadView FileUploadViewTemp in fileUploadViews)
                        {
                            FileUploadViewTemp.Note = ucMelreRaFileNote.Note;
                        }
                    }
                    else
                    {
                        selectedFileUploadView.Note = ucMelreRaFileNote.Note;
                    }
                }
            };

            // Shown modally over the main window, so the rest of the window waits until the
            // callback has run.
            new WindowModalDialog(ucMelreRaFileNote, titleNote) { ResizeMode = System.Windows.ResizeMode.NoResize }.ShowDialog(Application.Current.MainWindow);
        }

        private void PasswordAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EditPassword(null);
        }

        private void PasswordImage_Click(object sender, RoutedEventArgs e)
        {
            var selectedFileUploadView = ((DataRecord)xamDataGridFiles.ActiveRecord).DataItem as AldenoMelreRaFileUploadView;
            if (selectedFileUploadView != null)
            {
                EditPassword(selectedFileUploadView);
            }
        }

        private void EditPassword(AldenoMelreRaFileUploadView selectedFileUploadView)
        {
            var titlePassword = selectedFileUploadView == null ? StringExt.GetStringFromResource("UserControlMelreRaPasswordForAllFilesTitle") : StringExt.GetStringFromResource("UserControlMelreRaPasswordForFileTitle");

            // Prefills with passwordAll or the row's own password, in the same way as EditNote.
            var ucMelreRaFilePassword = new UserControlMelreRaFilePassword(selectedFileUploadView == null ? passwordAll : selectedFileUploadView.Password);

            // Same rule as notes: a kept "all files" password replaces every row's password,
            // including ones set one by one.
            ucMelreRaFilePassword.CloseOutAction += delegate(bool keepChanges)
            {
                if (keepChanges)
                {
                    if (selectedFileUploadView == null)
                    {
                        passwordAll = ucMelreRaFilePassword.Password;
                        foreach (AldenoMelreRaFileUploadView FileUploadViewTemp in fileUploadViews)
                        {
                            FileUploadViewTemp.Password = ucMelreRaFilePassword.Password;
                        }
                    }
                    else
                    {
                        selectedFileUploadView.Password = ucMelreRaFilePassword.Password;
                    }
                }
            };

            new WindowModalDialog(ucMelreRaFilePassword, titlePassword) { ResizeMode = System.Windows.ResizeMode.NoResize }.ShowDialog(Application.Current.MainWindow);
        }

        private void ExpirationDateAll_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EditExpirationDate(null);
        }

        private void ExpirationDateImage_Click(object sender, RoutedEventArgs e)
        {
            var selectedFileUploadView = ((DataRecord)xamDataGridFiles.ActiveRecord).DataItem as AldenoMelreRaFileUploadView;
            if (selectedFileUploadView != null)
            {
                EditExpirationDate(selectedFileUploadView);
            }
        }

        private void EditExpirationDate(AldenoMelreRaFileUploadView selectedFileUploadView)
        {
            var titleExpirationDate = selectedFileUploadView == null ? StringExt.GetStringFromResource("UserControlMelreRaExpirationDateForAllFilesTitle") : StringExt.GetStringFromResource("UserControlMelreRaExpirationDateForFileTitle");

            // After Reset, the "all files" dialog opens with DateTime.MinValue.
            var ucMelreRaFileExpirationDate = new UserControlMelreRaFileExpirationDate(selectedFileUploadView == null ? expirationDateAll : selectedFileUploadView.ExpirationDate);

            // A kept "all files" date is copied to every row; a row-level edit changes only that
            // row.
            ucMelreRaFileExpirationDate.CloseOutAction += delegate(bool keepChanges)
            {
                if (keepChanges)
                {
                    if (selectedFileUploadView == null)
                    {
                        expirationDateAll = ucMelreRaFileExpirationDate.ExpirationDate;
                        foreach (AldenoMelreRaFileUploadView FileUploadViewTemp in fileUploadViews)
                        {
                            FileUploadViewTemp.ExpirationDate = ucMelreRaFileExpirationDate.ExpirationDate;
                        }
                    }
                    else
                    {
                        selectedFileUploadView.ExpirationDate = ucMelreRaFileExpirationDate.ExpirationDate;
                    }
                }
            };

            new WindowModalDialog(ucMelreRaFileExpirationDate, titleExpirationDate) { ResizeMode = System.Windows.ResizeMode.NoResize }.ShowDialog(Application.Current.MainWindow);
        }

        #endregion

        #region Cancel In Progress Send

        private void CancelFileSend_Click(object sender, RoutedEventArgs e)
        {
            var selectedFileUploadView = ((DataRecord)xamDataGridFiles.ActiveRecord).DataItem as AldenoMelreRaFileUploadView;
            if (selectedFileUploadView != null)
            {
                // Before any send, the row is simply marked canceled, and Thread_SendFiles will
                // skip it. During a send, the row shows canceling and the sender is asked to
                // cancel it by DocID. The final canceled status then comes from
                // sender_FileSendCanceled. After a send, fileSender stays set until Reset.
                if (fileSender == null)
                {
                    selectedFileUploadView.Status = FileUploadStatus.canceled;
                }
                else
                {
                    selectedFileUploadView.Status = FileUploadStatus.canceling;
                    fileSender.CancelFileSend(selectedFileUploadView.GetFile().DocID);
                }
            }
        }

        #endregion

        #region Files Send Process

        private void SendFiles_Click(object sender, RoutedEventArgs e)
        {
            SendFiles();
        }

        private void SendFiles()
        {
            // Locks editing and Send first, so the user cannot change rows or start a second send
            // while the worker runs.
            LockControls();

            // A new sender is created for every send and bound to the current drawer name.
            fileSender = new MelreRaFileSender(DrawerName);

            fileSender.FileSendStatusUpdate += new Action<long, long, long>(sender_FileSendStatusUpdate);
            fileSender.FileSendError += new Action<long, string>(sender_FileSendError);
            fileSender.FileSendCanceled += new Action<long>(sender_FileSendCanceled);
            fileSender.FileSendCompleted += new Action<long>(sender_FileSendCompleted);
            fileSender.FileSendInitializing += new Action<long>(sender_FileSendInitializing);
            fileSender.FileSendUploading += new Action<long>(sender_FileSendUploading);
            fileSender.AllFilesSendStopped += new Action(sender_AllFilesSendStopped);
            fileSender.AllFilesSendError += new Action<string>(sender_AllFilesSendError);
            fileSender.CompleteFileUploadError += new Action(fileSender_CompleteFileUploadError);

            Thread t = new Thread(() => Thread_SendFiles());
            t.Start();
        }

        private void Thread_SendFiles()
        {
            List<Int64> filesBeingSent = new List<Int64>();
            foreach (var fileUploadView in fileUploadViews)
            {
                // Canceled rows are left out; every other row is queued with its own note,
                // password and expiration date.
                if (fileUploadView.Status != FileUploadStatus.canceled)
                {
                    filesBeingSent.Add(fileUploadView.GetFile().DocID);
                    fileSender.AddFile(fileUploadView.GetFile(), fileUploadView.GetFile().DocID, fileUploadView.Note, fileUploadView.Password, fileUploadView.ExpirationDate);
                }
            }

            // Replaced here, so messages from an earlier send never carry over.
            fileUploadMessages = new StringBuilder();

            errorCompletingFileUpload = false;
            fileSender.SendFiles(FolderId);

            // Runs on the worker thread once SendFiles has returned; it sees only messages added
            // before that return.
            DisplayResultsDialog();
        }

        private void DisplayResultsDialog()
        {
            //
            // figure out what the results should say
            //
            if (fileUploadMessages.Length == 0 && !errorCompletingFileUpload)
            {
                fileUploadMessages.AppendLine(StringExt.GetStringFromResource("UserControlMelreRaSendFilesComplete"));
            }
            else
            {
                // Each header resource is formatted with Environment.NewLine as its {0} argument.
                fileUploadMessages.Insert(0, String.Format(StringExt.GetStringFromResource("MelreRaFileSenderErrorsUploadingFiles"), Environment.NewLine));
                if (errorCompletingFileUpload)
                {
                    fileUploadMessages.Insert(0, String.Format(StringExt.GetStringFromResource("UnableToUploadFilesToMelreRa"), Environment.NewLine));
                }
            }

            //
            // display the results
            //
            Dispatcher.Invoke(new Action(() =>
                {
                    LockControls();

                    DeadenControls();

                    WindowExceptionViewer.Show(Application.Current.MainWindow, fileUploadMessages.ToString(), StringExt.GetStringFromResource("UserControlMelreRaSendFilesToMelreRa"));
                }
            ));
        }

        #endregion

        //--- ui logic ---

        private void ProcessOpenDrawerResults(Boolean success)
        {
            // The message is cleared first, so a success leaves no stale error on screen.
            ClearMessage();

            if (!success)
            {
                // On failure, Send is disabled and the generic login error is shown in red.
                DeadenControls();
                ShowMessage(StringExt.GetStringFromResource("UserControlMelreRaLoginGenericError"), true);
            }
        }

        private void LockControls()
        {
            dpnlApplyToAllFiles.IsEnabled = false;

            btnSendFiles.IsEnabled = false;

            btnClose.Visibility = Visibility.Hidden;
            btnStop.Visibility = Visibility.Visible;

            foreach (var fileUploadView in fileUploadViews)
            {
                // Each row's view is told to block further edits to its note, password and date.
                fileUploadView.AllowChangeData = false;
            }
        }

        /// <summary>
        /// Restores the apply-to-all values and the buttons. It leaves the rows, and their
        /// AllowChangeData, as they are.
        /// </summary>
        private void Reset()
        {
            fileSender = null;

            noteAll = String.Empty;
            passwordAll = String.Empty;
            expirationDateAll = DateTime.MinValue;

            dpnlApplyToAllFiles.IsEnabled = true;

            btnSendFiles.IsEnabled = true;

            btnClose.Visibility = Visibility.Visible;
            btnStop.Visibility = Visibility.Hidden;

            ClearMessage();
        }

        private void DeadenControls()
        {
            // Unlike LockControls, this leaves dpnlApplyToAllFiles and the rows' AllowChangeData
            // unchanged.
            btnClose.Visibility = Visibility.Visible;
            btnStop.Visibility = Visibility.Hidden;

            btnSendFiles.IsEnabled = false;
        }

        private void ShowMessage(String message, Boolean isErrorMessage)
        {
            txtMessage.Text = message;
            if (isErrorMessage)
            {
                txtMessage.Foreground = Brushes.Red;
            }
            else
            {
                txtMessage.Foreground = Brushes.Black;
            }
            txtMessage.Visibility = Visibility.Visible;
        }

        private void ClearMessage()
        {
            // Hidden, not Collapsed, so the message area keeps its layout space.
            txtMessage.Text = "";
            txtMessage.Visibility = Visibility.Hidden;
        }

        private void StopFileSending_Click(object sender, RoutedEventArgs e)
        {
            // Before any send there is nothing to stop. Once the sender reports a stop,
            // sender_AllFilesSendStopped marks the still-queued rows as canceled.
            if (fileSender != null)
            {
                fileSender.StopFileSending();
            }
        }

        //--- Logging ---

        /// <summary>
        /// This method will add an audit log entry for the added files
        /// </summary>
        /// <param name="fileList">List of files</param>
        public void AddAuditLog(List<AldenoFileModel> fileList)
        {
            // Logs one CHECK_IN_COMPLETE entry per file, only when the server settings allow audit
            // tracking.
            if (ServerSettings.Instance.CanTrackAuditLogs())
            {
                using (ServerTasksClient stc = ServerTaskClientExt.GetServerTaskClient())
                {
                    // The loop is inside the try, so if the endpoint is not found, the remaining
                    // files are not logged. The exception is written to the debug log and not
                    // rethrown.
                    try
                    {
                        foreach (var file in fileList)
                        {
                            stc.AuditAddDocLog(file.Doc.DocID,
                                              file.Doc.CabinetID,
                                              AldenoAuditLogItem.Files,
                                              AldenoAuditLogAction.CHECK_IN_COMPLETE,
                                              string.Empty);

                        }
                    }
                    catch (EndpointNotFoundException ee)
                    {
                        DebugLogger.WriteLine("UserControlMelreRaFileUpload", "Failed to talk to server in AddAuditLog");
                        DebugLogger.WriteException(ee);
                    }
                    catch (FaultException<AldenoServerError> fee)
                    {
                        // A server fault is handed to the shared handler with its detail; other
                        // exception types propagate to the caller. The client is disposed by the
                        // using block in every case.
                        AldenoUtil.RunServerErrorHandler(fee.Detail);
                    }
                }
            }
        }

        //--- Event handlers for sending files in sender ---

        private void sender_AllFilesSendStopped()
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                // Only rows still waiting are canceled; rows that are uploading, completed or in
                // error keep their status.
                if (fileUploadView.Status == FileUploadStatus.queued)
                {
                    fileUploadView.Status = FileUploadStatus.canceled;
                }
            }
        }

        private void sender_AllFilesSendError(String error)
        {
            fileUploadMessages.AppendLine(error);
        }

        private void sender_FileSendError(long docID, String error)
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                // The first row with this DocID gets a formatted tooltip and the error status. A
                // "FileName: error" line is added for the results dialog. If no row matches,
                // nothing is recorded.
                if (fileUploadView.GetFile().DocID == docID)
                {
                    fileUploadView.StatusToolTip = String.Format(StringExt.GetStringFromResource("UserControlMelreRaFileUploadStatusError"), error);
                    fileUploadView.Status = FileUploadStatus.error;

                    fileUploadMessages.AppendLine(String.Format("{0}: {1}", fileUploadView.FileName, error));

                    return;
                }
            }
        }

        private void sender_FileSendStatusUpdate(long docID, long bytesSent, long sizeInBytes)
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                if (fileUploadView.GetFile().DocID == docID)
                {
                    // Example: 512 of 2048 bytes gives 0.25 × 100 = 25, shown as "25%". Math.Round
                    // rounds midpoints to even, so 12.5 shows as "12%".
                    fileUploadView.PercentUploaded = String.Format("{0}%", (int)Math.Round(((Double)bytesSent / (Double)sizeInBytes) * 100));
                    return;
                }
            }
        }

        private void sender_FileSendUploading(long docID)
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                // Marks the first matching row as uploading, once the sender reports that its
                // bytes are being sent.
                if (fileUploadView.GetFile().DocID == docID)
                {
                    fileUploadView.Status = FileUploadStatus.uploading;
                    return;
                }
            }
        }

        private void sender_FileSendInitializing(long docID)
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                // Marks the first matching row as initializing; the sender raises this before the
                // row's upload starts.
                if (fileUploadView.GetFile().DocID == docID)
                {
                    fileUploadView.Status = FileUploadStatus.initializing;
                    return;
                }
            }
        }

        private void sender_FileSendCompleted(long docID)
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                // Sets completed on the first row with this DocID.
                if (fileUploadView.GetFile().DocID == docID)
                {
                    fileUploadView.Status = FileUploadStatus.completed;
                    return;
                }
            }
        }

        private void sender_FileSendCanceled(long docID)
        {
            foreach (var fileUploadView in fileUploadViews)
            {
                // Final state for a row whose cancel was requested in CancelFileSend_Click.
                if (fileUploadView.GetFile().DocID == docID)
                {
                    fileUploadView.Status = FileUploadStatus.canceled;
                    return;
                }
            }
        }

        /// <summary>
        /// Only sets a flag. DisplayResultsDialog reads it and adds the unable-to-upload header.
        /// </summary>
        void fileSender_CompleteFileUploadError()
        {
            errorCompletingFileUpload = true;
        }

        private void xamDataGridFiles_RecordActivated(object sender, Infragistics.Windows.DataPresenter.Events.RecordActivatedEventArgs e)
        {
            // Tints the newly activated row; RecordDeactivating puts the color back.
            AldenoMelreRaFileUploadView activeDataItem = (xamDataGridFiles.ActiveRecord as DataRecord).DataItem as AldenoMelreRaFileUploadView;
            if (activeDataItem != null)
            {
                activeDataItem.BackgroundColor = "Bisque";
            }
        }

        private void xamDataGridFiles_RecordDeactivating(object sender, Infragistics.Windows.DataPresenter.Events.RecordDeactivatingEventArgs e)
        {
            // Reads ActiveRecord during the deactivating event, which is meant to be the row being
            // left, and restores its default color.
            AldenoMelreRaFileUploadView activeDataItem = (xamDataGridFiles.ActiveRecord as DataRecord).DataItem as AldenoMelreRaFileUploadView;
            if (activeDataItem != null)
            {
                activeDataItem.BackgroundColor = "FloralWhite";
            }
        }
    }
}
