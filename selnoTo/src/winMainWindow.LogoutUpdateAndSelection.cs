/*
 * Handles the main window's session and selection work: logout, client updates, system messages,
 * released-file check-in, and finding the active or selected documents. Logout saves settings to
 * disk and server, resets the window to the login page and clears the outlook page, so the command
 * gate then blocks commands until a new page exists. A client update checks with the server,
 * downloads the zip to a temp folder, runs the updater's updater and waits for it, then starts the
 * client updater. Background work such as check-in, prompts and blinking is sent back to the UI
 * thread through the Dispatcher. The selection helpers all branch on ActiveWorkArea,
 * ActiveTreeNode, ActiveViewItem and SelectedItems to decide which documents count as active or
 * selected.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Infragistics.Controls.Menus;
using Infragistics.Windows.Ribbon.Events;
using WF = System.Windows.Forms;
using selnoTo.Pages;
using GalaSoft.MvvmLight.Messaging;
using ICSharpCode.SharpZipLib.Zip;
using Infragistics.Windows.Editors;
using Infragistics.Windows.OutlookBar;
using Infragistics.Windows.Ribbon;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.ServerTask;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Install;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using melvaLia;
using System.Xml.Linq;
using GalaSoft.MvvmLight.Threading;
using System.Threading;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for winMainWindow.xaml
    /// </summary>
    public partial class winMainWindow : Infragistics.Windows.Ribbon.XamRibbonWindow, IFileMoveStatus
    {
        #region Private Methods

        private void ShowHideAdminTabs(bool canSeeAdmin)
        {
            // Both admin tabs share one visibility, so the utilities tab always follows the
            // administration tab. Hiding them does not hide the signature tab; that tab is only
            // ever made visible here, never collapsed.
            tabItemAdministration.Visibility = canSeeAdmin ? Visibility.Visible : Visibility.Collapsed;
            tabItemAdminUtilities.Visibility = tabItemAdministration.Visibility;

            // The signature tab is shown only when the resource window title contains the literal
            // "sybeLix", whatever canSeeAdmin is.
            if (StringExt.GetStringFromResource("WindowTitle").Contains("sybeLix"))
                ribbonTabRightSignature.Visibility = Visibility.Visible;
        }


        public MessageBoxResult PromptUser(string message, string caption)
        {
            // Cancel is only a default; the dialog has Yes and No buttons, so a shown dialog
            // replaces it with one of those.
            MessageBoxResult result = MessageBoxResult.Cancel;

            // Invoke is synchronous, so a background thread can call this and still wait for the
            // user's answer before result is read.
            Dispatcher.Invoke(new Action(() =>
            {
                result = MessageBox.Show(this, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
            }));

            return result;
        }

        void GetUserSettingsForSystem(object serder, EventArgs e)
        {
            //NOTE: This method is called when the UserSettings classes GetSettingsFromServer() method is run.            
            UserDecorator.GetUserSettingsForSystem();
        }

        /// <summary>
        /// Log out the current user and go back to log in screen
        /// </summary>
        /// <param name="goBackToLogin">If the user is giving the option to go back to login decide whether to do so</param>
        private void LogoutUser(bool goBackToLogin)
        {
            // Passing true means the server logout is asked to save the user's data.
            LogoutUser(goBackToLogin, true);
        }

        private void LogoutUser(bool goBackToLogin, bool saveDataToServer)
        {
            try
            {
                // The token is cancelled first so running work sees the logout before the
                // background threads and folder watcher are stopped.
                cancellationTokenSource.Cancel();
                inPageDialog.Visibility = Visibility.Hidden;

                StopClientTasksThread();
                StopWatchingFolder();

                //Save changes to user ribbon settings - do this twice, once to disk once to server
                SaveUserRibbonSettings();
                // Ribbon and view settings are written into UserSettings here, before the settings
                // are saved below.
                SaveUserViewSettings();

                //clear melrera info in case of auto login
                if (UserSettings.Instance.MelreRaAutoLogin == false)
                {
                    // Without auto-login the stored credentials are blanked, so the disk and
                    // server saves below do not keep them.
                    UserSettings.Instance.MelreRaUsername = String.Empty;
                    UserSettings.Instance.MelreRaPassword = String.Empty;
                    UserSettings.Instance.MelreRaAdminAccountUid = String.Empty;
                }

                //clear utopia web login
                UserSettings.Instance.UtopiaAccessToken = string.Empty;


                //Save data to the server - NOTE: this is a static call! Needs to happen before User object is unloaded!
                UserSettings.Instance.SaveSettingsToDisk();
                // Settings go to disk and then to the server while the user is still logged in;
                // UserDecorator.Logout comes last.
                UserSettings.Instance.SaveSettingsToServer();

                //Go back to the login screen, don't do anything if the client wishes to close just log out.    
                if (goBackToLogin)
                {
                    //Do the post logout actions that will reset the window
                    doPostLogout();
                }

                //finally log out the server
                UserDecorator.Logout(saveDataToServer);
            }
            catch (Exception ex2)
            {
                // Any exception is logged and swallowed, so a failure part way through skips the
                // rest, including doPostLogout and the server logout.
                DebugLogger.WriteExceptionWithComments(ex2, "Attempting to log out user and extra actions");
            }
        }

        /// <summary>
        /// Does everything to reset local client
        /// </summary>
        private void doPostLogout()
        {
            // Child windows are closed and the account data is replaced with a fresh object before
            // the status bar command reads it.
            CloseAllChildWindows();
            AldenoUser.Current.MelreRaAccountData = new AldenoMelreRaAccountData();
            aldenoCommands.UpdateMelreRaLoginStatusBar.Execute(null, Application.Current.MainWindow);
            // The system messages panel, its separator and toggle button are hidden and the viewer
            // emptied, so the next user starts with no messages.
            pnlSystemMessages.Visibility = Visibility.Collapsed;
            seperatorSystemMessages.Visibility = Visibility.Collapsed;
            btnSystemMessages.IsChecked = false;
            ucSystemMessagesViewer.ClearMessages();

            //Set the window title
            this.Title = StringExt.GetStringFromResource("SybeLix50");

            //Set status bar visuals
            txtItemsCount.Text = StringExt.GetStringFromResource("StatusBarWelcomeText");
            // The item count text becomes the welcome text, so the limit-reached icon is hidden to
            // match.
            imgItemsLimitReached.Visibility = Visibility.Collapsed;

            // hide the administration tabs
            ShowHideAdminTabs(false);

            //Select the home tab          
            ribbonTabHome.IsSelected = true;

            //Minimize the ribbon            
            ribbonMenu.IsMinimized = true;

            //clear the quick access toolbar
            ribbonMenu.QuickAccessToolbar.Items.Clear();

            // Clearing the default user GUID and turning off auto-login, then saving to disk,
            // stops the next start from logging the previous user back in.
            UserSettings.Instance.DefaultUserGuid = string.Empty;
            UserSettings.Instance.AttemptAutoLogin = false;
            UserSettings.Instance.SaveSettingsToDisk();

            //Create the login page if needed and show it without auto login
            if (_loginPage == null) _loginPage = new pageLogin();
            // The login page object is kept across logouts; only its user name and the auto-login
            // flag are reset before it is shown.
            _loginPage.UserName = UserSettings.Instance.DefaultUserName;
            _loginPage.PerformAutoLogin = false;
            ribbonMenuBarContentArea.Navigate(_loginPage);
            // With _mainOutLookPage null, CanExecuteCommand returns false, so commands stay
            // blocked until a new login builds the page again.
            _mainOutLookPage = null;
            _serverInvalidPage = null;
            aldenoCommands.LogOutAlowed = false;
        }

        private void SaveWindowSizeLocation()
        {
            // A minimized window is skipped so its size and position do not overwrite the last
            // restored values.
            if (this.WindowState != System.Windows.WindowState.Minimized)
            {
                // Size, position and state are stored together and saved to disk at once, so a
                // maximized window keeps its state along with its earlier bounds.
                UserSettings.Instance.MainWindowWidth = this.Width;
                UserSettings.Instance.MainWindowHeight = this.Height;
                UserSettings.Instance.MainWindowTop = this.Top;
                UserSettings.Instance.MainWindowLeft = this.Left;
                UserSettings.Instance.MainWindowState = this.WindowState;
                UserSettings.Instance.SaveSettingsToDisk();
            }
        }

        /// <summary>
        /// Determine if the conditions exist to allow command execution
        /// </summary>
        /// <returns></returns>
        public bool CanExecuteCommand()
        {
            // Both overloads forward with false for each flag, so neither the server-invalid page
            // nor read-only mode gets an exemption.
            return CanExecuteCommand(false, false);
        }

        public bool CanExecuteCommand(bool ignoreServerInvalid)
        {
            // Only the server-invalid exemption is passed on; read-only mode still blocks
            // commands.
            return CanExecuteCommand(ignoreServerInvalid, false);
        }

        /// <summary>
        /// The checks run in order and the first match wins. With the server-invalid page shown and
        /// ignoreServerInvalid true the result is true even with no outlook page. Otherwise a
        /// missing outlook page, a visible in-page dialog or wait dialog, disableCommands, or
        /// read-only mode without ignoreSubscriptionExpired each gives false.
        /// </summary>
        public bool CanExecuteCommand(bool ignoreServerInvalid, bool ignoreSubscriptionExpired)
        {
            // server invalid doesn't care if main outlook pages exist
            if (_serverInvalidPage != null && ignoreServerInvalid) return true;

            if (_mainOutLookPage == null) return false;
            if (inPageDialog.Visibility == System.Windows.Visibility.Visible) return false;
            if (waitDlg.Visibility == System.Windows.Visibility.Visible) return false;
            if (disableCommands) return false;
            if (putInReadonlyMode && !ignoreSubscriptionExpired) return false;
            return true;
        }

        private void SetDocumentRibbonGroupsVisible(bool visible)
        {
            // The check-in/out, document action and tagged file groups share one visibility value
            // and are always toggled together.
            grpCheckInOut.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            grpDocumentActions.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            grpTaggedFiles.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetWorkflowRibbonGroupsVisible(bool visible)
        {
            grpWorkflow.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetFolderDrawerRibbonGroupsVisible(bool visible)
        {
            grpDrawerFolderActions.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        private void SetWorkflowButtonsVisible()
        {
            // All three controls are collapsed first, so at most one of them is visible when the
            // method returns.
            btnOnlyAutomatedWorkflow.Visibility = Visibility.Collapsed;
            btnOnlyLegacyWorkflow.Visibility = Visibility.Collapsed;
            menuWorkflows.Visibility = Visibility.Collapsed;

            // Both workflow types give the combined menu. Only one type gives its single button.
            // Neither type falls through to the menu.
            if (ServerSettings.Instance.AutomatedWorkflowAvailable(AldenoUser.Current.UserID) &&
                ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                menuWorkflows.Visibility = Visibility.Visible;
            }
            else if (ServerSettings.Instance.AutomatedWorkflowAvailable(AldenoUser.Current.UserID))
            {
                btnOnlyAutomatedWorkflow.Visibility = Visibility.Visible;
            }
            else if (ServerSettings.Instance.LegacyWorkflowAvailable)
            {
                btnOnlyLegacyWorkflow.Visibility = Visibility.Visible;
            }
            else
            {
                //should never happen, since the ribbon buttons would not be visible if this is the case
                menuWorkflows.Visibility = Visibility.Visible;
            }
        }


        public void ShowHideWinFormPreviews(bool show)
        {
            // BeginInvoke queues the call and returns at once, so the page is checked for null
            // only when the UI thread runs it, after any logout in between.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (this._mainOutLookPage != null)
                {
                    this._mainOutLookPage.ShowHideWinFormPreviews(show);
                }

            }));
        }


        /// <summary>
        /// Returns false only when the server reports no update or returns none. Every other path
        /// returns true: the user declined, an error was reported, or the updater was started.
        /// exitClient is set to true only after LaunchUpdater succeeds, so the caller knows to
        /// close this client.
        /// </summary>
        bool GetClientUpdate(string selectedAddress, int selectedPort, Action<string> eReportFunc, Action<string, int> statusReportFunc, out bool exitClient)
        {
            exitClient = false;
            using (var agent = ServerTasksClient.CreateClient(selectedAddress, selectedPort))
            {
                try
                {
                    // The server is asked with this client's version and the agent's instance port
                    // whether an update applies.
                    if (!agent.ServerIsClientUpdate(ClientSettings.Instance.ClientVersion, agent.InstancePort))
                    {
                        return false;
                    }

                    //get update
                    var update = agent.ServerGetClientUpdate(new SelnoToUpdateRequest(ClientSettings.Instance.ClientVersion, "en", agent.InstancePort));
                    if (update == null)
                    {
                        return false;
                    }

                    // Any answer other than OK ends the update but still returns true, because the
                    // check itself was handled.
                    if (MessageBoxResult.OK != MessageBox.Show(string.Format(StringExt.GetStringFromResource("WinMainDownloadUpdateAvailable"), update.NewVersion),
                                                               StringExt.GetStringFromResource("WinMainDownloadUpdateAvailableTitle"), MessageBoxButton.OKCancel, MessageBoxImage.Asterisk))
                    {
                        return true;
                    }

                    // The download starts at 0 percent; the steps after it report -1 instead of a
                    // percentage.
                    statusReportFunc(StringExt.GetStringFromResource("WaitDialogStatusDownloadingUpdate"), 0);
                    var updatePath = DownloadUpdate(update, statusReportFunc);

                    statusReportFunc(StringExt.GetStringFromResource("WaitDialogStatusApplyingUpdaterUpdate"), -1);
                    // The updater's own updater is run and waited for before the client updater is
                    // launched.
                    UpdateUpdater(updatePath);

                    statusReportFunc(StringExt.GetStringFromResource("WaitDialogStatusLaunchingUpdater"), -1);
                    LaunchUpdater(updatePath, update.NewVersion);
                }
                catch (EndpointNotFoundException e)
                {
                    // A missing endpoint and a general communication failure report different
                    // resource messages. The catch for EndpointNotFoundException comes before
                    // CommunicationException so the more specific message wins.
                    DebugLogger.WriteException(e);
                    eReportFunc(StringExt.GetStringFromResource("UserClientDecoratorLoginErrorWCFError"));
                    return true;
                }
                catch (FaultException<AldenoServerError> e)
                {
                    // A server fault is sent to the shared server error handler, not to
                    // eReportFunc.
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                    return true;
                }
                catch (CommunicationException e)
                {
                    DebugLogger.WriteException(e);
                    eReportFunc(StringExt.GetStringFromResource("UserClientDecoratorLoginErrorNoServerAtThatAddressAndPort"));
                    return true;
                }
                finally
                {
                    // CloseOrAbort runs on every path, including the early returns, before the
                    // using block disposes the agent.
                    agent.CloseOrAbort();
                }

                // Reached only when download, updater update and launch all finished without an
                // exception.
                exitClient = true;
                return true;
            }
        }

        //download the update to the temp folder
        private string DownloadUpdate(SelnoToUpdateResponse update, Action<string, int> statusReportFunc)
        {
            //build temp folder for update
            var updatePath = Path.Combine(DirectoryExt.GetWorkingTempLocation(), DateTime.Now.Ticks.ToString("X"));
            //create update directory
            Directory.CreateDirectory(updatePath);

            //create and open update file
            updatePath = Path.Combine(updatePath, String.Format("CU{0}{1}.zip", "en", update.NewVersion));
            // The temp folder name is the current tick count in hex, so each run gets its own
            // folder. The file inside is "CU", "en" and the new version plus ".zip"; for version
            // 5.1 that is CUen5.1.zip.
            using (Stream fileStream = File.Create(updatePath))
            {
                long bytesSent = 0;
                // The loop stops once the count of bytes written reaches the size the server
                // reported, not when the stream ends.
                int bufferSize = 65000;
                byte[] buffer = new byte[bufferSize];

                //while update is not downloaded, fill file with bytes from update
                while (bytesSent < update.UpdateSizeInBytes)
                {
                    // Read may return fewer bytes than the buffer holds, so only the bytes
                    // returned are counted and written.
                    int bytes = update.UpdateData.Read(buffer, 0, bufferSize);
                    if (bytes <= 0)
                    {
                        // A stream that ends early throws, which GetClientUpdate's
                        // CommunicationException handler reports; the partly written file is left
                        // in place.
                        throw new CommunicationException("Update stream ended before the full update was received.");
                    }
                    bytesSent += bytes;
                    fileStream.Write(buffer, 0, bytes);
                    //calculation to turn bytes into whole # percentage to send to the log
                    double percent = ((double)bytesSent / (double)update.UpdateSizeInBytes) * 100.0;
                    // The percent is cut down to a whole number. For a 150000 byte update the
                    // reports are 43, 86 and then 100 after a last read of 20000 bytes.
                    statusReportFunc(StringExt.GetStringFromResource("WaitDialogStatusDownloadingUpdate"), (int)percent);
                }
                fileStream.Close();
            }

            return updatePath;
        }

        private void UpdateUpdater(string updatePath)
        {
            //unpack the update into a folder
            FastZip fz = new FastZip();

            //get newest updater
            var uupdateFile = "UU.zip";
            var extractPath = Path.Combine(DirectoryExt.GetWorkingTempLocation(), "CUU");
            Directory.CreateDirectory(extractPath);
            // Only the UU.zip entry is extracted from the downloaded zip into the shared temp CUU
            // folder, overwriting any earlier copy without asking.
            fz.ExtractZip(updatePath, extractPath, FastZip.Overwrite.Always, (s) => true, uupdateFile, "", true);

            //start the updater and let it continue the process of finishing the update
            extractPath = Path.Combine(extractPath, uupdateFile);
            // If the download has no UU.zip entry this step does nothing and the client updater is
            // still launched afterwards.
            if (File.Exists(extractPath))
            {
                //start updater app
                var updaterPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, "Updater\\CUU");
                updaterPath = Path.Combine(updaterPath, "CUU.exe");
                var p = new Process();
                p.StartInfo.FileName = updaterPath;
                // The extracted zip path is quoted so a temp path with spaces stays one argument.
                p.StartInfo.Arguments = string.Format("\"{0}\"", extractPath);
                p.StartInfo.UseShellExecute = true;
                p.Start();

                //wait for the updater to exit
                while (!p.HasExited)
                {
                    // The calling thread blocks, polling every 10 ms until the CUU updater exits,
                    // so the client updater runs only after it has finished.
                    Thread.Sleep(10);
                }
            }
        }

        private void LaunchUpdater(string updatePath, string version)
        {
            var updaterPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, "Updater");
            updaterPath = Path.Combine(updaterPath, "ClientUpdater.exe");
            // The arguments are the quoted zip path and the version, then each of this client's
            // own arguments, quoted, with index 0 skipped because it holds the program path.
            var args = string.Format("\"{0}\" {1}", updatePath, version);
            foreach (string arg in System.Environment.GetCommandLineArgs().Skip(1))
            {
                args += string.Format(" \"{0}\"", arg);
            }
            var psi = new ProcessStartInfo
            {
                FileName = updaterPath,
                Arguments = args,
                UseShellExecute = true,
            };
            var p = new Process { StartInfo = psi };
            // The updater is started without waiting; GetClientUpdate then sets exitClient so the
            // caller can close this client.
            p.Start();
        }


        private void CloseClient()
        {
            // Shutdown is queued on the dispatcher so this can be called from a background thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.Shutdown();
            }));
        }

        #endregion

        #region Workflow System Message methods

        /// <summary>
        /// See if the workflow assigned system message needs to be shown, if so add it off the UI thread
        /// </summary>
        /// <param name="assignedCount"></param>
        public void UpdateWorkflowAssignedSystemMessage(int assignedCount)
        {
            // Nothing changes when the count is the same as last time, so repeated polls do not
            // add duplicate messages.
            if (assignedCount != _workflowAssignedCount)
            {
                if (_workflowAssignedMessage != null)
                {
                    // The old message is removed from every viewer before a new one is added, so
                    // at most one workflow count message is shown.
                    ucSystemMessagesViewer.RemoveMessageAllViewers(_workflowAssignedMessage);
                }

                if (assignedCount > 0)
                {
                    // A new message is added only for a positive count; a count of zero just
                    // removes the old one.
                    _workflowAssignedCount = assignedCount;

                    // The message uses a fixed ID and carries the count as its string Value.
                    _workflowAssignedMessage = new AldenoSystemMessageModel(new AldenoSystemMessage
                    {
                        MessageID = -12,
                        UserId = AldenoUser.Current.UserID,
                        MessageType = SystemMessageType.WorkflowAssignedCount,
                        Value = assignedCount.ToString()
                    });
                    ucSystemMessagesViewer.AddNewMessagesAllViewers(new List<AldenoSystemMessageModel> { _workflowAssignedMessage });
                }
            }
        }
    #endregion

        #region System Messages Methods

        /// <summary>
        /// Loads and saves any unseen messages and then displays all seen but not deleted messages
        /// </summary>
        public void LoadSystemMessages(List<AldenoSystemMessage> messages)
        {
            // Filtering runs before the viewer sees the list, so unsubscribed message types never
            // reach the UI.
            List<AldenoSystemMessage> filteredMessages = FilterMessagesToShow(messages);

            //Add the messages to the systemMessagesViewer and the popup systemMessagesViewer (the method handles null case)
            ucSystemMessagesViewer.AddNewMessagesAllViewers(filteredMessages);
        }

        private void ChangeSystemMessageBlinkingState(HasNewMessagesMVVMMessage mvvmMsg)
        {
            // The setter compares with the stored value, so sending the same state again does not
            // restart the animation.
            IsSystemMessagesBlinking = mvvmMsg.HasNewMessages;
        }

        /// <summary>
        /// if we are using regular windows for child windows then child windows are painting in the parent window and clicking in them crashes the app.
        /// So this function is used to keep those child window vars on the main window so that no crash.
        /// </summary>
        /// <returns></returns>
        private winMainWindow GetMainWindow()
        {
            // A child window returns the application's main window, so state is read from and
            // written to that one instance.
            return isChildWindow ? (winMainWindow)Application.Current.MainWindow : this;
        }

        private List<AldenoSystemMessage> FilterMessagesToShow(List<AldenoSystemMessage> currentMessages)
        {
            List<AldenoSystemMessage> filteredMessages = new List<AldenoSystemMessage>();

            foreach (AldenoSystemMessage msg in currentMessages)
            {             
                switch (msg.MessageType)
                {
                    // Report, decryption and encryption completion messages pass only when the
                    // user subscribed to that type in UserSettings.
                    case SystemMessageType.ReportComplete:
                        if (UserSettings.Instance.SubscribedSystemMessages.Contains(SystemMessageType.ReportComplete)) filteredMessages.Add(msg);                        
                        break;

                    case SystemMessageType.DecryptionComplete:
                        if (UserSettings.Instance.SubscribedSystemMessages.Contains(SystemMessageType.DecryptionComplete)) filteredMessages.Add(msg);                        
                        break;

                    case SystemMessageType.EncryptionComplete:
                        if (UserSettings.Instance.SubscribedSystemMessages.Contains(SystemMessageType.EncryptionComplete)) filteredMessages.Add(msg);                        
                        break;

                    default:
                        // Every other message type is always shown, whatever the subscriptions
                        // hold.
                        filteredMessages.Add(msg);
                        break;
                }
            }

            // Input order is kept; the result holds only items from currentMessages, so an empty
            // input gives an empty list.
            return filteredMessages;
        }
        #endregion

        #region Active Item methods		

        public bool IsSystemMessagesBlinking
        {
            get { return _isSystemMessagesBlinking; }
            set
            {
                if (value != _isSystemMessagesBlinking)
                {
                    // The storyboard is started or stopped on the UI thread, but the field is
                    // updated at once, so the getter gives the new value before the animation
                    // changes.
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Storyboard blinkSB = pnlSystemMessages.FindResource("BlinkSystemMessages") as Storyboard;
                        if (value)
                        {
                            blinkSB.Begin();
                        }
                        else
                        {
                            blinkSB.Stop();
                        }
                    }));

                    _isSystemMessagesBlinking = value;
                }
            }
        }

        public void UpdateFileStatus(UpdateFileStatusArgs args)
        {
            // The status update is passed straight to the file move bar, which implements the
            // IFileMoveStatus side of this window.
            ucFileMoveBar.LoadUpdate(args);
        }
        public void SetFileMoveBarExpanded(bool expanded)
        {
            //adjust the file move bar height to show the details or not
            if (expanded)
            {
                ucFileMoveBar.Height = 43;
            }
            else
            {
                // NaN lets WPF size the bar to its content instead of the fixed expanded height.
                ucFileMoveBar.Height = Double.NaN;
            }
        }

        private void PromptCheckinReleasedFiles(List<AldenoFileModel> files)
        {
            Dispatcher.BeginInvoke(new Action(delegate ()
            {
                // The check-in control is built on the UI thread; its close action decides whether
                // any check-in runs at all.
                UserControlCheckInReleasedFiles ucCheckin = new UserControlCheckInReleasedFiles(files);
                ucCheckin.CloseOutAction += delegate (bool checkInFiles)
                {
                    if (checkInFiles)
                    {
                        if (ucCheckin.CheckInAsNewVersion)
                        {
                            // The check-in runs on a background task so the UI stays responsive;
                            // the choice of normal or new version is read from the control when it
                            // closes.
                            Task.Factory.StartNew(() => CheckinReleasedFilesAsNewVersion(files));
                        }
                        else
                        {
                            Task.Factory.StartNew(() => CheckinReleasedFiles(files));
                        }
                    }
                };

                // The in-page dialog is used when it is free; if it is already showing, a modal
                // window hosts the control instead.
                if (inPageDialog.Visibility != System.Windows.Visibility.Visible)
                {
                    InitiateInPageDialog(ucCheckin);
                }
                else
                {
                    try
                    {
                        // Exceptions from the modal window are swallowed, so the prompt may simply
                        // not appear.
                        WindowModalDialog dlgTagEdit = new WindowModalDialog(ucCheckin);
                        dlgTagEdit.ShowDialog(this);
                    }
                    catch (Exception)
                    {
                        //catch the runtime error - as this should only show up when minimising
                        //and maximising server pages
                    }
                }
            }));
        }

        private void CheckinReleasedFiles(List<AldenoFileModel> files)
        {
            // Files are checked in one at a time on the calling background thread.
            foreach (AldenoFileModel fileToCheckIn in files)
            {
                fileToCheckIn.CheckInFile();
            }

            // Status and command state are updated on the UI thread only after every file has been
            // checked in.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateCheckedOutFilesStatus(files);
                CommandManager.InvalidateRequerySuggested();
            }));
        }

        private void CheckinReleasedFilesAsNewVersion(List<AldenoFileModel> files)
        {
            // The active node is taken before the loop, so the node refreshed afterwards is the
            // one that was active when the check-in began.
            IRefreshable refreshable = GetActiveTreeNode();

            foreach (AldenoFileModel fileToCheckIn in files)
            {
                // Each file is checked in as a new version, passing null to
                // CheckInFile_AsNewVersion.
                fileToCheckIn.CheckInFile_AsNewVersion(null);
            }

            Dispatcher.BeginInvoke(new Action(() =>
            {
                UpdateCheckedOutFilesStatus(files);

                if (refreshable != null)
                {
                    // The refresh reloads the node so the new versions appear; nothing is
                    // refreshed when no node was active.
                    refreshable.Refresh();
                }

                CommandManager.InvalidateRequerySuggested();
            }));
        }

        private void _mainOutLookPage_ActiveTreeNodeChanged()
        {
            // The active item is read now, before the UI work is queued, and the queued action
            // uses that value.
            var doc = GetActiveItem();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A file shows the document and workflow groups and hides the folder/drawer group;
                // any other item, including null, shows only the folder/drawer group.
                SetDocumentRibbonGroupsVisible(doc is AldenoFileModel);
                SetFolderDrawerRibbonGroupsVisible(!(doc is AldenoFileModel));
                SetWorkflowRibbonGroupsVisible(doc is AldenoFileModel);

                if (_mainOutLookPage != null)
                {
                    if (doc != null)
                    {
                        // Details and profile views follow their ribbon checkboxes except for a
                        // cabinet, where both are hidden; with no item both are hidden.
                        _mainOutLookPage.ShowHideDetailsView(!(doc is AldenoCabinetModel) && chkDetailsView.IsChecked.GetValueOrDefault());
                        _mainOutLookPage.ShowHideProfileView(!(doc is AldenoCabinetModel) && chkProfileView.IsChecked.GetValueOrDefault());
                    }
                    else
                    {
                        _mainOutLookPage.ShowHideDetailsView(false);
                        _mainOutLookPage.ShowHideProfileView(false);
                    }
                }
            }));
        }

        private BasicTreeViewBase GetActiveSearchItem()
        {
            // Returns a node only in the ndBasket area; it is null when the node is not a
            // BasicTreeViewBase.
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndBasket && ActiveTreeNode != null)
            {
                return ActiveTreeNode as BasicTreeViewBase;
            }

            return null;
        }

        private AldenoNewSearchViewView GetNewSearchViewView()
        {
            // Returns the first new-search view among the search options, or null.
            // _mainOutLookPage must already be set.
            foreach (BasicTreeViewBase treeviewBase in this._mainOutLookPage.ucSearchBrowser.SearchOptions)
            {
                AldenoNewSearchViewView test = treeviewBase as AldenoNewSearchViewView;
                if (test != null)
                    return test;
            }
            return null;
        }

        private IAldenoTreeViewContentLoadable GetActiveTreeNode()
        {
            // Returns the active node as it is, with no check of the work area.
            return ActiveTreeNode;
        }

        private CabinetTreeViewView GetActiveCabinet()
        {
            // Null when no node is active or the node is not a cabinet view.
            return GetActiveTreeNode() as CabinetTreeViewView;
        }

        private DocModelBase GetActiveItem()
        {

            // The source of the active item depends on the last active work area; unknown areas
            // give null.
            switch (ActiveWorkArea)
            {
                case ClientLastActiveWorkArea.ndBasket:
                    // The basket area reads the selected node of the cabinet folder browser, not
                    // ActiveTreeNode.
                    if (_mainOutLookPage != null && _mainOutLookPage.ucCabinetFolderBrowser != null && _mainOutLookPage.ucCabinetFolderBrowser.SelectedNode != null)
                    {
                        return _mainOutLookPage.ucCabinetFolderBrowser.SelectedNode.Doc;
                    }
                    else
                    {
                        return null;
                    }                    

                case ClientLastActiveWorkArea.ndCabinetArea:
                case ClientLastActiveWorkArea.ndMyCabinetArea:
                    // Both cabinet areas use the active tree node's document.
                    return ActiveTreeNode == null ? null : ActiveTreeNode.Doc;

                case ClientLastActiveWorkArea.ndContentArea:
                case ClientLastActiveWorkArea.ndNavigation:
                    // Content and navigation prefer the selected grid row over the tree node and
                    // fall back to the node when no row is active.
                    if (ActiveViewItem != null)
                    {
                        return ActiveViewItem.GetDoc();
                    }
                    else if (ActiveTreeNode != null)
                    {
                        return ActiveTreeNode.Doc;
                    }
                    return null;

                default:
                    return null;
            }

        }

        private AldenoMelreRaFolderTreeViewView GetActiveMelreRaItem()
        {
            // Only the two cabinet areas can give a MelreRa folder; the as-cast gives null for any
            // other node type.
            switch (ActiveWorkArea)
            {
                case ClientLastActiveWorkArea.ndCabinetArea:
                    return ActiveTreeNode == null ? null : ActiveTreeNode as AldenoMelreRaFolderTreeViewView;

                case ClientLastActiveWorkArea.ndMyCabinetArea:
                    return ActiveTreeNode == null ? null : ActiveTreeNode as AldenoMelreRaFolderTreeViewView;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Always returns a list, never null; an empty list means nothing selected or an area with
        /// no selection, such as the basket.
        /// </summary>
        private List<DocModelBase> GetSelectedItems()
        {
            List<DocModelBase> ret = new List<DocModelBase>();

            switch (ActiveWorkArea)
            {
                case ClientLastActiveWorkArea.ndCabinetArea:
                    // Tree areas give at most one item, the active node's document, and skip it
                    // when that document is null.
                    if (ActiveTreeNode != null && ActiveTreeNode.Doc != null)
                    {
                        ret.Add(ActiveTreeNode.Doc);
                    }
                    break;

                case ClientLastActiveWorkArea.ndMyCabinetArea:
                    if (ActiveTreeNode != null && ActiveTreeNode.Doc != null)
                    {
                        ret.Add(ActiveTreeNode.Doc);
                    }
                    break;

                case ClientLastActiveWorkArea.ndContentArea:
                case ClientLastActiveWorkArea.ndNavigation:
                    // The whole SelectedItems list is used, but only when an active view item
                    // exists, so multi-select works through the grid.
                    if (ActiveViewItem != null)
                    {
                        SelectedItems.ForEach(c =>
                        {
                            ret.Add(c.GetDoc());
                        });
                    }
                    break;
            }

            return ret;
        }

        private List<AldenoFileModel> GetSelectedFiles()
        {
            List<AldenoFileModel> ret = new List<AldenoFileModel>();

            // Keeps only the selected items that are files; folders, drawers and cabinets are
            // dropped.
            GetSelectedItems().ForEach(c =>
            {
                AldenoFileModel doc = c as AldenoFileModel;
                if (doc != null)
                {
                    ret.Add(doc);
                }
            });


            return ret;
        }

        private List<AldenoDocModel> GetSelectedDrawersFoldersFiles()
        {
            List<AldenoDocModel> ret = new List<AldenoDocModel>();

            // Same source as GetSelectedFiles but keeps every AldenoDocModel.
            GetSelectedItems().ForEach(c =>
            {
                AldenoDocModel doc = c as AldenoDocModel;
                if (doc != null)
                {
                    ret.Add(doc);
                }
            });

            return ret;
        }

        private List<AldenoMelreRaFileModel> GetSelectedMelreRaFiles()
        {
            List<AldenoMelreRaFileModel> ret = new List<AldenoMelreRaFileModel>();

            // MelreRa files come only from grid rows in the navigation area.
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndNavigation && ActiveViewItem != null)
            {
                foreach (AldenoDocDataGridView item in SelectedItems)
                {
                    if (item is AldenoFolderContentMelreRaDataGridViewView)
                    {
                        // Each matching row gives the file it holds in its file field.
                        ret.Add(((AldenoFolderContentMelreRaDataGridViewView)item).file);
                    }
                }
            }

            return ret;
        }

        private List<AldenoShareFileDocModel> GetSelectedShareFileFiles()
        {
            List<AldenoShareFileDocModel> ret = new List<AldenoShareFileDocModel>();

            // Share file documents are collected the same way as MelreRa files, from navigation
            // rows of their own grid type.
            if (ActiveWorkArea == ClientLastActiveWorkArea.ndNavigation && ActiveViewItem != null)
            {
                foreach (AldenoDocDataGridView item in SelectedItems)
                {
                    if (item is AldenoFolderContentShareFileDataGridViewView)
                    {
                        ret.Add(((AldenoFolderContentShareFileDataGridViewView)item).doc);
                    }
                }
            }

            return ret;
        }

        private List<AldenoFileModel> GetAllFiles()
        {
            List<AldenoFileModel> ret = new List<AldenoFileModel>();

            // Uses every loaded item, not just the selected ones, and keeps only the files.
            AllItems.ForEach(c =>
            {
                AldenoFileModel doc = c.GetDoc() as AldenoFileModel;
                if (doc != null)
                {
                    ret.Add(doc);
                }
            });

            return ret;
        }

        private AldenoFileModel GetActiveFile()
        {
            // Null when no item is active or the active item is not a file.
            return GetActiveItem() as AldenoFileModel;
        }

        private IProfileEditable GetActiveIProfileEditable()
        {
            // The active item is returned only when it implements IProfileEditable; otherwise
            // null.
            return GetActiveItem() as IProfileEditable;
        }

        private ITreeViewViewFolderActions GetActiveIFolderAction()
        {
            // Null when the active item does not implement ITreeViewViewFolderActions.
            return GetActiveItem() as ITreeViewViewFolderActions;
        }

        private List<AldenoCabinetModel> GetCabinetsInTreeView()
        {
            // Null means no outlook page exists, as after logout; callers must tell this apart
            // from an empty list.
            if (this._mainOutLookPage != null)
            {
                return this._mainOutLookPage.GetCabinetsInTreeView();
            }
            else
            {
                return null;
            }
        }

        private CabinetTreeViewView GetCabinetView(long cabinetId)
        {
            if (this._mainOutLookPage != null)
            {
                // The lookup by cabinetId goes to the outlook page; with no page the result is
                // null.
                return this._mainOutLookPage.GetCabinetView(cabinetId);
            }
            else
            {
                return null;
            }
        }

        #endregion

    }
}
