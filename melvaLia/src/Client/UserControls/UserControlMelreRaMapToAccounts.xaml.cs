/*
 * Loads the drawers handed to LoadDrawers, together with their profile data and the full attribute
 * list, on a background thread, then lets the user map each selected drawer's melrera folder to a
 * folder reachable from the current MelreRa account. Matching uses the chosen attribute's value
 * from each drawer's profile, read either as a folder name or as a guest user login whose folder
 * permissions give the candidates. When more than one candidate is found, the mapping thread
 * blocks on a modal pick dialog run through the dispatcher. Failures build up in errors, progress
 * is pushed to the UI thread, and the result summary is shown before Close is raised. The cancel
 * flag is shared between the UI and worker threads under lockObject.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Infragistics.Windows.DataPresenter;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaMapToAccounts : UserControl, INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Set to true by a pick dialog when the user skips a drawer, and reset before each drawer;
        /// when it is true, the loop does not add a "no drawer found" line after a null match.
        /// </summary>
        private bool                                        skippedMapping;
        /// <summary>
        /// Backing field for MapDrawersCanceled; written by the Cancel button and by the Stop
        /// choice in a pick dialog, read by the mapping thread.
        /// </summary>
        private bool                                        mapDrawersCanceled;
        /// <summary>
        /// One line per drawer that was not mapped, with its reason; written from the worker thread
        /// and from dialog callbacks, then passed to ProcessMappingResult.
        /// </summary>
        private StringBuilder               errors = new StringBuilder();
        private readonly object                             lockObject = new object();
        /// <summary>
        /// Load failures from GetProfiles and LoadAttributes; a non-empty list makes
        /// PostLoadDataSetup show them and close the control.
        /// </summary>
        private List<string>                                errorMessages;
        /// <summary>
        /// Key shared by every MelreRaClientInterface call here. MelreRaErrors is queried
        /// with the same key to read the failure of the last call.
        /// </summary>
        private string                                      errorId = Guid.NewGuid().ToString();

        /// <summary>
        /// Animated image shown only while progress is indeterminate (progress below zero).
        /// </summary>
        private GifImage                                    waitImage;

        /// <summary>
        /// The list given to LoadDrawers; it supplies the doc IDs for GetProfiles and one grid row
        /// per drawer.
        /// </summary>
        private List<AldenoDrawerModel>                        drawers;
        /// <summary>
        /// Rows bound to the grid; changed only on the UI thread, since the worker adds rows
        /// through Dispatcher.Invoke.
        /// </summary>
        private ObservableCollection<AldenoMelreRaDrawersToMapView> drawerViews;
        /// <summary>
        /// Copied from the radio button on the UI thread before the worker starts, so the worker
        /// never reads the control.
        /// </summary>
        private bool                                        mapByGuestUser;
        private bool skipMappedDrawers;
        private bool allSelected;
        private List<AldenoAttribute> allAttributes;
        #endregion

        #region Events

        /// <summary>
        /// Raised by CloseDisplay after a load error, after the mapping summary, after a setup
        /// failure, or from the Close button.
        /// </summary>
        public event Action                             Close;

        #endregion

        #region Constructors

        public UserControlMelreRaMapToAccounts()
        {
            InitializeComponent();
            
            errorMessages = new List<string>();
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);

            drawerViews = new ObservableCollection<AldenoMelreRaDrawersToMapView>();
            // drawerViews must already exist because the setter walks it; at this point it is
            // empty, so only the flag and the change notice take effect.
            AllSelected = true;
            SkipMappedDrawers = true;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Each time the control is shown again, the map button that LockControls disabled is
        /// re-enabled and any old message is cleared.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                this.btnMapDrawers.IsEnabled = true;
                ClearMessage();
            }
        }

        /// <summary>
        /// DataContext is set to the control itself so that XAML bindings to its properties, such
        /// as AllSelected and SkipMappedDrawers, resolve.
        /// </summary>
        private void xamDataGridDrawers_Loaded(object sender, RoutedEventArgs e)
        {
            xamDataGridDrawers.DataSource = drawerViews;
            DataContext = this;
        }

        #endregion

        #region Properties

        private bool MapDrawersTerminated { get ; set ; }

        public bool SkipMappedDrawers
        {
            get
            {
                return skipMappedDrawers;
            }
            set
            {
                skipMappedDrawers = value;
                Changed("SkipMappedDrawers");
            }
        }
        
        /// <summary>
        /// The setter pushes the value onto every row that exists now; rows added later are not
        /// touched by it.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return allSelected;
            }
            set
            {
                allSelected = value;
                Changed("AllSelected");
                foreach (AldenoMelreRaDrawersToMapView view in drawerViews)
                {
                    view.IsSelected = value;
                }
            }
        }

        public List<AldenoAttribute> AllAttributes
        {
            get
            {
                return allAttributes;
            }
            set
            {
                allAttributes = value;
            }
        }
        
        /// <summary>
        /// The attribute whose value is read from each drawer's profile; the placeholder with
        /// AttributeID -1 means none was picked.
        /// </summary>
        public AldenoAttribute SelectedAttribute { get ; set ; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Locked because the UI thread writes it while the mapping thread polls it.
        /// </summary>
        public bool MapDrawersCanceled
        {
            get
            {
                bool canceled = false;
                lock (lockObject)
                {
                    canceled = mapDrawersCanceled;
                }
                return canceled;
            }
            private set
            {
                lock (lockObject)
                {
                    mapDrawersCanceled = value;
                }
            }
        }

        /// <summary>
        /// Entry point: replaces the drawer list and starts an asynchronous reload.
        /// </summary>
        public void LoadDrawers(List<AldenoDrawerModel> drawers)
        {
            this.drawers = drawers;
            LoadData();
        }

        #endregion

        #region Private Methods

        #region Load Data
        
        private void LoadData()
        {
            // Progress -1 gives an indeterminate wait with no bar and no cancel button.
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlMelreRaLoadingDrawerData"), true);

            drawerViews.Clear();

            // The loading runs off the UI thread; PostLoadDataSetup is then invoked synchronously
            // on the dispatcher once data and attributes are loaded.
            Thread thread = new Thread(delegate()
                {
                    Thread_LoadData();
                    this.Dispatcher.Invoke(new Action(PostLoadDataSetup));
                });

            thread.Start();
        }

        private void Thread_LoadData()
        {
            List<AldenoProfile> profiles = GetProfiles();
            // On a profile failure it returns with no rows and no attributes; GetProfiles has
            // already queued an error, so PostLoadDataSetup reports it and closes.
            if (profiles == null)
            {
                return;
            }

            foreach (AldenoDrawerModel drawer in drawers)
            {
                AldenoMelreRaDrawersToMapView drawerView = new AldenoMelreRaDrawersToMapView()
                {
                    DrawerID = drawer.DocID,
                    DrawerName = drawer.DisplayName,
                    Drawer = drawer
                };

                // Profiles are matched by DocID; a drawer with no profile keeps a null Profile,
                // which GetSelectedAttributeValue later reports as missing the attribute.
                AldenoProfile profile = profiles.Find(p => p.DocID == drawer.DocID);
                if (profile != null)
                {
                    drawerView.Profile = profile;
                }

                // Each row is added on the UI thread because the collection is bound to the grid.
                this.Dispatcher.Invoke(new Action(()=>
                    {
                        drawerViews.Add(drawerView);
                    }));
            }

            LoadAttributes();
        }

        private void PostLoadDataSetup()
        {
            // On success, index 0 is the "select an attribute" placeholder that LoadAttributes
            // inserted.
            cboAttributes.ItemsSource = AllAttributes;
            cboAttributes.SelectedIndex = 0;

            SetWaitDialogStatus(string.Empty, false);

            // Any load error ends the session: the messages are shown, the list is cleared for the
            // next load, and the host is told to close.
            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                errorMessages.Clear();
                CloseDisplay();
            }
        }

        #endregion
        
        #region Progress dialog

        private void SetWaitDialogStatus(string statusText, bool show)
        {
            SetWaitDialogStatus(statusText, -1, show);
        }

        /// <summary>
        /// Below zero shows the animation and hides the bar and cancel button; zero or more shows
        /// the bar and cancel button. A value above 100, for example 150, sets the bar to 0.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            waitImage.Visibility = (progress < 0) ? Visibility.Visible : Visibility.Collapsed;
            txtWaitStatus.Text = statusText;
            pgbWaitStatus.Visibility = (progress >= 0) ? Visibility.Visible : Visibility.Collapsed;
            pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;
            btnWaitCancel.Visibility = (progress >= 0) ? Visibility.Visible : Visibility.Collapsed;
            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Red text marks validation or server errors; black text is used otherwise.
        /// </summary>
        private void ShowMessage(string message, bool isErrorMessage)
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
            txtMessage.Text = "";
            txtMessage.Visibility = Visibility.Collapsed;
        }

        private void ShowErrorDialog()
        {
            StringBuilder sb = new StringBuilder();
            // A resource header followed by one tab-indented line per load error.
            sb.Append(StringExt.GetStringFromResource("MapDrawersToAccountsErrorsoccurred"));

            foreach(string errorMessage in errorMessages)
            {
                sb.AppendFormat("\t- {0}\n", errorMessage);
            }

            WindowExceptionViewer.Show(Application.Current.MainWindow,
                                       sb.ToString(),
                                       StringExt.GetStringFromResource("MappedMelreRaAccountsTitle"));
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CloseDisplay();
        }
        
        #region Map Drawer

        /// <summary>
        /// The placeholder attribute is checked first, then at least one row must be selected;
        /// either failure shows an inline message and no thread starts.
        /// </summary>
        private void MapDrawers_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedAttribute.AttributeID == -1)
            {
                ShowMessage(StringExt.GetStringFromResource("MapDrawersToAccountsSelectAMapping"), true);
                return;
            }

            if (SelectedDrawersCount() == 0)
            {
                ShowMessage(StringExt.GetStringFromResource("MapDrawersToAccountsSelectADrawer"), true);
                return;
            }

            MapDrawers();
        }

        private void MapDrawers()
        {
            // The flag is reset for the new run; the button stays disabled until the control
            // becomes visible again.
            mapDrawersCanceled = false;
            
            LockControls();

            mapByGuestUser = radGuestUser.IsChecked.GetValueOrDefault();
            // Starts the bar at 0 with a cancel button, labelled with the number of selected
            // drawers.
            SetWaitDialogStatus(string.Format(StringExt.GetStringFromResource("UserControlMelreRaMappingDrawers"), SelectedDrawersCount()), 0, true);
            
            Thread thread = new Thread(Thread_MapDrawers);
            thread.Start();
        }

        private void LockControls()
        {
            btnMapDrawers.IsEnabled = false;
        }

        private void Thread_MapDrawers()
        {
            long mapCount = 0;
            long mapped = 0;
            // Captured once and used as the denominator for progress.
            long selectedCount = SelectedDrawersCount();
            errorMessages.Clear();

            // Account drawers are loaded before any mapping; on failure the error stored under
            // errorId is shown by ProcessSetupResult, and no drawer is processed.
            MelreRaClientInterface.LoadAccountDrawers(errorId);
            if (MelreRaErrors.HasError(errorId))
            {
                Dispatcher.BeginInvoke(new Action(ProcessSetupResult));
                return;
            }

            foreach (AldenoMelreRaDrawersToMapView drawerView in drawerViews)
            {
                skippedMapping = false;

                // Short-circuit order: unselected rows are passed over silently, a missing edit
                // permission logs and skips, and CreateMelreRaFolder runs only for drawers that
                // passed the permission check.
                if (drawerView.IsSelected
                    && HasPermissionsToMap(drawerView.Drawer)
                    && CreateMelreRaFolder(drawerView.Drawer))
                {
                    // Runs after CreateMelreRaFolder because DrawerIsAlreadyMapped reads the
                    // drawer's melrera folder.
                    if (SkipMappedDrawers && DrawerIsAlreadyMapped(drawerView.Drawer))
                    {
                        AddDrawerIsAlreadyMappedMessage(drawerView.Drawer.DisplayName);
                        continue;
                    }

                    // A missing or blank value has already been logged by
                    // GetSelectedAttributeValue, so the drawer is skipped here.
                    string attributeValue = GetSelectedAttributeValue(drawerView.Profile, drawerView.Drawer.DisplayName);
                    if (string.IsNullOrEmpty(attributeValue))
                    {
                        continue;
                    }

                    SdFolder drawerToMap = null;
                    
                    // Guest mode treats the value as a login; otherwise it is a folder name. It is
                    // lowercased and trimmed to match the comparisons in GetDrawerToMap.
                    if (mapByGuestUser)
                    {
                        drawerToMap = GetDrawerToMap(drawerView.Drawer.DisplayName, attributeValue.ToLower().Trim());
                    }
                    else
                    {
                        drawerToMap = GetDrawerToMap(attributeValue.ToLower().Trim());
                    }

                    // A null result can mean no match, a skip chosen in a dialog, or Stop; Stop
                    // ends the loop, and a skip has already logged its own line.
                    if (drawerToMap == null)
                    {
                        if (mapDrawersCanceled)
                        {
                            break;
                        }
                        if (!skippedMapping)
                        {
                            errors.AppendLine(string.Format("{0} -- No drawer was found with the specified attribute value", drawerView.Drawer.DisplayName));
                        }
                        continue;
                    }

                    // mapped counts only saves that succeeded, while mapCount below counts every
                    // drawer that reached the save.
                    if (MapMelreRaFolder(drawerView.Drawer, drawerToMap))
                    {
                        mapped++;
                    }
                    
                    this.Dispatcher.Invoke(new Action(()=>
                    {
                        string statusText = string.Format(StringExt.GetStringFromResource("UserControlMelreRaMappingDrawers"), selectedCount);
                        // For example, with 4 selected and a third drawer saved, Math.Round(3 /
                        // 4.0 * 100) gives 75. Skipped drawers never advance the bar.
                        SetWaitDialogStatus(statusText, (int)Math.Round(((double)++mapCount / (double)selectedCount) * 100), true);
                    }));
                    // Cancellation is checked after each saved drawer, so the current drawer
                    // always finishes first.
                    if (MapDrawersCanceled)
                    {
                        break;
                    }
                }
            }

            // BeginInvoke lets the worker thread end without waiting for the summary dialog.
            Dispatcher.BeginInvoke(new Action<long,StringBuilder>(ProcessMappingResult), mapped, errors);
        }
                
        private void AddDrawerIsAlreadyMappedMessage(string drawerName)
        {
            errors.AppendLine(string.Format("{0} -- Is already mapped", drawerName));
        }

        /// <summary>
        /// Mapping requires edit permission; missing permission data counts as no permission and is
        /// logged under the drawer's name.
        /// </summary>
        private bool HasPermissionsToMap(AldenoDrawerModel decorator)
        {
            IDocPermissions docPermissions = decorator;
            if (docPermissions == null || docPermissions.Permissions == null || !docPermissions.Permissions.UserCanEdit)
            {
                errors.AppendLine(string.Format("{0} -- {1}", decorator.DisplayName, StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToMap")));
                return false;
            }
            return true;
        }
        /// <summary>
        /// Creates the melrera folder only when missing; an existing folder counts as
        /// success.
        /// </summary>
        private bool CreateMelreRaFolder(AldenoDrawerModel decorator)
        {
            // On a failed creation, a resource-formatted line with the drawer name and the reason
            // is logged, and the drawer is skipped.
            if (!decorator.HasMelreRaFolder)
            {
                bool created = decorator.CreateMelreRaFolder();
                if (!created)
                {
                    errors.AppendLine(string.Format(StringExt.GetStringFromResource("UserControlMelreRaMapMelreRaFolderError"), decorator.DisplayName, StringExt.GetStringFromResource("MelreRaFolderUnableToAdd2")));
                }

                return created;
            }
            return true;
        }


        /// <summary>
        /// There are three outcomes: no profile or no such attribute logs and returns null; a blank
        /// value logs and returns that blank; otherwise the value is returned for matching.
        /// </summary>
        private string GetSelectedAttributeValue(AldenoProfile profile, string drawerName)
        {
            AldenoAttribute foundAttribute = (profile == null) ? null : profile.Attributes.Find(c => c.AttributeID == SelectedAttribute.AttributeID);
            if (foundAttribute != null)
            {
                if (string.IsNullOrEmpty(foundAttribute.Value))
                {
                    errors.AppendLine(string.Format("{0} -- Attribute value is blank", drawerName));
                }
                return foundAttribute.Value;
            }

            errors.AppendLine(string.Format("{0} -- {1}", drawerName, string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToMapDrawerDoesNotHaveAttribute"), SelectedAttribute.DisplayName)));
            return null;
        }

        /// <summary>
        /// A drawer counts as mapped when its melrera folder already holds a non-empty
        /// MappedAccountUid.
        /// </summary>
        private bool DrawerIsAlreadyMapped(AldenoDrawerModel drawer)
        {
            if (!string.IsNullOrEmpty(drawer.GetMelreRaFolder().MappedAccountUid))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Folder names are compared after lowercasing and trimming; zero matches return null, one
        /// is used directly, and several open the pick dialog with no login label.
        /// </summary>
        private SdFolder GetDrawerToMap(string drawerName)
        {
            List<SdFolder> matchingDrawers = new List<SdFolder>();
            foreach (SdFolder folder in AldenoUser.Current.MelreRaAccountData.AccessableDrawers)
            {
                if (folder.name.ToLower().Trim() == drawerName)
                {
                    matchingDrawers.Add(folder);
                }
            }

            if (matchingDrawers.Count == 0)
            {
                return null;
            }
            if (matchingDrawers.Count == 1)
            {
                return matchingDrawers[0];
            }

            return GetSelectedDrawer(matchingDrawers, string.Empty, drawerName); // Had more than one match
        }

        /// <summary>
        /// Guest mode: find guest users whose login matches, narrow them to one (by dialog if
        /// needed), then collect the account drawers that user has folder permissions for.
        /// </summary>
        private SdFolder GetDrawerToMap(string drawerName, string login)
        {
            SdGuestUserView match = null;
            List<SdGuestUserView> matches = new List<SdGuestUserView>();
            List<SdFolder> guestUserDrawers = new List<SdFolder>();

            // Every call fetches the account's guest users again, once per drawer mapped in this
            // mode; on failure the error text for errorId is shown inline and null is returned.
            List<SdGuestUser> guestUsers = MelreRaClientInterface.GetGuestUsersByAccount(errorId);
            if (guestUsers == null)
            {
                this.Dispatcher.Invoke(new Action(() => ShowMessage(MelreRaErrors.Error(errorId), true)));
                return null;
            }

            foreach (SdGuestUser guestUser in guestUsers)
            {
                // Only the stored login is lowercased here; the caller has already lowercased and
                // trimmed the value.
                if (guestUser.sdGuestUserInfo.login.ToLower() == login)
                {
                    matches.Add(new SdGuestUserView()
                    {
                        LoginId = guestUser.loginID,
                        Login = guestUser.sdGuestUserInfo.login,
                        FullName = guestUser.sdGuestUserInfo.fullName,
                        CompanyName = guestUser.sdGuestUserInfo.companyName,
                        PhoneNumber = guestUser.sdGuestUserInfo.phoneNumber
                    });
                }
            }

            // When no guest user has that login, a formatted line naming the login is logged.
            if (matches.Count == 0)
            {
                errors.AppendLine(string.Format(StringExt.GetStringFromResource("UserControlMelreRaMapMelreRaFolderError"), drawerName, string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToMapDoesNotExist"), login)));
                return null;
            }
            if (matches.Count == 1)
            {
                match = matches[0];
            }
            else
            {
                match = GetSelectedGuestUser(matches, login, drawerName);
            }

            if (match == null)
            {
                return null;
            }

            // The full user record is fetched by login ID to read its folder permissions.
            SdGuestUser selectedUser = MelreRaClientInterface.GetGuestUserByLoginId(errorId, match.LoginId);
            if (selectedUser == null)
            {
                this.Dispatcher.Invoke(new Action(() => ShowMessage(MelreRaErrors.Error(errorId), true)));
                return null;
            }

            // The result holds the account's drawers whose id appears in the user's permissions.
            foreach (SdFolderPermission permission in selectedUser.sdFolderPermissions)
            {
                foreach (SdFolder folder in AldenoUser.Current.MelreRaAccountData.AccessableDrawers)
                {
                    if (permission.folderID == folder.id)
                    {
                        guestUserDrawers.Add(folder);
                    }
                }
            }

            // A user with no permitted account drawer yields null with no message logged here.
            if (guestUserDrawers.Count == 0)
            {
                return null;
            }

            if (guestUserDrawers.Count == 1)
            {
                return guestUserDrawers[0];
            }

            // With several permitted drawers, the dialog is labelled with the user's display login
            // from ContructGuestUserLogin.
            return GetSelectedDrawer(guestUserDrawers, ContructGuestUserLogin(selectedUser), drawerName);
        }

        /// <summary>
        /// For example, full name "Ann Lee" with login "alee" gives "Ann Lee (alee)"; an empty full
        /// name gives just "alee".
        /// </summary>
        private string ContructGuestUserLogin(SdGuestUser guestUser)
        {
            if (!string.IsNullOrEmpty(guestUser.sdGuestUserInfo.fullName))
            {
                return string.Format("{0} ({1})", guestUser.sdGuestUserInfo.fullName, guestUser.sdGuestUserInfo.login);
            }
            return guestUser.sdGuestUserInfo.login;
        }

        private SdGuestUserView GetSelectedGuestUser(List<SdGuestUserView> matchingGuestUsers, string login, string drawerName)
        {
            SdGuestUserView selectedGuestUser = null;
            // Runs on the UI thread while the worker blocks on Invoke until the dialog closes.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                UserControlMelreRaSelectGuestUser userControl = new UserControlMelreRaSelectGuestUser(matchingGuestUsers, drawerName, false);
                bool? result = new WindowModalDialog(userControl)
                {
                    SizeToContent = SizeToContent.Height,
                    Width = 540,
                    ResizeMode = ResizeMode.NoResize
                }.ShowDialog(Application.Current.MainWindow);

                // If it is not confirmed, Stop cancels the whole run; any other dismissal skips
                // only this drawer and logs it.
                if (result.Value)
                {
                    selectedGuestUser = userControl.SelectedGuestUserView;
                }
                else
                {
                    if (userControl.Stop)
                    {
                        MapDrawersCanceled = true;
                    }
                    else
                    {
                        skippedMapping = true;
                        errors.AppendLine(string.Format("{0} -- Skipped mapping", drawerName));
                    }
                }
            }));

            // Non-null only when the user confirmed a choice.
            return selectedGuestUser;
        }

        private SdFolder GetSelectedDrawer(List<SdFolder> guestUserDrawers, string login, string drawerName)
        {
            SdFolder drawer = null;
            // Same blocking pattern as GetSelectedGuestUser: the worker waits on the UI thread's
            // modal dialog.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                UserControlMelreRaSelectDrawer userControl = new UserControlMelreRaSelectDrawer(guestUserDrawers, login);
                bool? result = new WindowModalDialog(userControl)
                {
                    SizeToContent = SizeToContent.Height,
                    Width = 400,
                    ResizeMode = ResizeMode.NoResize
                }.ShowDialog(Application.Current.MainWindow);

                // A confirmed choice returns that folder; otherwise Stop sets the shared cancel
                // flag, and any other dismissal marks a skip and logs it.
                if (result.Value)
                {
                    drawer = userControl.SelectedDrawer;
                }
                else
                {
                    if (userControl.Stop)
                    {
                        MapDrawersCanceled = true;
                    }
                    else
                    {
                        skippedMapping = true;
                        errors.AppendLine(string.Format("{0} -- Skipped mapping", drawerName));
                    }
                }
            }));

            return drawer;
        }

        /// <summary>
        /// Builds a new folder model over the existing melrera folder, carrying the chosen
        /// folder and the admin account uid from user settings. A failed save is logged and counts
        /// as not mapped.
        /// </summary>
        private bool MapMelreRaFolder(AldenoDrawerModel drawerModel, SdFolder drawer)
        {
            // The wrapped melrera folder is known to exist, because CreateMelreRaFolder ran
            // earlier in the loop for this drawer.
            AldenoMelreRaFolderModel melreRa = new AldenoMelreRaFolderModel(drawerModel.GetMelreRaFolder(), null, true)
            {
                MappedFolderId = drawer.id,
                MappedFolderName = drawer.name,
                MappedAccountUid = UserSettings.Instance.MelreRaAdminAccountUid
            };

            bool mapped = melreRa.SaveNewMapping();
            if (!mapped)
            {
                errors.AppendLine(string.Format(StringExt.GetStringFromResource("UserControlMelreRaMapMelreRaFolderError"), drawerModel.DisplayName, string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToMap"), drawer.name)));
            }

            return mapped;
        }

        /// <summary>
        /// The text is built by inserting at index 0 in reverse order, so it reads: count line,
        /// then the not-mapped header and error lines, then the stopped notice.
        /// </summary>
        private void ProcessMappingResult(long mappedCount, StringBuilder sErrors)
        {
            StringBuilder moreInfo = new StringBuilder();

            SetWaitDialogStatus(string.Empty, false);
            ClearMessage();

            if (MapDrawersTerminated || MapDrawersCanceled)
            {
                moreInfo.Insert(0, StringExt.GetStringFromResource("UserControlMelreRaMapDrawersProcessStopped"));
                moreInfo.Insert(0, Environment.NewLine);
            }

            if (sErrors.Length > 0)
            {
                moreInfo.Insert(0, sErrors.ToString());
                moreInfo.Insert(0, Environment.NewLine);
                moreInfo.Insert(0, StringExt.GetStringFromResource("UserControlMelreRaFolderNotMapped"));
                moreInfo.Insert(0, Environment.NewLine);
            }

            moreInfo.Insert(0, Environment.NewLine);
            // The count line is formatted with the mapped count and a fresh count of selected
            // rows, for example 3 and 5.
            moreInfo.Insert(0, string.Format(StringExt.GetStringFromResource("UserControlMelreRaCountOfDrawersMapped"), mappedCount, SelectedDrawersCount()));
            WindowExceptionViewer.Show(Application.Current.MainWindow,
                           moreInfo.ToString(),
                           StringExt.GetStringFromResource("MappedMelreRaAccountsTitle"));
            CloseDisplay();
        }

        /// <summary>
        /// Shown when loading account drawers fails; the text is the stored error for errorId.
        /// </summary>
        private void ProcessSetupResult()
        {
            SetWaitDialogStatus(string.Empty, false);
            WindowExceptionViewer.Show(Application.Current.MainWindow, 
                                       MelreRaErrors.Error(errorId), 
                                       StringExt.GetStringFromResource("MappedMelreRaAccountsTitle"));
            CloseDisplay();
        }


        #endregion

        /// <summary>
        /// With no subscriber attached, closing does nothing.
        /// </summary>
        private void CloseDisplay()
        {
            if (Close != null)
            {
                Close();
            }
        }

        /// <summary>
        /// Called from both the UI and the worker thread; it counts the rows whose IsSelected is
        /// true.
        /// </summary>
        private long SelectedDrawersCount()
        {
            long count = 0;
            foreach (AldenoMelreRaDrawersToMapView view in drawerViews)
            {
                if (view.IsSelected)
                {
                    count++;
                }
            }
            return count;
        }

        #region Server calls

        /// <summary>
        /// One batch server call covers the doc IDs of every drawer; a successful call returns its
        /// result directly, even if that is null.
        /// </summary>
        private List<AldenoProfile> GetProfiles()
        {
            List<long> docIds = new List<long>();
            foreach (AldenoDrawerModel model in drawers)
            {
                docIds.Add(model.DocID);
            }

            using (ServerTasksClient serverTask = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Each exception path is logged or passed to the server error handler and then
                    // falls through to queue the load error and return null.
                    return serverTask.DocGetProfileDataList(docIds);
                }
                catch (System.ServiceModel.EndpointNotFoundException err)
                {
                    DebugLogger.WriteExceptionWithComments(err, "Failed to talk to server in UserControlMelreRaMapToAccounts.GetProfile()");
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> err)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(err.Detail);
                }
                catch (Exception err)
                {
                    DebugLogger.WriteExceptionWithComments(err, "General exception occurred in UserControlMelreRaMapToAccounts.GetProfile()");
                }
                finally
                {
                    // The client is closed or aborted whether or not the call succeeded.
                    serverTask.CloseOrAbortQuietly();
                }
            }
            errorMessages.Add(StringExt.GetStringFromResource("NewMelreRaAccountsErrorLoadingProfiles"));
            return null;
        }

        private void LoadAttributes()
        {
            bool success = false;
            AldenoAttribute[] attributes = null;

            using (ServerTasksClient serverTask = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    attributes = serverTask.DocGetAllAttributes();
                    success = true;
                }
                catch (System.ServiceModel.EndpointNotFoundException err)
                {
                    DebugLogger.WriteExceptionWithComments(err, "Failed to talk to server in UserControlMelreRaMapToAccounts.LoadAttributes()");
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> err)
                {
                    weldeRel.Util.AldenoUtil.RunServerErrorHandler(err.Detail);
                }
                catch (Exception err)
                {
                    DebugLogger.WriteExceptionWithComments(err, "General exception occurred in UserControlMelreRaMapToAccounts.LoadAttributes()");
                }
                finally
                {
                    serverTask.CloseOrAbortQuietly();
                }
            }

            // An exception or a null array both count as failure and queue a load error.
            if (!success || attributes == null)
            {
                errorMessages.Add(StringExt.GetStringFromResource("MapDrawersToAccountsErrorLoadingAttributes"));
                return;
            }

            List<AldenoAttribute> allAttributes = new List<AldenoAttribute>(attributes);
            // The placeholder with AttributeID -1 at index 0 is what MapDrawers_Click rejects and
            // what PostLoadDataSetup selects first.
            allAttributes.Insert(0, new AldenoAttribute() { AttributeID = -1, DisplayName = StringExt.GetStringFromResource("MapDrawersToAccountsSelectAnAttribute") });

            AllAttributes = allAttributes;
        }

        #endregion

        #endregion

        #region Events

        /// <summary>
        /// The cancel button is visible only while the progress bar is shown; the worker reads the
        /// flag after its current drawer.
        /// </summary>
        private void btnMappingDrawersCancel_Click(object sender, RoutedEventArgs e)
        {
            MapDrawersCanceled = true;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the bound properties; with no subscribers nothing happens.
        /// </summary>
        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }

        }
        #endregion
    }
}
