/*
 * Lets the user choose another user and assign the workflow items of a set of documents to them,
 * with an optional comment. On load, a background thread fetches the full user list and keeps only
 * users for whom the server reports every document as openable. It then fills the combo box,
 * preselecting the last assigned user from settings. Assign starts a second thread that assigns
 * each document, saves a workflow comment for each success, stores the chosen user in settings and
 * refreshes the file models. Both threads collect failures in a shared list and return to the UI
 * thread through the dispatcher, which hides the wait dialog, shows any errors and raises
 * CloseOutAction.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;

using weldeRel.Util;
using weldeRel.Commands;
using weldeRel.Settings;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using System.Threading;
using weldeRel.Ext;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlAssignToUser.xaml
    /// </summary>
    public partial class UserControlAssignToUser : UserControl, IClosableInPageControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Filled by both background threads and read on the UI thread after they finish. It is
        /// cleared only when an assignment starts, so load failures never reach the assignment
        /// report, because a failed load closes the control.
        /// </summary>
        List<string> errorMessages = new List<string>();
        /// <summary>
        /// Set from the combo box selection; while it is null, Assign_Click does nothing.
        /// </summary>
        AldenoUser selectedUser;
        /// <summary>
        /// Built once in the constructor from the decorators, in the same order. The same list is
        /// sent for every permission check and walked during assignment.
        /// </summary>
        List<AldenoDoc> docs;
        List<AldenoFileModel> decorators;
        GifImage waitImage;
        /// <summary>
        /// A private copy of the user settings, read on the load thread and written back to the
        /// shared instance after an assignment.
        /// </summary>
        UserSettings settings = new UserSettings();

        private string initialMessageHeader = string.Empty;
        private string initialMessage = string.Empty;

        private bool trackProcess;

        public UserControlAssignToUser(List<AldenoFileModel> decorators)
        {
            InitializeComponent();

            this.decorators = decorators;

            // Copies every current setting, so WorkflowLastAssignedToUserID holds the last saved
            // choice when users load.
            settings.UpdateSettings(UserSettings.Instance.GetAllSettings());

            docs = new List<AldenoDoc>();
            foreach (AldenoFileModel doc in decorators)
            {
                docs.Add(doc.Doc);
            }

            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            // The animated bar sits inside the wait dialog, which SetWaitDialogStatus shows or
            // collapses.
            spnlWaitContent.Children.Add(waitImage);

            // Bindings inside the main panel resolve against this control's TrackProcess,
            // InitialMessageHeader and InitialMessage properties.
            dpnlMain.DataContext = this;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {   
            // Reset to true on every load; the value at assignment time is passed to
            // DocAssignWorkflowItem for each document.
            TrackProcess = true;
            LoadUsers();
        }

        public bool TrackProcess
        {
            get { return trackProcess; }
            // Each setter raises Changed so bound controls pick up values set from code.
            set { trackProcess = value; Changed("TrackProcess"); }
        }

        public string InitialMessageHeader
        {
            get { return initialMessageHeader; }
            set { initialMessageHeader = value; Changed("InitialMessageHeader"); }
        }

        public string InitialMessage
        {
            get { return initialMessage; }
            set { initialMessage = value; Changed("InitialMessage"); }
        }

        private void LoadUsers()
        {   
            // Shown on the UI thread before the worker starts; ProcessLoadUsersResult hides it
            // again.
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlAssignToUserLoadingUsers"), true);

            Thread threadLoadUsers = new Thread(() => Thread_LoadUsers());
            threadLoadUsers.Start();
        }

        /// <summary>
        /// Runs on a worker thread, so every control access below goes through the Dispatcher.
        /// </summary>
        private void Thread_LoadUsers()
        {
            bool isSuccess = false;
            List<AldenoUser> users = new List<AldenoUser>();

            // Get a client instance
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Try to call the syncronous service
                    users = new List<AldenoUser>(client.UserGetList(GetUserOptions.FullUser, false));
                    isSuccess = true;
                }
                catch (EndpointNotFoundException ex) // Got Communications error like can't connect to host
                {
                    DebugLogger.WriteLine("UserControlExportToWindows", "Failed to talk to server in LoadUsers()");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> serverEx) // Got a raised server error, handle it
                {
                    // A server fault adds no message here, but isSuccess stays false, so the
                    // generic load failure message is still added below.
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception ex) // Catch anything not detected
                {
                    DebugLogger.WriteLine("UserControlExportToWindows", "Unhandled exception in LoadUsers()");
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    // Close the client cleanly if throws an exception
                    client.CloseOrAbort();
                }
            }

            // Each of the three failure outcomes adds exactly one message: the call failed, no
            // users exist, or no user can open every document.
            if (isSuccess)
            {
                if (users.Count > 0)
                {
                    List<AldenoUser> visibleUsers = new List<AldenoUser>();
                    foreach (AldenoUser user in users)
                    {
                        // One extra server call per user, each on its own client; 20 users cost 20
                        // permission calls after the list call. Any error inside the check counts
                        // as lacking rights.
                        if (UserHasRightsToAllFiles(user.UserID)) visibleUsers.Add(user);
                    }

                    if (visibleUsers.Count > 0)
                    {
                        // Invoke waits until the combo box is filled, so it is filled before
                        // ProcessLoadUsersResult, which is queued below. Setting the selection
                        // raises Users_SelectionChanged, which sets selectedUser.
                        this.Dispatcher.Invoke((Action)delegate()
                        {
                            cboUsers.ItemsSource = visibleUsers;
                            // If the last assigned user is no longer in the filtered list, for
                            // example after losing rights, the first user is selected instead.
                            AldenoUser user = visibleUsers.Find(u => u.UserID == settings.WorkflowLastAssignedToUserID);
                            if (user != null) cboUsers.SelectedItem = user;
                            else cboUsers.SelectedIndex = 0;
                        });
                    }
                    else
                    {
                        AddErrorMessage(StringExt.GetStringFromResource("UserControlAssignToUserNoUserHasEnoughRights"));
                    }
                }
                else
                {
                    AddErrorMessage(StringExt.GetStringFromResource("UserControlAssignToUserNoUsersExist"));
                }
            }
            else
            {
                AddErrorMessage(StringExt.GetStringFromResource("UserControlAssignToUserUnableToLoadUsers"));
            }

            // Posted in every case, success or not, so the wait dialog is always hidden.
            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                ProcessLoadUsersResult();
            });
        }

        private void ProcessLoadUsersResult()
        {
            SetWaitDialogStatus(string.Empty, false);

            // Any load error closes the control with false, since nothing could be assigned.
            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                CallClosing(false);
            }
        }

        /// <summary>
        /// Returns true only when the server returns an array and every returned document allows
        /// opening; an empty array also gives true. Any caught exception gives false.
        /// </summary>
        private bool UserHasRightsToAllFiles(long userID)
        {
            // Get a client instance
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    AldenoDoc[] docPerms = client.DocGetPermissionsByUserID(userID, docs);

                    if (docPerms == null) return false;
                    foreach (AldenoDoc doc in new List<AldenoDoc>(docPerms))
                    {
                        if (!doc.Permissions.UserCanOpen) return false;
                    }
                    return true;
                }
                catch (EndpointNotFoundException ex) // Got Communications error like can't connect to host
                {
                    DebugLogger.WriteLine("UserControlExportToWindows", "Failed to talk to server in UserHasRightsToViewAllFiles()");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> serverEx) // Got a raised server error, handle it
                {
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception ex) // Catch anything not detected
                {
                    DebugLogger.WriteLine("UserControlExportToWindows", "Unhandled exception in UserHasRightsToViewAllFiles()");
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    // Close the client cleanly if throws an exception
                    client.CloseOrAbort();
                }
                // Reached only after one of the catch blocks has run.
                return false;
            }
        }

        private void Assign_Click(object sender, RoutedEventArgs e)
        {
            // A current user ID of -1 or no selected user makes the click do nothing.
            if (AldenoUser.Current.UserID == -1L || selectedUser == null) return;

            AssignDocuments();
        }

        private void AssignDocuments()
        {   
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlAssignToUserAssigningDocuments"), true);

            Thread threadAssignDocs = new Thread(() => Thread_AssignDocuments());
            threadAssignDocs.Start();
        }

        private void Thread_AssignDocuments()
        {
            // Only this run's failures are reported afterwards.
            errorMessages.Clear();

            // Get a client instance
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    foreach (AldenoDoc doc in docs)
                    {
                        // When the document's owner ID is -1, the current user's ID is passed as
                        // the owner instead.
                        long ownerUserID = doc.UserOwnerID == -1L ? AldenoUser.Current.UserID : doc.UserOwnerID;
                        // A false result adds one message for that document and skips its comment.
                        // An exception instead stops the loop, so the remaining documents are not
                        // processed; a connection or unexpected error adds one message for the run.
                        if (client.DocAssignWorkflowItem(ownerUserID, selectedUser, doc, TrackProcess))
                        {
                            string commentHeader = string.Empty;
                            // The with-comment resource is chosen only when the message is not
                            // blank after trimming. Both variants are formatted with the current
                            // user's name and the selected user's name.
                            commentHeader = string.Format(StringExt.GetStringFromResource(initialMessage.Trim() != string.Empty ? "UserControlAssignToUserAssignedToWithComment" : "UserControlAssignToUserAssignedTo"), AldenoUser.Current.Name, selectedUser.Name);

                            // A comment is saved after every successful assignment, even with an
                            // empty message; Description stores the untrimmed text.
                            client.DocSaveComment(
                                new AldenoComment()
                                {
                                    CreatedByUserID = AldenoUser.Current.UserID,
                                    CreatedDate = DateTime.Now,
                                    DocID = doc.DocID,
                                    Header = commentHeader,
                                    Description = initialMessage,
                                    TypeID = (int)CommentType.CommentTypeID.WorkflowRelated
                                });
                        }
                        else
                        {
                            AddErrorMessage(StringExt.GetStringFromResource("UserControlAssignToUserUnableToAssignDocument"));
                        }
                    }
                }
                catch (EndpointNotFoundException ex) // Got Communications error like can't connect to host
                {
                    DebugLogger.WriteLine("UserControlAssignToUser", "Failed to talk to server in bgwAssignDocuments_DoWork()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(StringExt.GetStringFromResource("UserControlAssignToUserUnableToAssignDocument"));
                }
                catch (FaultException<AldenoServerError> serverEx) // Got a raised server error, handle it
                {
                    // No message is added for a server fault, so the run can end with an empty
                    // error list and no error dialog.
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception ex) // Catch anything not detected
                {
                    DebugLogger.WriteLine("UserControlAssignToUser", "Unhandled exception in bgwAssignDocuments_DoWork()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(StringExt.GetStringFromResource("UserControlAssignToUserUnableToAssignDocument"));
                }
                finally
                {
                    // Close the client cleanly if throws an exception
                    if (client != null) client.Close();
                }
            }

            // Runs whatever the outcome, so a failed assignment still becomes the preselected user
            // next time.
            settings.WorkflowLastAssignedToUserID = selectedUser != null ? selectedUser.UserID : -1L;
            UserSettings.Instance.UpdateSettings(settings.GetAllSettings());
            // The private copy is pushed into the shared instance before saving, so the shared
            // settings hold the new value.
            UserSettings.Instance.SaveSettingsToServer();

            foreach (AldenoFileModel decorator in decorators)
            {
                // Every model is refreshed on this worker thread, whether or not its document was
                // assigned.
                decorator.RefreshWorkflow();
            }

            this.Dispatcher.BeginInvoke((Action)delegate()
            {
                ProcessAssignDocumentsResult();
            });
        }

        private void ProcessAssignDocumentsResult()
        {
            SetWaitDialogStatus(string.Empty, false);

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
            }
            // Always closes with true once an assignment ran, even after showing errors.
            CallClosing(true);
        }

        private void Users_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            selectedUser = cboUsers.SelectedItem as AldenoUser;
            // The header names the newly selected user and is shown through the
            // InitialMessageHeader binding.
            InitialMessageHeader = string.Format(StringExt.GetStringFromResource("UserControlAssignToUserInitialMessageHeader"), selectedUser.Name);
        }

        private void AddErrorMessage(string error)
        {
            errorMessages.Add(error);
        }

        /// <summary>
        /// Touches controls directly; it is called on the UI thread from LoadUsers, AssignDocuments
        /// and the dispatched result handlers.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ShowErrorDialog()
        {
            // Builds the heading, then one tab-and-dash line per message; two errors give the
            // heading plus two lines.
            StringBuilder sb = new StringBuilder();
            sb.Append(StringExt.GetStringFromResource("UserControlAssignToUserErrorsOccurred"));
            foreach (string error in errorMessages)
            {
                sb.AppendFormat("\t- {0}\n", error);
            }
            WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString());
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        private void CallClosing(bool success)
        {
            // Passes the success flag to the host; with no subscriber, nothing happens.
            if (CloseOutAction != null) CloseOutAction(success);
        }

        #region IClosableInPageControl Members
        public event Action<bool> CloseOutAction;

        public Window CurentWindow
        {
            get; set;
        }

        /// <summary>
        /// Always returns the resource text; the setter discards any value.
        /// </summary>
        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("UserControlAssignToUserTitle");
            }
            set
            {
            }
        }
        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises the event only when something has subscribed.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
