/*
 * Runs the main window's work after a successful sign-in, and loads and saves the ribbon, view and
 * theme choices kept in UserSettings. doPostLogin is the entry point. It restores the ribbon
 * layout and then navigates either to the outlook-bar page or to the invalid-server page. Only
 * when the server is valid does it go on to the password, checked-out-file, background-task,
 * licensing and notification steps. _mainOutLookPage exists only after NavigateToMainPage, so
 * every later use of it is either guarded by a null check or reached only inside the server-valid
 * branch. The cancellation source created at sign-in is the one whose token the background sign-in
 * task to the melrera service observes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Infragistics.Windows.Ribbon;
using mod = weldeRel.GUI.aldenoCommands;
using System.Windows.Threading;
using System.Threading;
using System.ServiceModel;
using ICSharpCode.SharpZipLib.Zip;
using weldeRel.Ext;
using weldeRel.GUI;
using selnoTo.WCF;
using selnoTo.Pages;
using weldeRel.Classes;
using weldeRel.Settings;
using weldeRel;
using Util = weldeRel.Util.AldenoUtil;
using System.Runtime.CompilerServices;
using GalaSoft.MvvmLight.Messaging;
using weldeRel.Data;
using pelvaLia;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using melvaLia.GUI.Client.UserControls;
using System.Threading.Tasks;
using melvaLia.GUI.Client.UserControls.Administration;
using weldeRel.Util;
using System.Reflection.Emit;
using System.Diagnostics.Eventing.Reader;
using System.Net.NetworkInformation;
using Newtonsoft.Json.Linq;
using Infragistics;
using System.Windows.Input;
using weldeRel.Commands;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Editors;
using melvaLia.GUI.Client.UserControls.EULA;
using weldeRel.Classes.Util;
using melvaLia.GUI.Client.UserControls.RightSignature;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Classes.Data;
using Application = System.Windows.Application;
using MouseEventHandler = System.Windows.Input.MouseEventHandler;

namespace selnoTo
{
    /// <summary>
    /// Interaction logic for winMainWindow.xaml
    /// </summary>
    public partial class winMainWindow : XamRibbonWindow, IFileMoveStatus
    {
        #region Members and constants

        /// <summary>
        /// Set in doPostLogin from whatever page is in the content area at that moment. If that
        /// content is not a pageLogin, the cast leaves this field null.
        /// </summary>
        private pageLogin _loginPage;
        /// <summary>
        /// Main content page. It is created anew on each NavigateToMainPage and stays null when the
        /// server is invalid, which is why later uses check it or run only on the server-valid
        /// path.
        /// </summary>
        private pageOutlookBar _mainOutLookPage;
        /// <summary>
        /// Shown in place of the main page when ServerSettings reports the server as invalid.
        /// </summary>
        private pageServerInvalid _serverInvalidPage;

        #endregion
        /// <summary>
        /// Login success, do post login functionality 
        /// </summary>
        private void doPostLogin()
        {
            // A fresh source is made on each sign-in, so the background sign-in task started later
            // always gets a token that has not been used before.
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Dispose();
            }

            cancellationTokenSource = new CancellationTokenSource();

            _loginPage = ribbonMenuBarContentArea.Content as pageLogin;

            // Load User Settings
            LoadUserRibbonSettings();
            // Ribbon state is restored before any navigation, so the quick access toolbar is
            // filled before the page that uses it appears.
            SetWorkflowButtonsVisible();
            weldeRel.Classes.Util.SubscriptionManager.Instance.LoadKeyFromServer();
            // Read-only mode turns on when any one of these holds: the subscription key has
            // expired, or the migration is complete, or the migration is still in progress.
            // Example: an active subscription during a migration still gives read-only mode.
            putInReadonlyMode = SubscriptionManager.Instance.IsSubscriptionExpired() || (ServerSettings.Instance.TeldarixMigrationCompleted || ServerSettings.Instance.TeldarixMigrationInProgress);
            // End Load User Settings
            if (ServerSettings.Instance.ServerValid)
            {
                // The view settings are loaded after navigation because LoadUserViewSettings uses
                // _mainOutLookPage, which only exists once NavigateToMainPage has run.
                NavigateToMainPage();
                LoadUserViewSettings();
            }
            else
            {
                NavigateToInvalidServerPage();
            }

            // These three controls always flip together. A share-file account gets the share-file
            // ribbon tab, while every other account gets the melrera tab and its send button.
            if (ServerSettings.Instance.ShareFileAccount)
            {
                tabItemMelreRa.Visibility = Visibility.Collapsed;
                ribbonTabShareFile.Visibility = Visibility.Visible;
                btnSendToMelreRa.Visibility = Visibility.Collapsed;
            }
            else
            {
                tabItemMelreRa.Visibility = Visibility.Visible;
                ribbonTabShareFile.Visibility = Visibility.Collapsed;
                btnSendToMelreRa.Visibility = Visibility.Visible;
            }
            
            //Display the current user name on the window title bar.
            Title = string.Format(weldeRel.Ext.StringExt.GetStringFromResource("SybeLixAndUser"), AldenoUser.Current.Name);
            
            // Force status to blank
            SetWaitDialogStatus(string.Empty, false);

            if (ServerSettings.Instance.ServerValid)
            {
                // Any result other than Success means the password has expired or will soon.
                // PasswordExpiredSoon gets the "suggested" text, and every other non-success
                // result gets the "required" text.
                if (UserDecorator.LoginResult != LogInResultStatus.Success)
                {
                    string message = UserDecorator.LoginResult == LogInResultStatus.PasswordExpiredSoon
                                         ? StringExt.GetStringFromResource("WinMainPasswordChangeSuggested")
                                         : StringExt.GetStringFromResource("WinMainPasswordChangeRequired");
                    MessageBox.Show(this, message,
                                    StringExt.GetStringFromResource("WinMainPasswordChangeCaption"),
                                    MessageBoxButton.OK, MessageBoxImage.Warning);
                    var pg = new melvaLia.GUI.Client.UserControls.UserControlChangePassword(ServerSettings.Instance.ForcePasswordChange);
                    // While a change is forced, commands stay disabled until the dialog closes.
                    // Then they go back to whatever the subscription state dictates: an expired
                    // subscription keeps them disabled.
                    if (ServerSettings.Instance.ForcePasswordChange)
                    {
                        disableCommands = true;
                        pg.CloseOutAction += (b) =>
                            {
                                disableCommands = SubscriptionManager.Instance.IsSubscriptionExpired();
                            };
                    }
                    InitiateInPageDialog(pg);
                }

                // Only the main window runs the session-wide steps below. A child window skips the
                // checked-out-file prompt, the background tasks and all the notices.
                if (!isChildWindow)
                {
                    // Files that are still listed as checked out at sign-in are shown in a modal
                    // dialog as an unexpected-close warning. Any files checked in from that dialog
                    // are then reflected in the loaded file models.
                    if (ClientFileManager.Instance.CurrentlyCheckedOut.Count > 0)
                    {
                        var checkedOutFilesControl = new melvaLia.GUI.Client.UserControls.UserControlCheckedOutFiles(melvaLia.GUI.Client.UserControls.CheckedOutFilesType.UnexpectedCloseWarning);
                        checkedOutFilesControl.CloseOutAction += (c) =>
                            {
                                UpdateCheckedOutFilesStatus(checkedOutFilesControl.CheckedInFiles);
                            };

                        var wdWindow = new WindowModalDialog(checkedOutFilesControl, "Checked Out Files") { ResizeMode = ResizeMode.NoResize };
                        wdWindow.ShowDialog(Application.Current.MainWindow);
                        // After the dialog closes, both the local checked-out list and this user's
                        // session files on the server are cleared. This applies whatever the user
                        // chose in the dialog.
                        ClientFileManager.Instance.ClearAllCheckedOutFiles();
                        ClientFileManager.Instance.ClearUserSessionFilesOnServer();
                    }

                    // StartMainClientTasks subscribes to _mainOutLookPage, which was set by
                    // NavigateToMainPage in the same server-valid branch.
                    StartMainClientTasks();
                    DirectoryExt.CleanWorkingTempLocation();

                    // On the first sign-in, the remap warning is shown instead of auto-login.
                    // Auto-login to the melrera starts only from the next sign-in on.
                    if (!UserSettings.Instance.MelreRaDisplayedRemapWarning)
                    {
                        ShowMelreRaRemapWarning();
                        UserSettings.Instance.MelreRaDisplayedRemapWarning = true;
                    }
                    else if (UserSettings.Instance.MelreRaAutoLogin)
                    {
                        StartAutoLoginToMelreRa();
                    }

                    // The subscription popups, the template notice, the new-version notice and the
                    // share-file folder fetch all run in this fixed order. Each modal dialog
                    // blocks the next step until it is closed.
                    CheckSubscriptionStatus();

                    ShowNewYearTemplateNotification();
                    ShowNewVersionIfAvailable();
                    ShareFileClientInstanceMaster.Instance.GetShareFileFolders();
                }

                // The restore flag passed as true reselects the tree node the user last displayed,
                // using the path saved in UserSettings.
                if (_mainOutLookPage != null)
                {
                    _mainOutLookPage.SetOutlookBarSelectedNode(UserSettings.Instance.LastDisplayedTreeViewNodePath, true);
                }

                CheckForWatchedStoreLocation();
                CopyExistingMessages();
                pnlSystemMessages.Visibility = Visibility.Visible;
                seperatorSystemMessages.Visibility = Visibility.Visible;
            }

            // Log-out is allowed only once every step above has finished, including every blocking
            // dialog.
            aldenoCommands.LogOutAlowed = true;
        }

        /// <summary>
        /// This is a v2.0 systemwide upgrade function to automatically check if the active user's license key has been accepted.  Only happens on a v1 to v2 fuzion upgrade (soon after QA releases)
        /// </summary>
        /// <returns>True if the user has already accepted, false if they have not yet accepted.</returns>
        private bool CheckIfSubscriptionEULAAccepted()
        {
            // Holds the EULA address that is passed to the SubscriptionEULA dialog. It is filled
            // either from the EULA service or from the fixed fallback below.
            var acceptEulaId = "";
            bool hasInternetAccess = false;
            var licKey = ServerSettings.Instance.LicenseKeyNoDash;

            int eulaId = 0;
            // Holds the result of the dialog's ShowDialog. It stays false unless a dialog runs, or
            // unless the offline branch finds the EULA already accepted.
            bool? isSigned = false;

            var eulaDialog = new EulaHelper();

            try
            {

                // 1. Check for local connection

                if (InternetConnectionCheck())
                {
                    hasInternetAccess = true;


                    // 2. If user does not have an ALDENO EULA, must gather information and then initiate download EULA dialogue window displayed 
                    if (!eulaDialog.HasAgreedToCurrentEula(Convert.ToInt32(AldenoUser.Current.UserID), licKey))
                    {
                        eulaDialog.GetApplicationID();

                        var eulaRequest = new CreateEulaRequest
                        {
                            UserId = Convert.ToInt32(AldenoUser.Current.UserID),
                            ApplicationTypeId = eulaDialog.ApplicationTypeId,
                            RegKey = licKey,
                            UserName = AldenoUser.Current.Name
                        };

                        // A EULA request is registered first. The id it returns is then used both
                        // to get the dialog's address and to construct the dialog.
                        eulaId = eulaDialog.GetEulaRequestId(eulaRequest);

                        // Now pop up the EULA download dialog
                        acceptEulaId = eulaDialog.GetEulaUrl(eulaId);

                        var mergeFile = new SubscriptionEULA(hasInternetAccess, acceptEulaId, eulaId);
                        isSigned = mergeFile.ShowDialog();




                    }
                    else
                    {
                        return true; // no dialog being shown, client has already accepted the EULA
                      
                    }


                }


                else
                {

                    // 3. Final fallback - cannot connect to the internet or reach the cloud server.
                    acceptEulaId = "https://eula-hub.example/Eula/Default/1";
                    // Offline path: the locally saved AcceptedSubscriptionEULA flag decides the
                    // outcome. The dialog is shown only when that flag is false, and eulaId stays
                    // 0 here.
                    hasInternetAccess = false;

                    if (!UserSettings.Instance.AcceptedSubscriptionEULA)
                    {
                        var eulaWin = new SubscriptionEULA(hasInternetAccess, acceptEulaId, eulaId);
                        isSigned = eulaWin.ShowDialog();
                    }
                    else
                    {
                        isSigned = true;  // no dialog being shown, client has already accepted it
                    }

                }


                // 3.  Update the users setting in SQL.  Close out the client application altogether if the user hasn't accepted the EULA and closes the dialog 
                if (UserSettings.Instance.AcceptedSubscriptionEULA != isSigned)
                {
                    UserSettings.Instance.AcceptedSubscriptionEULA = (bool)isSigned;
                    UserSettings.Instance.SaveSettingsToDisk();
                }

                return (bool)isSigned;

            }

            // bypassing catastrophic error since the user doesnt see the EULA dialogue and shouldn't have to accept in an error case
            catch (Exception e)
            {
                // Any exception makes the method report acceptance, so a failure never blocks the
                // user at the EULA step.
                return true;
            }
        }
        /// <summary>
        /// Sends one ping to the host held in googleDomain, using _watchedFolderWaitTime as the
        /// timeout. Any status other than Success, or any exception such as a ping failure, gives
        /// false.
        /// </summary>
        private bool InternetConnectionCheck()
        {
            try
            {
                var address = new Ping();
                var reply = address.Send(googleDomain, _watchedFolderWaitTime);
                return reply.Status == IPStatus.Success;
            }
            catch (Exception e)
            {
                return false;
            }
        }


        /// <summary>
        /// Shown in place of the auto sign-in on the first sign-in only. doPostLogin sets
        /// MelreRaDisplayedRemapWarning right after this dialog closes.
        /// </summary>
        private void ShowMelreRaRemapWarning()
        {
            var redirectControl = new melvaLia.GUI.Client.UserControls.UserControlMelreRaRemapWarning();
            var wdWindow = new WindowModalDialog(redirectControl);

            wdWindow.ShowDialog(this);
            
        }


        /// <summary>
        /// The template wizard notice appears only when all three of these hold: at least one
        /// library holds a template, the user sees at least one cabinet, and the reminder date and
        /// season rules allow it.
        /// </summary>
        private void ShowNewYearTemplateNotification()
        {
            var treeList = GetUsersCabinets();
            bool templatesExist = determineIfTemplatesExist();

            // If GetUsersCabinets fails, it returns an empty list, so Count is 0 and the notice is
            // skipped.
            if (templatesExist && treeList.Count > 0 && DetermineIfReminderShouldBeShown())
            {
                var ucTemplateNotification = new melvaLia.GUI.Client.UserControls.Templates.UserControlTemplateWizardNotification();
                // When the wizard signals that cabinets changed, the handler refreshes the active
                // tree node so any new cabinets appear.
                ucTemplateNotification.RefreshCabinets += new Action(ucTemplateNotification_RefreshCabinets);

                ucTemplateNotification.hasCabinetStructure = true;
                WindowModalDialog wdWindow = new WindowModalDialog(ucTemplateNotification, "Template Tutorial Notification");
                wdWindow.ShowDialog(this);

            }
        }

        /// <summary>
        /// Returns true at the first library that holds any template. With no libraries, or only
        /// empty ones, it returns false.
        /// </summary>
        private bool determineIfTemplatesExist()
        {
            foreach (var template in AldenoTemplateLibraryDecorator.TemplateLibraries)
            {
                if (template.Templates.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }


        private void CheckSubscriptionStatus()
        {
            // The expiration date is synced first, so a renewed date can re-enable the initial
            // warning before the checks below read it.
            UpdateUserSettingSubscriptionDate();

            if (SubscriptionManager.Instance.ShowFinalSubscriptionExpirationWarning())
            {
                ShowFinalSubscriptionWarningPopup();
            }

            // NeedToShowInitialSubscription is false whenever the final warning applies, so at
            // most one of the two popups is shown.
            if (NeedToShowInitialSubscription())
            {
                ShowInitialSubscriptionPopup();
            }
        }


        /// <summary>
        /// When the server's expiration date differs from the saved one, the new date is stored and
        /// HideInitialSubscriptionWarning is reset. This means a dismissed initial warning can
        /// appear again for the new date.
        /// </summary>
        private void UpdateUserSettingSubscriptionDate()
        {

            if (UserSettings.Instance.SubscriptionExpirationDate != SubscriptionManager.Instance.SusbscriptionExpirationDate())
            {
                UserSettings.Instance.SubscriptionExpirationDate = SubscriptionManager.Instance.SusbscriptionExpirationDate();
                UserSettings.Instance.HideInitialSubscriptionWarning = false;
            }
        }


        private bool NeedToShowInitialSubscription()
        {
            // All three conditions must hold: the initial warning is due, the user has not hidden
            // it, and the final warning is not due.
            return SubscriptionManager.Instance.ShowInitialSubscriptionExpirationWarning()
                   && !UserSettings.Instance.HideInitialSubscriptionWarning && !SubscriptionManager.Instance.ShowFinalSubscriptionExpirationWarning();
        }


        /// <summary>
        /// The true argument selects the final-warning form of the control. It is shown as an
        /// in-page dialog, not as a modal window.
        /// </summary>
        private void ShowFinalSubscriptionWarningPopup()
        {
            var control = new UserControlSubscriptionWarning(true);
            InitiateInPageDialog(control);
        }


        private void ShowInitialSubscriptionPopup()
        {
            var control = new UserControlSubscriptionWarning(false);
            InitiateInPageDialog(control);
        }


        /// <summary>
        /// Loads the cabinets this user reaches directly or through inherited groups, and wraps
        /// each one in a tree view item. The client is closed or aborted in finally, whether or not
        /// the call succeeded.
        /// </summary>
        private List<CabinetTreeViewView> GetUsersCabinets()
        {
            List<AldenoCabinet> cabinetList = new List<AldenoCabinet>();
            List<CabinetTreeViewView> treeList = new List<CabinetTreeViewView>();

            using (ServerTasksClient serverTasksClient = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The true argument is passed as the first argument to CabinetGetList.
                    cabinetList = new List<AldenoCabinet>(serverTasksClient.CabinetGetList(true, GetCabinetsOption.IncludeUserAndInheritedGroupsOnly));
                    foreach (AldenoCabinet ec in cabinetList)
                    {
                        treeList.Add(new CabinetTreeViewView(ec, true));
                    }

                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    // Each catch adds an "Error loading" placeholder to cabinetList. Only treeList
                    // is returned, so after a failure the caller gets only the items converted
                    // before the exception.
                    cabinetList.Add(new AldenoCabinet { Name = "Error loading" });
                    DebugLogger.WriteLine("usercontrolCabinetfolderBrowser.cs", "GetUsersCabinets");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> fx)
                {
                    cabinetList.Add(new AldenoCabinet { Name = "Error loading" });
                    // A typed server fault goes to the shared server error handler instead of the
                    // debug log.
                    AldenoUtil.RunServerErrorHandler(fx.Detail);
                }
                catch (Exception ex)
                {
                    cabinetList.Add(new AldenoCabinet { Name = "Error loading" });
                    DebugLogger.WriteLine("usercontrolCabinetfolderBrowser.cs", "GetUsersCabinets");
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    // Close (or Abort when faulted) runs here and Dispose runs again at the end of the using block.
                    serverTasksClient.CloseOrAbort();
                }
            }
            return treeList;
        }

        private void ucTemplateNotification_RefreshCabinets()
        {
            RefreshActiveTreeNode();
        }

        /// <summary>
        /// The server is asked for admin information only when the reminder date allows it. The
        /// dialog is shown only to the user named "Administrator" or to a member of a group named
        /// "Administrators".
        /// </summary>
        private void ShowNewVersionIfAvailable()
        {
            if (DetermineIfNewReleaseReminderShouldBeShown())
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        if (client.ServerGetAdminInfo().newVersionAvailable)
                        {
                            var userGroup = AldenoUser.Current.Groups.Find(x => x.Name == "Administrators");
                            if (AldenoUser.Current.Name == "Administrator" || userGroup != null)
                            {
                                var control = new UserControlNotifyNewlyReleasedVersion();
                                var wdWindow = new WindowModalDialog(control);
                                wdWindow.ShowDialog(this);
                            }
                        }
                    }
                    catch { client?.Abort(); }
                }
            }
        }

        /// <summary>
        /// Null, empty or past reminder dates give true, and a future date gives false. Example: a
        /// date set for tomorrow gives false today, and the same date gives true once it has
        /// passed.
        /// </summary>
        private bool DetermineIfNewReleaseReminderShouldBeShown()
        {
            if (UserSettings.Instance.NewReleaseReminderDate == null)
            {
                return true;
            }
            else if (UserSettings.Instance.NewReleaseReminderDate != "")
            {
                // Convert.ToDateTime parses the stored text using the current culture, and throws
                // if the text cannot be parsed.
                if (Convert.ToDateTime(UserSettings.Instance.NewReleaseReminderDate) < DateTime.Now)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same null, empty and past-date rules as the new-release reminder. Each case
        /// that allows the reminder is still filtered by the season and permission check. Example:
        /// a past date in June gives false.
        /// </summary>
        private bool DetermineIfReminderShouldBeShown()
        {
            if (UserSettings.Instance.TemplateWizardReminderDate == null)
            {
                return DetermineIfTodaysDayIsCorrectTimeFrame();
            }
            else if (UserSettings.Instance.TemplateWizardReminderDate != "")
            {
                if (Convert.ToDateTime(UserSettings.Instance.TemplateWizardReminderDate) < DateTime.Now)
                {
                    return DetermineIfTodaysDayIsCorrectTimeFrame();
                }
            }
            else
            {
                return DetermineIfTodaysDayIsCorrectTimeFrame();
            }
            return false;
        }

        private bool DetermineIfTodaysDayIsCorrectTimeFrame()
        {
            // The allowed months run from September through December and from January through
            // March. Example: month 10 passes, and month 6 fails.
            if (((DateTime.Now.Month >= 9) && (DateTime.Now.Month <= 12)) || ((DateTime.Now.Month >= 1) && (DateTime.Now.Month <= 3)))
            {
                var userGroup = AldenoUser.Current.Groups.Find(x => x.Name == "Administrators");
                // Passes for the user named "Administrator" regardless of template rights.
                // Otherwise the user needs both membership in the "Administrators" group and the
                // right to administer templates.
                if (AldenoUser.Current.Name == "Administrator" || (userGroup != null && AldenoUser.Current.EffectivePermissions.CanAdminTemplates))
                {
                    return true;
                }
            }
            return false;
        }

        private void StartAutoLoginToMelreRa()
        {
            // The sign-in runs on a thread-pool task with this session's token. The continuation
            // runs in every case except cancellation, including when the sign-in throws, and it
            // marshals back to the UI thread because it updates controls.
            Task.Factory.StartNew(() => AutoLoginToMelreRa(cancellationTokenSource.Token), cancellationTokenSource.Token).ContinueWith(task =>
            {
                // A task becomes Canceled when the token is cancelled before it starts, or when
                // AutoLoginToMelreRa throws at its cancellation check. In that case no status bar
                // or tree update is made.
                if (task.Status == TaskStatus.Canceled)
                    return;

                Dispatcher.BeginInvoke((Action)(delegate
                                                    {
                                                        aldenoCommands.UpdateMelreRaLoginStatusBar.Execute(null,
                                                                                                             Application
                                                                                                                 .Current
                                                                                                                 .
                                                                                                                 MainWindow);
                                                        // After the status bar command runs, every melrera
                                                        // folder in every tree view is refreshed so the
                                                        // shown folders match the outcome of the sign-in.
                                                        RefreshAllMelreRaFoldersInAllTreeViews();
                                                    }));
            });
        }

        private void AutoLoginToMelreRa(CancellationToken cancellationToken)
        {
            string result = string.Empty;

            // Stored melrera settings are cleared first when the utility says they must be. That
            // can leave the username empty, so the early return below then skips the sign-in.
            if (MelreRaSettingsUtility.NeedToClearSettings())
            {
                MelreRaSettingsUtility.ClearSettings();
            }

            // This is the only cancellation check, and it comes after the settings are cleared. A
            // cancellation requested later does not stop the Login call.
            cancellationToken.ThrowIfCancellationRequested();

            if (string.IsNullOrEmpty(UserSettings.Instance.MelreRaUsername))
            {
                return;
            }

            // The saved username, password and token are passed, together with
            // ShowMelreRaLoginWithError as the callback the login receives for errors.
            MelreRaLogin.Instance.Login(UserSettings.Instance.MelreRaUsername,
                                             UserSettings.Instance.MelreRaPassword,
                                             UserSettings.Instance.UtopiaMfaToken,
                                             MelreRaLogin.Instance.LoggingIntoSavedAccount, ShowMelreRaLoginWithError);
        }

        private void PageOutlookBarLoaded_ProcessPendingCommands()
        {
            // The handler removes itself, so pending commands are drained only on the first load
            // of this page.
            _mainOutLookPage.PageOutlookBarLoaded -= PageOutlookBarLoaded_ProcessPendingCommands;

            // Need to do in background thread since we need outlooktreeview to be loaded.
            Dispatcher.BeginInvoke(new Action(ProcessPendingCommands),
                                   DispatcherPriority.Background);
        }

        /// <summary>
        /// Public entry that attaches the pending-command handler to the main page and then starts
        /// the client's background work. _mainOutLookPage must already be set when this is called.
        /// </summary>
        public void StartMainClientTasks()
        {
            _mainOutLookPage.PageOutlookBarLoaded += PageOutlookBarLoaded_ProcessPendingCommands;
            HandleLegacyApiCommands();

            StartClientTasksThread();

            StartRightSignatureTasksThread();

            CheckForWatchedStoreLocation();

            CheckForAccpacFolder();
        }

        /// <summary>
        /// Matches every loaded file against the files checked in from the dialog by DocID. Every
        /// match gets its checkout flag cleared, and its document is replaced with the checked-in
        /// one.
        /// </summary>
        private void UpdateCheckedOutFilesStatus(List<AldenoFileModel> checkedInFiles)
        {
            foreach (var file in GetAllFiles())
            {
                foreach (var checkedinFile in checkedInFiles)
                {
                    if (checkedinFile.Doc.DocID == file.Doc.DocID)
                    {


                        // The checked-in document's server checkout flag and user name are cleared
                        // before it is copied into the matching file with UpdateDoc.
                        file.IsCheckedOut = false;
                        (((weldeRel.GUI.DocModelBase)checkedinFile).Doc as AldenoFile).CheckedOutOnServer = false;
                        (((weldeRel.GUI.DocModelBase)checkedinFile).Doc as AldenoFile).CheckedOutByUserName = string.Empty;
                        file.UpdateDoc(checkedinFile.Doc);
                    }
                }
            }

        }

        private void LoadUserRibbonSettings()
        {
            ribbonMenu.IsMinimized = UserSettings.Instance.RibbonMinimized;
            ribbonMenu.QuickAccessToolbarLocation = UserSettings.Instance.RibbonQuickAccessBelow
                                                        ? QuickAccessToolbarLocation.Below
                                                        : QuickAccessToolbarLocation.Above;
            // Rebuilds the quick access toolbar from the comma-separated id list saved by
            // GetQuickAccessIds.
            SetQuickAccessItems(UserSettings.Instance.RibbonQuickAccessIds);
        }

        private void SaveUserRibbonSettings()
        {
            // While the new workflow page is visible, the state kept in
            // _previousRibbonMinimizedState is saved instead of the ribbon's current IsMinimized
            // value.
            UserSettings.Instance.RibbonMinimized = IsNewWorkflowPageVisible() ? _previousRibbonMinimizedState : ribbonMenu.IsMinimized;
            UserSettings.Instance.RibbonQuickAccessBelow =
                ribbonMenu.QuickAccessToolbarLocation == QuickAccessToolbarLocation.Below;
            UserSettings.Instance.RibbonQuickAccessIds = GetQuickAccessIds();
        }

        /// <summary>
        /// Builds the id list with a trailing comma after every id. Example: two tools give "a,b,".
        /// </summary>
        private string GetQuickAccessIds()
        {
            string ids = string.Empty;

            foreach (var item in ribbonMenu.QuickAccessToolbar.Items)
            {
                var tool = item as QatPlaceholderTool;
                ids += string.Format("{0},", tool.TargetId);
            }
            return ids;
        }

        private void SetQuickAccessItems(string strItemIds)
        {
            // The toolbar is emptied first, so a null or empty id list leaves it with no items.
            ribbonMenu.QuickAccessToolbar.Items.Clear();

            if (String.IsNullOrEmpty(strItemIds) == false)
            {
                // RemoveEmptyEntries drops the piece left by the trailing comma. Example: "a,b,"
                // gives two placeholders, "a" and "b".
                string[] items = strItemIds.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var item in items)
                {
                    var placeHolder = new QatPlaceholderTool(item, QatPlaceholderToolType.Button);
                    ribbonMenu.QuickAccessToolbar.Items.Add(placeHolder);
                }
            }
        }

        /// <summary>
        /// The checkboxes are set from the saved settings first, and each pane toggle is then
        /// applied from its checkbox. GetValueOrDefault treats an unset checkbox as hidden.
        /// </summary>
        private void LoadUserViewSettings()
        {
            chkCabinetBrowser.IsChecked = UserSettings.Instance.ShowOutlookPane;
            chkDetailsView.IsChecked = UserSettings.Instance.ShowDetailView;
            chkFileList.IsChecked = UserSettings.Instance.ShowContentView;
            chkDownloadStatus.IsChecked = UserSettings.Instance.ShowDownloadStatus;
            chkSearchBar.IsChecked = UserSettings.Instance.ShowQuickSearch;
            chkProfileView.IsChecked = UserSettings.Instance.ShowProfileView;
            chkStatusBar.IsChecked = UserSettings.Instance.ShowStatusBar;

            // This shows the Checkout, tag etc,columns on Mail Page!!
            chkColumnCheckOutStatus.IsChecked = UserSettings.Instance.ShowColumnCheckOutStatus;
            chkColumnTagStatus.IsChecked = UserSettings.Instance.ShowColumnTagStatus;
            chkColumnCommentStatus.IsChecked = UserSettings.Instance.ShowColumnCommentStatus;
            chkColumnWorflowStatus.IsChecked = UserSettings.Instance.ShowColumnWorkflowStatus;
            chkColumnDateCreated.IsChecked = UserSettings.Instance.ShowColumnDateCreated;
            chkColumnDateModified.IsChecked = UserSettings.Instance.ShowColumnDateModified;
            chkColumnSize.IsChecked = UserSettings.Instance.ShowColumnSize;
            chkColumnRetentionDate.IsChecked = UserSettings.Instance.ShowColumnRetentionDate;



            ToggleShowHideDetailsView(chkDetailsView.IsChecked.GetValueOrDefault());
            ToggleShowHideDownloadStatus(chkDownloadStatus.IsChecked.GetValueOrDefault());
            ToggleShowHideFileList(chkFileList.IsChecked.GetValueOrDefault());
            ToggleShowHideOutlookPane(chkCabinetBrowser.IsChecked.GetValueOrDefault());
            ToggleShowHideProfileView(chkProfileView.IsChecked.GetValueOrDefault());
            ToggleShowHideStatusBar(chkStatusBar.IsChecked.GetValueOrDefault());
            // Whatever the saved choices are, the details and profile views on the main page start
            // hidden.
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ShowHideDetailsView(false);
                _mainOutLookPage.ShowHideProfileView(false);
            }

            SetThemeSelection(UserSettings.Instance.UserAldenoTheme);
        }

        /// <summary>
        /// The quick search choice and the page layout are saved only when the main page exists.
        /// The selected theme is stored as both the user theme and the client theme.
        /// </summary>
        private void SaveUserViewSettings()
        {
            if (_mainOutLookPage != null)
            {
                UserSettings.Instance.LastSelectedQuickSearchCriteria = _mainOutLookPage.ucQuickSearch.lastSelectedSearchComboxIndex;
                _mainOutLookPage.SaveUserLayout();
            }

            UserSettings.Instance.UserAldenoTheme = GetThemeSelection();
            UserSettings.Instance.ClientAldenoTheme = GetThemeSelection();

        }

        /// <summary>
        /// Selects the gallery item for the saved theme. A value not listed here leaves the current
        /// selection unchanged.
        /// </summary>
        private void SetThemeSelection(AldenoTheme theme)
        {
            switch (theme)
            {
               
                case AldenoTheme.Office2k7Black:
                    themeBlack.IsSelected = true;
                    break;
                case AldenoTheme.Office2k7Blue:
                    themeBlue.IsSelected = true;
                    break;
                case AldenoTheme.Office2k7Silver:
                    themeSilver.IsSelected = true;
                    break;
                case AldenoTheme.Office2k7DarkBlue:
                    themeDarkBlue.IsSelected = true;
                    break;
                case AldenoTheme.DefaultOffice2013:
                    themeOffice2013.IsSelected = true;
                    break;
            }
        }

        /// <summary>
        /// Checks the gallery items in a fixed order, and the first selected one wins. With none
        /// selected, it falls back to DefaultOffice2013.
        /// </summary>
        private AldenoTheme GetThemeSelection()
        {
            if (themeDarkBlue.IsSelected)
            {
                return AldenoTheme.Office2k7DarkBlue;
            }

            if (themeBlack.IsSelected)
            {
                return AldenoTheme.Office2k7Black;
            }

            if (themeBlue.IsSelected)
            {
                return AldenoTheme.Office2k7Blue;
            }

            if (themeSilver.IsSelected)
            {
                return AldenoTheme.Office2k7Silver;
            }

            if (themeOffice2013.IsSelected)
            {
                return AldenoTheme.DefaultOffice2013;
            }

            return AldenoTheme.DefaultOffice2013;
        }

        /// <summary>
        /// Maps a gallery item to its theme by reference. An unknown item maps to
        /// DefaultOffice2013.
        /// </summary>
        private AldenoTheme GetThemeActive(GalleryItem item)
        {
            if (item == themeDarkBlue)
            {
                return AldenoTheme.Office2k7DarkBlue;
            }

            if (item == themeBlack)
            {
                return AldenoTheme.Office2k7Black;
            }

            if (item == themeBlue)
            {
                return AldenoTheme.Office2k7Blue;
            }

            if (item == themeSilver)
            {
                return AldenoTheme.Office2k7Silver;
            }
            if (item == themeOffice2013)
            {
                return AldenoTheme.DefaultOffice2013;
            }

            return AldenoTheme.DefaultOffice2013;
        }

        /// <summary>
        /// Runs every queued command in order and then empties the queue, so each command runs once
        /// per drain.
        /// </summary>
        private void ProcessPendingCommands()
        {
            if (pendingCommands.Count > 0)
            {
                foreach (AldenoApiCommand cmd in pendingCommands)
                {
                    ExecuteApiCommand(cmd);
                }
                pendingCommands.Clear();
            }
        }



        #region Page Navigation

        /// <summary>
        /// Builds a new main page and sets the visibility of the legacy workflow group before
        /// showing the page. It then subscribes to tree node changes and to paste events from the
        /// file manager.
        /// </summary>
        private void NavigateToMainPage()
        {
            _mainOutLookPage = new pageOutlookBar();
            SetLegacyWorkflowOutlookGroupVisible(IsOldWorkflowButtonsVisible());
            ribbonMenuBarContentArea.Navigate(_mainOutLookPage);
            _mainOutLookPage.ActiveTreeNodeChanged += _mainOutLookPage_ActiveTreeNodeChanged;
            ClientFileManager.Instance.OnPasteItem += OnPasteItem;
            PostPageNavigate();
        }

        private void NavigateToInvalidServerPage()
        {
            _serverInvalidPage = new pageServerInvalid();
            ribbonMenuBarContentArea.Navigate(_serverInvalidPage);
            PostPageNavigate();
        }

        /// <summary>
        /// Runs after either navigation. The quick search delegate is wired only when the main page
        /// exists, while the admin tab and action visibility are always applied.
        /// </summary>
        private void PostPageNavigate()
        {
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.ucQuickSearch.GetActiveItem = GetActiveItem;

            }

            AldenoSystemPermission permissions = AldenoUser.Current.EffectivePermissions.PermissionFlag;
            // Admin tabs are shown for every permission level except NoAccess and Guest. Example:
            // a Guest user gets false, so the tabs are hidden.
            bool adminVisible = permissions != AldenoSystemPermission.NoAccess && permissions != AldenoSystemPermission.Guest;
            ShowHideAdminTabs(adminVisible);
            ShowHideEvrinixActions();
        }

        private void ShowHideEvrinixActions()
        {
            // The group is shown only when the server key enables it.
            grpEvrinix.Visibility = ServerSettings.Instance.KeyEnabledEvrinix
                                           ? Visibility.Visible
                                           : Visibility.Collapsed;
        }

        #endregion
    }
}
