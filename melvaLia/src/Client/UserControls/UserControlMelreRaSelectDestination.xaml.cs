/*
 * Lets the user pick a destination drawer, searching either by guest user login or by drawer name.
 * Each search does its slow calls on a new background thread and passes results back to the UI
 * thread with Dispatcher.BeginInvoke, where they go into searchResults, the grid's data source.
 * Client calls record failures under errorId, and the UI-side handlers check that key before
 * showing results or an error. The wait panel is shown when a search starts and hidden by the
 * handler that finishes it. Selecting a grid row sets SelectedDestination and raises
 * DestinationSelected; the cancel button raises Cancel.
 */
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaSelectDestination : UserControl
    {
        GifImage waitImage = null;
        /// <summary>
        /// Set as the grid's DataSource in the constructor, so changes show in the grid at once;
        /// rows found on worker threads are added through the Dispatcher.
        /// </summary>
        public ObservableCollection<MelreRaSearchResultView> searchResults = new ObservableCollection<MelreRaSearchResultView>();

        /// <summary>
        /// A key unique to this instance, passed to each MelreRaClientInterface call and later to
        /// MelreRaErrors.HasError and Error to read back failures from those calls.
        /// </summary>
        string errorId = Guid.NewGuid().ToString();

        public UserControlMelreRaSelectDestination()
        {
            InitializeComponent();

            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);

            xamDataGrid.DataSource = searchResults;
        }

        public event Action DestinationSelected;
        public event Action Cancel;

        public MelreRaSearchResultView SelectedDestination { get; private set; }

        /// <summary>
        /// Each time the control becomes visible, messages, results and the search box are reset.
        /// Focus is queued at Background priority so it runs after the work already waiting on the
        /// dispatcher.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                ClearMessages();

                searchResults.Clear();

                tbxSearch.Text = string.Empty;

                this.Dispatcher.BeginInvoke(new Action(() => {
                    tbxSearch.Focus();
                }), DispatcherPriority.Background);                
            }
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // A null IsChecked counts as false, which leads to the drawer-name search.
            if (radGuestUser.IsChecked.GetValueOrDefault())
            {
                SearchByGuestUserLogin();
            }
            else
            {
                SearchByDrawerName();
            }
        }

        private void SearchByGuestUserLogin()
        {
            SetWaitDialogStatus("Searching drawers by guest user login...", true);

            ClearMessages();

            searchResults.Clear();

            // Trimmed and lowercased once here, before the thread captures it; an empty string
            // matches every guest user.
            string searchText = tbxSearch.Text.Trim().ToLower();

            var matchingGuestUsers = new List<SdGuestUserView>();

            Thread thrd = new Thread(() =>
            {
                // A null result adds no users, but the empty list is still dispatched so
                // ProcessGuestSearchResult can check errorId and hide the wait panel. Example:
                // text "ab" against logins "Abe" and "Bob" keeps only "Abe".
                var accountGuestUsers = MelreRaClientInterface.GetGuestUsersByAccount(errorId);
                if(accountGuestUsers != null)
                {
                    foreach(var accountGuestUser in accountGuestUsers)
                    {
                        if((searchText == string.Empty) || accountGuestUser.sdGuestUserInfo.login.ToLower().Contains(searchText))
                        {
                            matchingGuestUsers.Add(new SdGuestUserView()
                            {
                                LoginId = accountGuestUser.loginID,
                                Login = accountGuestUser.sdGuestUserInfo.login,
                                FullName = accountGuestUser.sdGuestUserInfo.fullName,
                                CompanyName = accountGuestUser.sdGuestUserInfo.companyName,
                                PhoneNumber = accountGuestUser.sdGuestUserInfo.phoneNumber
                            });
                        }
                    }
                }
                
                this.Dispatcher.BeginInvoke(new Action<List<SdGuestUserView>>(ProcessGuestSearchResult), matchingGuestUsers);
            });

            thrd.Start();
        }

        /// <summary>
        /// Runs on the UI thread. Every early return goes through ProcessResult, which shows any
        /// recorded error and hides the wait panel.
        /// </summary>
        private void ProcessGuestSearchResult(List<SdGuestUserView> filteredGuestUsers)
        {
            if (MelreRaErrors.HasError(errorId))
            {
                ProcessResult();
                return;
            }
            SdGuestUserView selectedGuestUser = null;

            if (filteredGuestUsers.Count == 0)
            {
                ProcessResult();
                return;
            }
            // One match is used automatically; several open a modal chooser, and cancelling it
            // leaves selectedGuestUser null.
            if(filteredGuestUsers.Count == 1)
            {
                selectedGuestUser = filteredGuestUsers[0];
            }
            else
            {
                selectedGuestUser = GetSelectedGuestUser(filteredGuestUsers);
            }

            if(selectedGuestUser == null)
            {
                ProcessResult();
                return;
            }

            // A second worker loads drawers and permissions, then matches each of the guest user's
            // folder permissions to an accessible drawer by folder id.
            Thread thrd = new Thread(() => {
                MelreRaClientInterface.LoadAccountDrawers(errorId);
                MelreRaClientInterface.LoadAccountPermissions(errorId);

                var guestUserClassInstance = MelreRaClientInterface.GetGuestUserByLoginId(errorId, selectedGuestUser.LoginId);
                if (guestUserClassInstance != null)
                {
                    foreach (var drawerLoginPermission in guestUserClassInstance.sdFolderPermissions)
                    {
                        foreach (var drawerClassInstance in weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AccessableDrawers)
                        {
                            if (drawerLoginPermission.folderID == drawerClassInstance.id)
                            {
                                // Each match is queued to the UI thread because searchResults
                                // feeds the grid.
                                this.Dispatcher.BeginInvoke(new Action(() =>
                                {
                                    searchResults.Add(new MelreRaSearchResultView(drawerClassInstance));
                                }));
                                // Stops after the first drawer with a matching id, so each
                                // permission adds at most one row.
                                break;
                            }
                        }
                    }
                }

                // Queued after every add above at the same priority, so ProcessResult runs once
                // all rows are in the grid.
                this.Dispatcher.BeginInvoke(new Action(() =>{
                    ProcessResult();
                }));
            });

            thrd.Start();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the dialog on the UI thread and waits for it to close. The dialog
        /// is 540 wide, sized to content in height, and cannot be resized. Returns null unless the
        /// dialog is confirmed.
        /// </summary>
        private SdGuestUserView GetSelectedGuestUser(List<SdGuestUserView> matchingGuestUsers)
        {
            SdGuestUserView selectedGuestUser = null;

            Application.Current.Dispatcher.Invoke(new Action(() => 
            {
                UserControlMelreRaSelectGuestUser ucSelectGestUser = new UserControlMelreRaSelectGuestUser(matchingGuestUsers, "", true);
                var wndSelectGestUser = new WindowModalDialog(ucSelectGestUser) { SizeToContent = System.Windows.SizeToContent.Height, Width = 540, ResizeMode = ResizeMode.NoResize };
                bool confirm = wndSelectGestUser.ShowDialog(Application.Current.MainWindow).Value;
                if (confirm)
                    selectedGuestUser = ucSelectGestUser.SelectedGuestUserView;
            }));            

            return selectedGuestUser;
        }

        private void ProcessResult()
        {
            if (MelreRaErrors.HasError(errorId))
            {
                ShowMessage(MelreRaErrors.Error(errorId), true);
            }

            SetWaitDialogStatus(string.Empty, false);
        }


        /// <summary>
        /// Unlike the guest search, the raw text is captured here and trimmed and lowercased inside
        /// the loop, with the same result on each pass. Example: "Tax" becomes "tax" and matches a
        /// drawer named "Client Taxes"; empty text matches every accessible drawer.
        /// </summary>
        private void SearchByDrawerName()
        {
            SetWaitDialogStatus("Searching drawers by name...", true);

            ClearMessages();

            searchResults.Clear();

            var searchText = tbxSearch.Text;

            List<SdFolder> filteredDrawers = new System.Collections.Generic.List<SdFolder>();

            Thread thrd = new Thread(() =>
            {
                MelreRaClientInterface.LoadAccountDrawers(errorId);
                MelreRaClientInterface.LoadAccountPermissions(errorId);
                foreach (var drawerClassInstance in weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AccessableDrawers)
                {
                    searchText = searchText.Trim().ToLower();
                    if ((searchText == string.Empty) || drawerClassInstance.name.ToLower().Contains(searchText))
                    {
                        filteredDrawers.Add(drawerClassInstance);
                    }
                }                

                this.Dispatcher.BeginInvoke(new Action<List<SdFolder>>(ProcessDrawerSearchResult), filteredDrawers);
            });

            thrd.Start();
        }

        /// <summary>
        /// On an error, the message is shown and no rows are added. Otherwise every filtered drawer
        /// becomes a row. The wait panel is hidden in both cases.
        /// </summary>
        private void ProcessDrawerSearchResult(List<SdFolder> drawers)
        {
            if (MelreRaErrors.HasError(errorId))
                ShowMessage(MelreRaErrors.Error(errorId), true);
            else
            {
                foreach (var drawerClassInstance in drawers)
                    searchResults.Add(new MelreRaSearchResultView(drawerClassInstance));
            }

            SetWaitDialogStatus(string.Empty, false);
        }

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            txtWaitStatus.Text = statusText;
            // Collapsed rather than Hidden, so the hidden panel takes no layout space.
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            SelectDestination();
        }

        /// <summary>
        /// Only the first selected record is used. If its DataItem is not a
        /// MelreRaSearchResultView, SelectedDestination becomes null and the event is still raised.
        /// </summary>
        private void SelectDestination()
        {
            if (xamDataGrid.SelectedItems.Records.Count <= 0)
            {
                ShowMessage("UserControlMelreRaSelectDestinationNoneSelected".GetStringFromResource(), true);
            }
            else
            {
                SelectedDestination = (xamDataGrid.SelectedItems.Records[0] as Infragistics.Windows.DataPresenter.DataRecord).DataItem as MelreRaSearchResultView;

                if (DestinationSelected != null)
                    DestinationSelected();
            }
        }

        private void ClearMessages()
        {
            txtMessage.Visibility = Visibility.Collapsed;
            txtMessage.Text = "";
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (Cancel != null)
                Cancel();
        }
                
        private void tbxSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the same search as the search button, chosen by the same radio button.
            if(e.Key == Key.Return)
            {
                if (radGuestUser.IsChecked.GetValueOrDefault())
                {
                    SearchByGuestUserLogin();
                }
                else
                {
                    SearchByDrawerName();
                }
            }
        }

        /// <summary>
        /// Selecting all on focus lets new typing replace the previous search text.
        /// </summary>
        private void tbxSearch_GotFocus(object sender, RoutedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }
        
        private void ShowMessage(string message, bool isErrorMessage)
        {
            txtMessage.Text = message;

            // Errors are shown in red and other messages in black.
            if (isErrorMessage)
                txtMessage.Foreground = Brushes.Red;
            else
                txtMessage.Foreground = Brushes.Black;

            txtMessage.Visibility = Visibility.Visible;
        }
    }
}
