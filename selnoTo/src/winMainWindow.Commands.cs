using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Infragistics.Windows.Ribbon;
using selnoTo.Pages;
using selnoTo.WCF;
using selnoTo.Windows;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client.UserControls;
using pelvaLia;

namespace selnoTo
{
    /// <summary>
    /// The handlers the ribbon and the API bind to: the view toggles, log in and out, the store
    /// dialog, and the small helpers the other parts of the window call.
    /// </summary>
    public partial class winMainWindow
    {
        /// <summary>
        /// True while the preview of the profile area fills the page (the cabinet tree and file
        /// list hidden).
        /// </summary>
        private bool _previewExpanded;

        #region View toggles

        /// <summary>
        /// The ribbon check box has already changed when its command runs; any other caller may
        /// pass the wanted state as the parameter, else the check box is flipped.
        /// </summary>
        private static bool GetToggleState(System.Windows.Controls.CheckBox checkBox, ExecutedRoutedEventArgs e)
        {
            if (e.Parameter is bool)
            {
                checkBox.IsChecked = (bool)e.Parameter;
            }
            else if (e.OriginalSource != checkBox)
            {
                checkBox.IsChecked = !checkBox.IsChecked.GetValueOrDefault();
            }
            return checkBox.IsChecked.GetValueOrDefault();
        }

        /// <summary>
        /// The view commands that change the main page can run once the page is shown.
        /// </summary>
        private void CanExecuteWhenPageShown(CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = _mainOutLookPage != null;
            e.Handled = true;
        }

        private void ExecuteShowHideOutlookPane(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideOutlookPane(GetToggleState(chkCabinetBrowser, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideOutlookPaneCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideFileList(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideFileList(GetToggleState(chkFileList, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideFileListCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideDetailsView(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideDetailsView(GetToggleState(chkDetailsView, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideDetailsViewCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideDownloadStatus(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideDownloadStatus(GetToggleState(chkDownloadStatus, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideDownloadStatusCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ExecuteShowHideProfileView(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideProfileView(GetToggleState(chkProfileView, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideProfileViewCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideStatusBar(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideStatusBar(GetToggleState(chkStatusBar, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideStatusBarCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ExecuteShowSearchBar(object sender, ExecutedRoutedEventArgs e)
        {
            bool show = GetToggleState(chkSearchBar, e);
            UserSettings.Instance.ShowQuickSearch = show;
            if (_mainOutLookPage != null)
            {
                _mainOutLookPage.SetSearchBarVisible(show);
            }
            e.Handled = true;
        }

        private void CanExecuteShowSearchBarCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideSystemMessages(object sender, ExecutedRoutedEventArgs e)
        {
            // The toggle button has already changed when it runs the command; other callers flip it.
            if (e.OriginalSource != btnSystemMessages)
            {
                btnSystemMessages.IsChecked = !btnSystemMessages.IsChecked.GetValueOrDefault();
            }
            e.Handled = true;
        }

        private void CanExecuteShowHideSystemMessagesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = pnlSystemMessages.Visibility == Visibility.Visible;
            e.Handled = true;
        }

        private void ExecuteShowHideColumnCheckOutStatus(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnCheckOutStatus(GetToggleState(chkColumnCheckOutStatus, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnCheckOutStatusCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnTagStatus(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnTagStatus(GetToggleState(chkColumnTagStatus, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnTagStatusCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnCommentStatus(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnCommentStatus(GetToggleState(chkColumnCommentStatus, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnCommentStatusCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnWorkflowStatus(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnWorkflowStatus(GetToggleState(chkColumnWorflowStatus, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnWorkflowStatusCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnDateCreated(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnDate(GetToggleState(chkColumnDateCreated, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnDateCreatedCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnDateModified(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnDateModified(GetToggleState(chkColumnDateModified, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnDateModifiedCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnSize(object sender, ExecutedRoutedEventArgs e)
        {
            TogglShowHideColumnSize(GetToggleState(chkColumnSize, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnSizeCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        private void ExecuteShowHideColumnRetentionDate(object sender, ExecutedRoutedEventArgs e)
        {
            ToggleShowHideColumnRetentionDate(GetToggleState(chkColumnRetentionDate, e));
            e.Handled = true;
        }

        private void CanExecuteShowHideColumnRetentionDateCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            CanExecuteWhenPageShown(e);
        }

        /// <summary>
        /// Lets the preview of the profile area fill the page: the cabinet tree and the file list
        /// are hidden, and the next call brings back what the user's check boxes show. The user's
        /// view settings are left as they are.
        /// </summary>
        private void ExecuteTogglePreviewExpand(object sender, ExecutedRoutedEventArgs e)
        {
            if (_mainOutLookPage != null)
            {
                _previewExpanded = !_previewExpanded;
                _mainOutLookPage.ShowHideOutlookPane(!_previewExpanded && chkCabinetBrowser.IsChecked.GetValueOrDefault());
                _mainOutLookPage.ShowHideContentView(!_previewExpanded && chkFileList.IsChecked.GetValueOrDefault());
            }
            e.Handled = true;
        }

        #endregion View toggles

        #region Log in / log out / store

        private void ExecuteLogOutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            LogoutUser(true);
            e.Handled = true;
        }

        private void CanExecuteLogOutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = aldenoCommands.LogOutAlowed;
            e.Handled = true;
        }

        /// <summary>
        /// Opens the store dialog: empty from the ribbon, or for the file an API caller names
        /// (ClientStoreDocument: pathOnDisk, pathToStore).
        /// </summary>
        private void ExecuteOpenStoreCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("store", "");
            AldenoApiCommand command = e.Parameter as AldenoApiCommand;
            WindowStoreDialog storeWindow;
            if (command != null && command.Parameters != null && command.Parameters.ContainsKey("pathOnDisk"))
            {
                storeWindow = new WindowStoreDialog(command.Parameters["pathOnDisk"]);
                string pathToStore;
                if (command.Parameters.TryGetValue("pathToStore", out pathToStore) && !string.IsNullOrEmpty(pathToStore))
                {
                    storeWindow.SelectedFolderPath = pathToStore;
                }
            }
            else
            {
                storeWindow = new WindowStoreDialog();
            }
            ShowStoreDialog(storeWindow);
            e.Handled = true;
        }

        private void CanExecuteOpenStoreCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand(true);
            e.Handled = true;
        }

        /// <summary>
        /// Logs in to the server chosen on the login page, or the one an API LogIn command names
        /// (userName, password, serverAddress, serverPort). A site name logs in with the Windows
        /// account of that GUID instead of a password. On success the post-login steps run.
        /// </summary>
        private void PerformLogIn(AldenoApiCommand apiCommand, string siteName)
        {
            if (!aldenoCommands.LogInAlowed)
            {
                return;
            }

            string address;
            int port;
            ServerInfo server;
            string userName;
            string password;
            bool isAutoLogin = false;
            if (apiCommand != null && apiCommand.Parameters != null)
            {
                address = apiCommand.Parameters["serverAddress"];
                port = int.Parse(apiCommand.Parameters["serverPort"]);
                userName = apiCommand.Parameters["userName"];
                password = apiCommand.Parameters["password"];
                string serverName;
                apiCommand.Parameters.TryGetValue("serverName", out serverName);
                server = new ServerInfo(address, port, serverName ?? string.Empty);
            }
            else
            {
                _loginPage = ribbonMenuBarContentArea.Content as pageLogin;
                if (_loginPage == null)
                {
                    return;
                }
                address = _loginPage.SelectedServerIP;
                port = _loginPage.SelectedServerPort;
                userName = _loginPage.UserName;
                password = _loginPage.Password;
                isAutoLogin = _loginPage.PerformAutoLogin;
                server = _loginPage.SelectedServer;
                _loginPage.LoginErrorHide();
            }

            if (string.IsNullOrEmpty(address))
            {
                ReportLogInError(StringExt.GetStringFromResource("SelectServer"));
                return;
            }

            var user = new UserModel { UserName = userName ?? string.Empty };
            if (!string.IsNullOrEmpty(siteName))
            {
                user.UserGuid = siteName;
            }
            else
            {
                user.Password = password ?? string.Empty;
            }

            // Login fetches the user's settings through the recorded server, so it is recorded first.
            if (server != null)
            {
                UserSettings.Instance.MostRecentServer = server;
            }

            // The server is asked off the UI thread, so the wait dialog shows meanwhile; the
            // result is taken back on the UI thread.
            aldenoCommands.LogInAlowed = false;
            SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusLoggingIn"), true);
            Task.Factory.StartNew(() =>
            {
                try
                {
                    user.Login(address, port, isAutoLogin, ReportLogInError,
                        status => SetWaitDialogStatus(status, true),
                        (text, caption) => (MessageBoxResult)Dispatcher.Invoke(new Func<MessageBoxResult>(() =>
                            MessageBox.Show(this, text, caption, MessageBoxButton.YesNo, MessageBoxImage.Question))));
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, "Logging in");
                    ReportLogInError(StringExt.GetStringFromResource("UserClientDecoratorLoginError"));
                }
            }).ContinueWith(t =>
            {
                SetWaitDialogStatus(string.Empty, false);
                aldenoCommands.LogInAlowed = true;
                switch (user.LoginResult)
                {
                    case LogInResultStatus.OK:
                    case LogInResultStatus.ManditoryPasswordUpdate:
                    case LogInResultStatus.SuggestedPasswordUpdate:
                        UserDecorator = user;
                        doPostLogin();
                        break;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void ReportLogInError(string errorText)
        {
            if (_loginPage != null)
            {
                _loginPage.LoginErrorDisplay(errorText);
            }
            else
            {
                Dispatcher.BeginInvoke(new Action(() => MessageBox.Show(this, errorText, StringExt.GetStringFromResource("LogIn"))));
            }
        }

        #endregion Log in / log out / store

        #region Helpers

        /// <summary>
        /// Shows a list of messages (such as the errors of an import) in one dialog.
        /// </summary>
        private void ShowMessageDialog(string title, List<string> errors)
        {
            if (errors == null || errors.Count == 0)
            {
                return;
            }
            Dispatcher.Invoke(new Action(() =>
            {
                MessageBox.Show(this, string.Join(Environment.NewLine, errors), title, MessageBoxButton.OK, MessageBoxImage.Warning);
            }));
        }

        /// <summary>
        /// Refreshes, on the UI thread, each cabinet the last action changed in every tree view,
        /// then the node the action started from.
        /// </summary>
        private void RefreshActiveNode(DocModelBase node, List<long> cabinetIDs)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (long cabinetID in cabinetIDs)
                {
                    RefreshCabinetInAllTreeViews(cabinetID);
                }
                if (node != null)
                {
                    aldenoCommands.RefreshItem.Execute(node, this);
                }
            }));
        }

        #endregion Helpers
    }
}
