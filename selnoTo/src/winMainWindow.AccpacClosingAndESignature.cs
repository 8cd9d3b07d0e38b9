/*
 * Handles several main-window jobs: watching a folder for new AP export files, closing and logging
 * out, ribbon tab changes, the system-messages toggle, and the e-signature commands.
 * WatchAccpacFolder polls the folder for files not in its last snapshot. For each batch it copies
 * XML values from the first new file into the configured AP profile of the active document, if the
 * user agrees, and saves it through the server client. It then deletes the files. Window_Closing
 * and ClosedWindow share _logoutPending, _childWindows and isChildWindow to run logout as a
 * two-pass close. The e-signature handlers use GetESignatureApplication to pick a provider and an
 * ESignatureAction before opening the signature dialog.
 */
#region + Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.ServiceModel;
using System.Windows.Documents;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

using selnoTo.Properties;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client;
using melvaLia.GUI.Client.UserControls;
using Infragistics.Windows.OutlookBar;
using Infragistics.Windows.Ribbon.Events;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using System.Resources;
using System.Diagnostics;
using System.Windows.Controls;
using System.IO;
using System.Runtime.CompilerServices;
using weldeRel.GUI.Client;
#endregion + Using Directives

namespace selnoTo
{
    partial class winMainWindow : IFileMoveStatus
    {

        #region + Methods

        #region + Accpac Watcher Methods

        /// <summary>
        /// Runs a polling loop that never returns, so it has to run on a thread other than the
        /// window's dispatcher; all UI work goes through Dispatcher. _accpacFolderFiles holds the
        /// file list from the previous poll, and only paths missing from it count as new.
        /// </summary>
        private void WatchAccpacFolder()
        {
            // The first snapshot is taken before the loop, so files already in the folder at
            // start-up are never imported.
            _accpacFolderFiles = GetAccpacFiles();
            while (true)
            {
                try
                {
                    // _accpacFolderWaitTime sets the gap between polls; nothing else slows the
                    // loop.
                    Thread.Sleep(_accpacFolderWaitTime);
                    List<string> newFiles = GetAccpacFiles();
                    // Example: the snapshot holds {a} and the folder now holds {a, b, c}, so
                    // changedFiles is {b, c}.
                    List<string> changedFiles = newFiles.FindAll(f => !_accpacFolderFiles.Contains(f));
                    if (changedFiles.Count > 0)
                    {
                        // BeginInvoke brings the window forward without making the watcher thread
                        // wait for it.
                        Dispatcher.BeginInvoke((System.Action)(() => this.Activate()), null);
                        // Each branch below shows at most one error and falls through to the
                        // delete step, so the new files are removed even when nothing is imported.
                        AldenoFileModel curFile = GetActiveFile();
                        if (curFile == null)
                            ShowAccpacError(StringExt.GetStringFromResource("AccpacNoFileSelected"));
                        else
                        {
                            string errorMessage = AccpacIntegration.GetApProfileErrors();
                            if (!string.IsNullOrEmpty(errorMessage))
                                ShowAccpacError(errorMessage + StringExt.GetStringFromResource("SeeSystemAdministrator"));
                            else
                            {
                                // The AP profile id comes from server settings; a value of zero or
                                // less means no profile has been chosen.
                                long apProfileId = weldeRel.Settings.ServerSettings.Instance.AccpacApProfileId;

                                if (apProfileId <= 0)
                                    ShowAccpacError(StringExt.GetStringFromResource("NoProfileSelected"));
                                else
                                {
                                    using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                                    {
                                        try
                                        {
                                            AldenoProfile profile = null;
                                            // The profile definition is fetched before the user is
                                            // asked, so it is requested even if the answer is No.
                                            AldenoProfile selectedProfile = client.GetProfile(apProfileId);
                                            bool applyProfile = false;
                                            // Dispatcher.Invoke, not BeginInvoke, is used here
                                            // because the watcher thread needs the answer before
                                            // it goes on.
                                            Dispatcher.Invoke((System.Action)(() => applyProfile = MessageBoxResult.Yes == MessageBox.Show(this, StringExt.GetStringFromResource("OverrideWithAccpacDataQuestion"), StringExt.GetStringFromResource("ConfirmOverride"),
                                                MessageBoxButton.YesNo, MessageBoxImage.Question)), null);
                                            // Saved values are loaded only when the active
                                            // document already uses the AP profile. They are
                                            // passed on so PopulateAccpacApProfile can keep them
                                            // where the XML sets no value.
                                            if (curFile.ProfileID == apProfileId)
                                                profile = client.DocGetProfileData(curFile.DocID, apProfileId);

                                            // Only changedFiles[0] is read; other files in the
                                            // same batch are deleted below without being imported.
                                            // The && means a No answer skips the XML read
                                            // entirely.
                                            if (applyProfile && PopulateAccpacApProfile(selectedProfile, changedFiles[0], profile))
                                            {
                                                //after populating the profile, save the file
                                                selectedProfile.DocID = curFile.DocID;
                                                // The filled profile is saved against the active
                                                // document's DocID, so the definition fetched above
                                                // acts as the carrier for that document's values.
                                                client.DocSaveProfileData(selectedProfile);
                                                // The tree is refreshed and the document reselected
                                                // only if a tree node is active, so the view shows
                                                // the newly saved values.
                                                IAldenoTreeViewContentLoadable treeNode = GetActiveTreeNode();
                                                if (treeNode != null)
                                                {
                                                    treeNode.Refresh();
                                                    GoToDoc(curFile);
                                                }
                                            }
                                        }
                                        catch (EndpointNotFoundException endpointEx)
                                        {
                                            // An unreachable server is only logged; the user is
                                            // not told, and the files are still deleted.
                                            weldeRel.Util.DebugLogger.WriteException(endpointEx);
                                        }
                                        catch (FaultException<AldenoServerError> fuex)
                                        {
                                            // Server faults carry an AldenoServerError detail,
                                            // which is handed to the shared handler.
                                            AldenoUtil.RunServerErrorHandler(fuex.Detail);
                                        }
                                        catch (Exception ex)
                                        {
                                            weldeRel.Util.DebugLogger.WriteException(ex);
                                        }
                                        finally
                                        {
                                            // If Close fails, Abort is called so the channel is
                                            // not left open; the error from Close is logged first.
                                            if (client != null)
                                            {
                                                try { client.Close(); }
                                                catch (Exception closeEx)
                                                {
                                                    weldeRel.Util.DebugLogger.WriteException(closeEx);
                                                    client.Abort();
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // Paths are dropped from newFiles only when they were really deleted.
                        // Example: if c cannot be deleted, the next snapshot is {a, c}, so c is
                        // not imported again on the next poll.
                        List<string> filesRemoved = new List<string>();
                        foreach (var file in changedFiles)
                        {
                            try
                            {
                                File.Delete(file);
                                filesRemoved.Add(file);
                            }
                            catch (Exception ex)
                            {
                                weldeRel.Util.DebugLogger.WriteException(ex);
                            }

                        }
                        filesRemoved.ForEach(f => newFiles.Remove(f));
                    }
                    // The snapshot is replaced on every poll, not only when there are new files,
                    // so files removed by other means also drop out.
                    _accpacFolderFiles = newFiles;
                }
                catch (Exception ex) { weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Watch Accpac Thread"); }
            }
        }

        /// <summary>
        /// Returns true only when the whole copy succeeds; a false result tells WatchAccpacFolder
        /// not to save. profile is changed in place, and existingProfile may be null.
        /// </summary>
        private bool PopulateAccpacApProfile(AldenoProfile profile, string accpacXmlFilePath, AldenoProfile existingProfile)
        {
            //if any attributes were changed, repopulate these attributes on the profile
            try
            {
                // Saved values are applied first, so the XML values set after this win for the
                // seven named attributes, and all other attributes keep their stored values.
                if (existingProfile != null)
                    foreach (var att in existingProfile.Attributes)
                        profile.Attributes.Find(a => a.AttributeID == att.AttributeID).Value = att.Value;

                // Target attributes are matched by display name, ignoring case. An attribute the
                // profile lacks is left null and skipped below, so a profile may have any subset
                // of these fields.
                AldenoAttribute doc_number = profile.Attributes.Find(a => string.Compare(a.DisplayName, "Document Number", true) == 0);
                AldenoAttribute doc_total = profile.Attributes.Find(a => string.Compare(a.DisplayName, "Document Total", true) == 0);
                AldenoAttribute doc_date = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Document Date", true) == 0);
                AldenoAttribute vendor_number = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Vendor Number", true) == 0);
                AldenoAttribute vendor_name = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Vendor Name", true) == 0);
                AldenoAttribute remit_location = profile.Attributes.Find(a => string.Compare(a.DisplayName, "Remit Location", true) == 0);
                AldenoAttribute po_number = profile.Attributes.Find(a => string.Compare(a.DisplayName, "PO Number", true) == 0);
                // The file is parsed as XML with the element values read from its root's children.
                // Any failure while parsing or copying ends in the catch below.
                XElement accpacXml = XElement.Load(accpacXmlFilePath);
                if (doc_number != null) doc_number.Value = accpacXml.ElementOrDummy("DocumentNumber").Value;
                if (doc_total != null) doc_total.Value = accpacXml.ElementOrDummy("DocumentTotal").Value;
                if (doc_date != null) doc_date.Value = accpacXml.ElementOrDummy("DocumentDate").Value;
                if (vendor_number != null) vendor_number.Value = accpacXml.ElementOrDummy("VendorNumber").Value;
                if (vendor_name != null) vendor_name.Value = accpacXml.ElementOrDummy("VendorName").Value;
                // The Remit Location attribute is filled from the RemitText element, so the XML
                // names do not all match the attribute names.
                if (remit_location != null) remit_location.Value = accpacXml.ElementOrDummy("RemitText").Value;
                if (po_number != null) po_number.Value = accpacXml.ElementOrDummy("PoNumber").Value;
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "Attempting to read Accpac file.");
                // The user sees the error here, so WatchAccpacFolder does not need to report a
                // false result itself.
                ShowAccpacError(StringExt.GetStringFromResource("ErrorReadingAccpacData"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Can be called from the watcher thread. BeginInvoke queues the message box on the UI
        /// thread and returns at once, so polling goes on while the box is open.
        /// </summary>
        private void ShowAccpacError(string apError)
        {
            Dispatcher.BeginInvoke((System.Action)(() => MessageBox.Show(this, apError, StringExt.GetStringFromResource("AccpacError"), MessageBoxButton.OK, MessageBoxImage.Error)), null);
        }

        private List<string> GetAccpacFiles()
        {
            // Directory.GetFiles returns full paths of top-level files only. They are compared as
            // exact strings against the previous snapshot. A missing or unreadable folder throws
            // to the caller.
            return new List<string>(System.IO.Directory.GetFiles(weldeRel.Settings.ServerSettings.Instance.AccpacFolderPath));
        }

        #endregion + Accpac Methods
        /// <summary>
        /// Only the main window with no child windows runs the close logic; child windows and a
        /// main window with children close without these checks.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            #region + Close logic +
            if (!isChildWindow && _childWindows.Count == 0)
            {
                // When store windows are open, the user must agree to close them, or the close is
                // cancelled.
                if (AreStoreWindowsOpen())
                {
                    if (MessageBoxResult.Yes == 
                        MessageBox.Show(this, StringExt.GetStringFromResource("MainWindowExitDuringStorePrompt"), 
                        StringExt.GetStringFromResource("MainWindowExitDuringStoreTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question))
                        CloseAllStoreWindows();
                    else
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                
                //Only allow checkin during logout operation.
                if(weldeRel.GUI.aldenoCommands.LogOutAlowed)
                {           
                    #region + Logout +

                    // Second pass: Close was called again from the task below with _logoutPending
                    // already set, so the user is logged out and the close is allowed.
                    if (_logoutPending)
                    {
                        LogoutUser(false);
                        return;
                    }
                    else
                    {
                        // If files are still checked out, the user must confirm in the dialog,
                        // which can check files in through CloseOutAction; a false result cancels
                        // the close.
                        if(ClientFileManager.Instance.CurrentlyCheckedOut.Count > 0)
                        {
                            UserControlCheckedOutFiles ucCheckedOutFiles = new UserControlCheckedOutFiles(CheckedOutFilesType.LogOutWarning);
                            ucCheckedOutFiles.CloseOutAction += (c) => UpdateCheckedOutFilesStatus(ucCheckedOutFiles.CheckedInFiles);

                            if (!(new WindowModalDialog(ucCheckedOutFiles, "Checked Out Files") { ResizeMode = ResizeMode.NoResize }).ShowDialog(Application.Current.MainWindow).Value)
                            {
                                e.Cancel = true;
                                return;
                            }
                        }

                        SaveWindowSizeLocation();
                        _logoutPending = true;
                        // First pass: the window is hidden and this close is cancelled. A short
                        // task then calls Close again through the dispatcher, so the second pass
                        // runs after this handler has returned.
                        Visibility = Visibility.Collapsed;

                        System.Threading.Tasks.Task.Factory.StartNew(() =>
                        {
                            System.Threading.Thread.Sleep(50);
                            Dispatcher.BeginInvoke((System.Action)(() => Close()), null);
                        });
                        e.Cancel = true;
                        return;
                    }
                    #endregion + Logout +
                }
                else
                    SaveWindowSizeLocation();
            }
            #endregion + Close logic +
        }

        /// <summary>
        /// Runs after a window has closed. The client WCF hosts are stopped only when no child
        /// windows remain, so children that are still open keep the services.
        /// </summary>
        private void ClosedWindow(object sender, EventArgs e)
        {
            if (_childWindows.Count == 0)
            {
                #region + WCF Host Shutdown +

                try
                {
                    WCF.ClientTaskHost.StopHosts();
                }
                catch (Exception ex2)
                {
                    DebugLogger.WriteExceptionWithComments(ex2, "Attempting to stop the client WCF host.");
                }

                #endregion + WCF Host Shutdown +
            }
            #region + Mainwindow MDI cleanup +
            // A main window closing while children exist hands cleanup to MainWindowClose; a child
            // removes itself from the main window's list.
            if (!isChildWindow && _childWindows.Count > 0)
            {
                MainWindowClose();
            }
            if (isChildWindow)
            {
                winMainWindow win = Application.Current.MainWindow as winMainWindow;
                if (win != null)
                    win.RemoveChildWindow(this);
            }
            #endregion + Mainwindow MDI cleanup +

            // The token source is disposed only if it was created.
            if (cancellationTokenSource != null)
                cancellationTokenSource.Dispose();
        }

        private void ribbonMenu_RibbonTabItemSelected(object sender, Infragistics.Windows.Ribbon.Events.RibbonTabItemSelectedEventArgs e)
        {

            // Leaving the workflow design tab with changes the user wants to keep puts that tab
            // back. The switch is queued with BeginInvoke so it runs after the current selection
            // change has finished.
            if (e.PreviousSelectedRibbonTabItem == tabWorkflowDesign)
            {
                if (!_savingWorkflow && ShouldCancelWorkflowEdit())
                {
                    Dispatcher.BeginInvoke((Action)(() => ribbonMenu.SelectedTab = tabWorkflowDesign), null);
                    return;
                }
                // _savingWorkflow lets a save-driven tab change skip the prompt once, then it is
                // cleared.
                _savingWorkflow = false;
            }

            // The manage tab opens the workflow admin page only when it is not already shown, so
            // the page is not loaded twice.
            if (e.NewSelectedRibbonTabItem == tabWorkflowManage)
            {
                if (!IsWorkflowAdminPageVisible())
                    GoToWorkflowAdminPage();
            }

            else if( e.NewSelectedRibbonTabItem != tabWorkflowDesign)
            {
                //If we are coming from the ALDENO contextual tabs.

                if (ctgProfiles.Tabs.Contains(e.PreviousSelectedRibbonTabItem) ||
                    ctgUsers.Tabs.Contains(e.PreviousSelectedRibbonTabItem) ||
                    ctgWorkflow.Tabs.Contains(e.PreviousSelectedRibbonTabItem) ||
                    ctgLegacyWorkflow.Tabs.Contains(e.PreviousSelectedRibbonTabItem))
                {
                    // Leaving any of the four contextual tab groups closes the extra contextual
                    // tabs and returns to the main Outlook page.
                    this.CloseAdditionalContextualTabs();
                    this.GoToMainOutLookPage();
                }
                else if(this.IsNewWorkflowPageVisible() && e.NewSelectedRibbonTabItem != null)
                {
                    // Unsaved changes on the new-workflow page bring up its confirmation instead
                    // of hiding it at once.
                    if(newWorkflowsPage != null && newWorkflowsPage.HasChanges)
                    {
                        newWorkflowsPage.ShowConfirmation();

                    }
                    else
                    {
                        this.HideNewWorkflows();
                    }
                }
            }

        }

        private void ribbonMenu_RibbonTabItemOpened(object sender, RoutedEventArgs e)
        {
            //This is a work-around for the issue that the proper height is not adjusted
            //until the window is being resized after the ContexTabs are loaded
            if (newWorkflowsPage != null && newWorkflowsPage.HasChanges)
            {
                // Minimising and refreshing the ribbon forces its height to be recalculated; focus
                // then moves to the content area.
                ribbonMenu.IsMinimized = true;
                ribbonMenu.Refresh();
                ribbonMenuBarContentArea.Focus();
            }
        }

        #region + System Messages +

        /// <summary>
        /// Opening the panel clears the new-messages flag and tells listeners the panel is open, in
        /// that order.
        /// </summary>
        private void btnSystemMessages_Checked(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<HasNewMessagesMVVMMessage>(new HasNewMessagesMVVMMessage(false));
            Messenger.Default.Send<SystemMessagesPanelStateChanged>(new SystemMessagesPanelStateChanged(true));
        }

        private void btnSystemMessages_Unchecked(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send<SystemMessagesPanelStateChanged>(new SystemMessagesPanelStateChanged(false));
        }

        #endregion + System Messages +
        #region + ICloseableInPageControlService Methods +

        /// <summary>
        /// Uses Dispatcher.Invoke, so it can be called from any thread and returns after the dialog
        /// has been started. The window is set on the control before the in-page dialog starts.
        /// </summary>
        public void ExecuteShowDialog(IClosableInPageControl windowToShow)
        {
            Dispatcher.Invoke((System.Action)(() =>
            {
                windowToShow.CurentWindow = this;
                this.InitiateInPageDialog(windowToShow);
            }), null);
        }
        #endregion + ICloseableInPageControlService Methods +
        #region + Right Signature event handlers
        
        /// <summary>
        /// For a supported file, the provider comes from GetESignatureApplication. The action is
        /// MakeADocument when that provider is ready and Download otherwise, including when no
        /// provider is logged in. An unsupported file or no file only shows a message.
        /// </summary>
        public void ExecuteSendADocumentCommand(object sender, ExecutedRoutedEventArgs e)
        {

            weldeRel.AppUsageTracker.Report("sendDocuments", "");
            ESigApplication application = ESigApplication.None;
            if (AcceptableFileForSignature())
            {
                application = GetESignatureApplication();
                ESignatureAction actionToTake = ESignatureAction.None;
                if (application == ESigApplication.RightSignature)
                {
                    actionToTake = weldeRel.Classes.RightSignature.RightSignatureUtil.IsAccountSetup() ? ESignatureAction.MakeADocument : ESignatureAction.Download;
                }
                else if (application == ESigApplication.Docusign)
                {
                    actionToTake = AldenoUser.Current.DocusignLoggedIn() ? ESignatureAction.MakeADocument : ESignatureAction.Download;
                }
                else
                {
                    actionToTake = ESignatureAction.Download;
                }

                // GetActiveFile is called a second time here; AcceptableFileForSignature has just
                // checked that it returned a file.
                ShowRightSignatureDialog(application, actionToTake, GetActiveFile().DocID);
            }
            else
            {
                MessageBox.Show(weldeRel.Ext.ResourceUtility.RetrieveResource("RightSignaturePleaseSelectValidFiles"), weldeRel.Ext.ResourceUtility.RetrieveResource("RightSignatureAcceptedDocumentTypes"));
            }

            e.Handled = true; 
        }

        /// <summary>
        /// Docusign takes priority: if it is logged in, it is chosen even when RightSignature is
        /// also set up. RightSignature needs both the login flag and a set-up account, and
        /// otherwise None is returned.
        /// </summary>
        private ESigApplication GetESignatureApplication()
        {
            ESigApplication application = ESigApplication.None;
            if (AldenoUser.Current.DocusignLoggedIn())
            {
                application = ESigApplication.Docusign;
            }
            else if (UserSettings.Instance.RightSignatureLoggedIn && weldeRel.Classes.RightSignature.RightSignatureUtil.IsAccountSetup())
            {
                application = ESigApplication.RightSignature;
            }
            return application;
        }

        public void CanExecuteSendADocumentCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is enabled only when a document is active and CanExecuteCommand agrees;
            // the file type is checked only when it runs.
            e.CanExecute = GetActiveFile() == null ? false : true;
            e.CanExecute = e.CanExecute && CanExecuteCommand();
            e.Handled = true;
        }
        private bool AcceptableFileForSignature()
        {
            AldenoFileModel file = GetActiveFile();
            if (file != null)
            {
                // Only the display name's ending is checked, ignoring case. Example: "Report.PDF"
                // passes, while "notes.pdf.zip" fails.
                string fileName = file.DisplayName.ToLower();
                if (fileName.EndsWith(".pdf") || fileName.EndsWith(".doc") || fileName.EndsWith(".docx") || fileName.EndsWith(".txt"))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Logs out of each provider that is logged in. The Docusign user is cleared only if the
        /// server confirms the logout.
        /// </summary>
        public void ExecuteESignatureLogOutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            if (AldenoUser.Current.DocusignLoggedIn())
            {
                using (ServerTasksClient stClient = ServerTaskClientExt.GetServerTaskClient())
                {
                    if (stClient.DocusignLogOut())
                    {
                        AldenoUser.Current.DocusignUser = null;
                    }
                }
            }
            // The RightSignature login is only a saved flag; clearing it is written both to the
            // server and to disk.
            if (UserSettings.Instance.RightSignatureLoggedIn)
            {
                UserSettings.Instance.RightSignatureLoggedIn = false;
                UserSettings.Instance.SaveSettingsToServer();
                UserSettings.Instance.SaveSettingsToDisk();              
            }
        }

        public void CanExecuteESignatureLogOutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            // Disabled when neither provider is logged in, whatever CanExecuteCommand returns.
            if (!AldenoUser.Current.DocusignLoggedIn() && !UserSettings.Instance.RightSignatureLoggedIn)
            {
                e.CanExecute = false;
            }
            e.Handled = true;
        }

        /// <summary>
        /// Docusign and no provider both leave the action as None; RightSignature uses templates
        /// only if its account is set up, otherwise Download.
        /// </summary>
        public void ExecuteESignatureTemplatesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ESigApplication application = ESigApplication.None;
            application = GetESignatureApplication();
            ESignatureAction actionToTake = ESignatureAction.None;
            if (application == ESigApplication.Docusign)
            {
                actionToTake = ESignatureAction.None;
            }
            else if (application == ESigApplication.RightSignature)
            {
                actionToTake = weldeRel.Classes.RightSignature.RightSignatureUtil.IsAccountSetup() ? ESignatureAction.UseATemplate : ESignatureAction.Download;
            }
            ShowRightSignatureDialog(application, actionToTake);
            e.Handled = true;
        }

        public void CanExecuteRightSignatureTemplatesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            // Templates are disabled while Docusign is logged in, which matches the None action
            // that Docusign gets when the command runs.
            e.CanExecute = e.CanExecute && !AldenoUser.Current.DocusignLoggedIn();
            e.Handled = true;
        }

        public void ExecuteStoreSignedDocumentsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Docusign gets ShowStored; RightSignature gets ShowStored or Download depending on
            // account setup; no provider gets None.
            ESigApplication application = GetESignatureApplication();
            ESignatureAction actionToTake = ESignatureAction.None;
            if (application == ESigApplication.Docusign)
            {
                actionToTake = ESignatureAction.ShowStored;
            }
            else if (application == ESigApplication.RightSignature)
            {
                actionToTake = weldeRel.Classes.RightSignature.RightSignatureUtil.IsAccountSetup() ? ESignatureAction.ShowStored : ESignatureAction.Download;
            }
            ShowRightSignatureDialog(application, actionToTake);
            e.Handled = true;
        }

        public void CanExecuteStoreSignedDocumentsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteDashboardCommand(object sender, ExecutedRoutedEventArgs e)
        {
            weldeRel.AppUsageTracker.Report("dashboard", "");
            // The action is not tied to the chosen provider. Example: with no provider logged in
            // but a set-up RightSignature account, the action is LaunchDashboard while the
            // application passed is None.
            ESignatureAction actionToTake = ESignatureAction.None;
            if (AldenoUser.Current.DocusignLoggedIn())
            {
                actionToTake = ESignatureAction.LaunchDashboard;
            }
            else
            {
                actionToTake = weldeRel.Classes.RightSignature.RightSignatureUtil.IsAccountSetup() ? ESignatureAction.LaunchDashboard : ESignatureAction.Download;
            }
            ShowRightSignatureDialog(GetESignatureApplication(), actionToTake);
            e.Handled = true;
        }

        public void CanExecuteDashboardCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteLearnMoreCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens a fixed web page in the system's default handler; no provider state is
            // checked.
            System.Diagnostics.Process.Start("https://www.docvendor.example/esignature/");
            e.Handled = true;
        }

        public void CanExecuteLearnMoreCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        /// <summary>
        /// Overload for actions with no document, which passes 0 in place of a document id.
        /// </summary>
        private void ShowRightSignatureDialog(ESigApplication application, ESignatureAction actionToTake)
        {
            ShowRightSignatureDialog(application, actionToTake, 0);
        }

        #endregion
        #endregion + Methods       
    }
}
