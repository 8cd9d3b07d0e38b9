/*
 * Turns a list of drawers into guest user accounts. Each drawer becomes a grid row whose email,
 * full name, company and phone are filled from a chosen profile attribute. The selected rows are
 * then created on the server and can each get a folder mapped to the new guest. LoadDrawers starts
 * a background thread that fetches profiles and attributes and returns to the UI thread through
 * the Dispatcher; the Create button starts a second thread that creates accounts one at a time,
 * reports progress and ends with a summary. Duplicate emails are tracked in dEmails, which each
 * row's OnEmailChange event keeps current, and ValidateEmails turns that index and a format check
 * into per-row statuses that gate creation. The worker and UI threads share the cancel flag under
 * a lock, along with the counters and result builders that ProcessResult reads once the worker
 * finishes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Infragistics.Windows.Controls;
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
using Infragistics.Windows.DataPresenter;
using System.Text;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.ComponentModel;
using System.ServiceModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.ServiceModel.Security;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaCreateGuestUsers : UserControl
    {
        public UserControlMelreRaCreateGuestUsers()
        {
            // InitializeComponent must run first, because the following lines use named controls
            // such as spnlWaitContent and chkSendEmail.
            InitializeComponent();

            // The counters and error list are set before any load runs, because PostLoadDataSetup
            // reads errorMessages after each background load.
            createdCount = 0;
            errorMessages = new List<string>();

            // This animated bar is the indeterminate indicator that SetWaitDialogStatus shows
            // whenever progress is negative.
            waitImage = new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif"));
            spnlWaitContent.Children.Add(waitImage);

            // The collection must exist before AllSelected is set below, because that setter walks
            // it. It is still empty here, so the setter only stores the value and runs
            // ValidateEmails.
            this.guestUserViews = new ObservableCollection<AldenoMelreRaGuestUserView>();
            chkSendEmail.IsChecked = true;
            CreateAndMapMelreRaFolders = true;
            AllSelected = true;
        }

        /// <summary>
        /// Each time the control becomes visible, the Create button that a creation run disables is
        /// enabled again, the options panel is enabled, and the duplicate index and message line
        /// are reset.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            if (this.IsVisible)
            {
                this.btnCreateAccounts.IsEnabled = true;
                this.dpnlOptions.IsEnabled = true;
                dEmails.Clear();
                ClearMessage();
            }
        }

        /// <summary>
        /// The data source and DataContext are wired on the grid's Loaded event, so bindings to
        /// this control's properties resolve once the grid exists. The checkbox defaults copy the
        /// current user's permissions. The write and delete boxes and columns are disabled when the
        /// user lacks that permission, so the user cannot switch those rights on here.
        /// </summary>
        private void xamDataGridUserAccounts_Loaded(object sender, RoutedEventArgs e)
        {
            this.xamDataGridUserAccounts.DataSource = this.guestUserViews;
            this.DataContext = this;

            chkNotify.IsChecked = AldenoUser.Current.MelreRaAccountData.AccountPermissions.notify;
            chkWrite.IsChecked = chkWrite.IsEnabled = AldenoUser.Current.MelreRaAccountData.AccountPermissions.write;
            chkDelete.IsChecked = chkDelete.IsEnabled = AldenoUser.Current.MelreRaAccountData.AccountPermissions.delete;

            clmWrite.AllowEdit = AldenoUser.Current.MelreRaAccountData.AccountPermissions.write;
            clmDelete.AllowEdit = AldenoUser.Current.MelreRaAccountData.AccountPermissions.delete;
        }

        /// <summary>
        /// Guarded by lockObject because the worker in Thread_CreateAccounts reads it while the
        /// cancel button writes it on the UI thread.
        /// </summary>
        public bool CreateGuestUsersCanceled
        {
            get
            {
                bool canceled = false;
                lock (lockObject)
                {
                    canceled = createGuestUsersCanceled;
                }
                return canceled;
            }
            private set
            {
                lock (lockObject)
                {
                    createGuestUsersCanceled = value;
                }
            }
        }

        /// <summary>
        /// Entry point for the host. It stores the drawers that the background load reads and
        /// starts that load; each call clears and rebuilds the grid rows.
        /// </summary>
        public void LoadDrawers(List<AldenoDrawerModel> drawers)
        {
            this.drawers = drawers;
            LoadData();
        }

        /// <summary>
        /// Shows the wait overlay in its indeterminate, non-cancelable form, empties the rows, then
        /// loads on a new thread so the UI stays responsive. Dispatcher.Invoke runs
        /// PostLoadDataSetup on the UI thread after Thread_LoadData returns.
        /// </summary>
        private void LoadData()
        {
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlMelreRaLoadingDrawerData"), true);
            guestUserViews.Clear();

            Thread thread = new Thread(() =>
            {
                Thread_LoadData();
                this.Dispatcher.Invoke(new Action(PostLoadDataSetup));
            });
            thread.Start();
        }

        /// <summary>
        /// Runs on the worker thread. One server call fetches profiles for all drawers. Each drawer
        /// becomes a row whose write, delete and notify flags start from the current user's
        /// permissions; its profile is the one with the same DocID, left unset when none matches.
        /// </summary>
        private void Thread_LoadData()
        {
            List<AldenoProfile> profiles = GetProfiles();

            foreach (AldenoDrawerModel drawer in drawers)
            {
                var accountView = new AldenoMelreRaGuestUserView(new AldenoMelreRaGuestUser { DrawerID = drawer.DocID, DrawerName = drawer.DisplayName, Write = AldenoUser.Current.MelreRaAccountData.AccountPermissions.write, Delete = AldenoUser.Current.MelreRaAccountData.AccountPermissions.delete, Notify = AldenoUser.Current.MelreRaAccountData.AccountPermissions.notify});

                var profile = profiles.Find(p => p.DocID == drawer.DocID);
                if (profile != null)
                {
                    accountView.GetAccount().Profile = profile;
                }

                accountView.Drawer = drawer;
                // Rows are added and the email handler attached through the Dispatcher, because
                // the collection is bound to the grid and must change on the UI thread. The
                // handler keeps dEmails in step with each row's email.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    accountView.OnEmailChange += new Action<long, string, string, bool>(view_OnEmailChange);
                    guestUserViews.Add(accountView);
                }));
            }

            // Attributes are fetched here, still off the UI thread; binding them to the lists
            // waits for PostLoadDataSetup.
            LoadAttributes();
        }

        /// <summary>
        /// Runs on the UI thread after the load. Errors gathered by GetProfiles and LoadAttributes
        /// are shown in one dialog and then cleared, so they do not appear again after the next
        /// load.
        /// </summary>
        private void PostLoadDataSetup()
        {
            BindAttributes();
            ValidateEmails();
            SetWaitDialogStatus(string.Empty, false);

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                errorMessages.Clear();
            }
        }

        /// <summary>
        /// Passing -1 selects the animated indicator with no cancel button, which is used for
        /// loading and verifying.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, bool show)
        {
            SetWaitDialogStatus(statusText, -1, show);
        }

        /// <summary>
        /// A negative progress shows the animated image; zero or more shows the progress bar and
        /// the cancel button instead. Values above 100 display as 0: progress 50 fills half the
        /// bar, while 150 shows an empty bar. The show argument decides whether the overlay is
        /// visible at all.
        /// </summary>
        private void SetWaitDialogStatus(string statusText, int progress, bool show)
        {
            waitImage.Visibility = progress < 0 ? Visibility.Visible : Visibility.Collapsed;

            txtWaitStatus.Text = statusText;
            pgbWaitStatus.Visibility = progress >= 0 ? Visibility.Visible : Visibility.Collapsed;
            pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;
            btnWaitCancel.Visibility = progress >= 0 ? Visibility.Visible : Visibility.Collapsed;

            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Builds one text from the resource header, followed by each message on its own
        /// tab-indented line that starts with a dash.
        /// </summary>
        private void ShowErrorDialog()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(StringExt.GetStringFromResource("NewMelreRaAccountsErrorsoccurred"));
            foreach (string errorMessage in errorMessages)
            {
                sb.AppendFormat("\t- {0}\n", errorMessage);
            }
            WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString(), StringExt.GetStringFromResource("NewMelreRaAccountsTitle"));
        }

        /// <summary>
        /// Bound select-all toggle; setting it applies the value to every row.
        /// </summary>
        public bool AllSelected
        {
            get
            {
                return this.allSelected;
            }
            set
            {
                this.allSelected = value;
                Changed("AllSelected");
                
                // The flag makes view_OnEmailChange skip its per-row validation while every row's
                // selection changes, so ValidateEmails runs once after the loop instead.
                mappingEmailAttributes = true;
                foreach (var guestUserview in guestUserViews)
                {
                    guestUserview.IsSelected = value;
                }
                mappingEmailAttributes = false;
                ValidateEmails();
            }
        }

        public bool CreateAndMapMelreRaFolders
        {
            get
            {
                return this.createAndMapMelreRaFolders;
            }
            set
            {
                this.createAndMapMelreRaFolders = value;
                Changed("CreateAndMapMelreRaFolders");
            }
        }

        /// <summary>
        /// The four mapping properties raise PropertyChanged only when the reference changes, so
        /// reselecting the same attribute does not notify bindings. The Map…Attributes methods read
        /// the backing fields.
        /// </summary>
        public AldenoAttribute SelectedEmailMapping
        {
            get
            {
                return this.selectedEmailMapping;
            }
            set
            {
                if (selectedEmailMapping != value)
                {
                    selectedEmailMapping = value;
                    Changed("SelectedEmailMapping");
                }
            }
        }

        public AldenoAttribute SelectedFullNameMapping
        {
            get
            {
                return this.selectedFullNameMapping;
            }
            set
            {
                if (selectedFullNameMapping != value)
                {
                    selectedFullNameMapping = value;
                    Changed("SelectedFullNameMapping");
                }
            }
        }

        public AldenoAttribute SelectedCompanyMapping
        {
            get
            {
                return this.selectedCompanyMapping;
            }
            set
            {
                if (selectedCompanyMapping != value)
                {
                    selectedCompanyMapping = value;
                    Changed("SelectedCompanyMapping");
                }
            }
        }

        public AldenoAttribute SelectedPhoneNumberMapping
        {
            get
            {
                return this.selectedPhoneNumberMapping;
            }
            set
            {
                if (selectedPhoneNumberMapping != value)
                {
                    selectedPhoneNumberMapping = value;
                    Changed("SelectedPhoneNumberMapping");
                }
            }
        }

        /// <summary>
        /// Holds the list built by LoadAttributes, with the placeholder entry at index 0; the same
        /// list feeds all four mapping lists.
        /// </summary>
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

        private void view_OnEmailChange(long docID, string oldEmail, string newEmail, bool includeDrawer)
        {
            HashSet<long> items;
            if (oldEmail != string.Empty && dEmails.TryGetValue(oldEmail, out items))
            {
                if (items.Contains(docID))
                {
                    items.Remove(docID);
                    if (items.Count == 0)
                    {
                        dEmails.Remove(oldEmail);
                    }
                }
            }

            if (includeDrawer && newEmail != string.Empty)
            {
                if (dEmails.TryGetValue(newEmail, out items) && !items.Contains(docID))
                {
                    items.Add(docID);
                }
                else
                {
                    HashSet<long> set = new HashSet<long>();
                    set.Add(docID);
                    dEmails.Add(newEmail, set);
                }
            }

            // During bulk updates the caller sets mappingEmailAttributes and runs ValidateEmails
            // once afterwards.
            if (!mappingEmailAttributes)
            {
                ValidateEmails();
            }
        }

        /// <summary>
        /// Recomputes each row's AccountStatus and the two error banners, which both start Hidden.
        /// Unselected rows are always Ready. A selected row is InvalidEmail when the format check
        /// fails; otherwise it is DuplicateEmail when its lowercased email maps to more than one
        /// DocID in dEmails.
        /// </summary>
        private void ValidateEmails()
        {
            dpnlDuplicateError.Visibility = System.Windows.Visibility.Hidden;
            dpnlInvalidError.Visibility = System.Windows.Visibility.Hidden;

            foreach (var guestUserView in guestUserViews)
            {
                if (!guestUserView.IsSelected)
                {
                    guestUserView.AccountStatus = AccountStatusType.Ready;
                }
                else
                {
                    guestUserView.AccountStatus = !IsValidEmail(guestUserView.Email) ? AccountStatusType.InvalidEmail : AccountStatusType.Ready;
                    if (guestUserView.AccountStatus == AccountStatusType.InvalidEmail)
                    {
                        dpnlInvalidError.Visibility = System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        HashSet<long> items;
                        if (dEmails.TryGetValue(guestUserView.Email.ToLower(), out items) && items.Count > 1)
                        {
                            guestUserView.AccountStatus = AccountStatusType.DuplicateEmail;
                            dpnlDuplicateError.Visibility = System.Windows.Visibility.Visible;
                        }
                    }
                }
                
                // Hidden keeps a banner's layout space and Collapsed gives it up. When exactly one
                // banner is visible the other is collapsed; when neither is visible, both stay
                // Hidden. These checks run after every row, and a banner collapsed early is still
                // made Visible if a later row needs it.
                if ((dpnlInvalidError.Visibility == System.Windows.Visibility.Hidden) && (dpnlDuplicateError.Visibility == System.Windows.Visibility.Visible))
                {
                    dpnlInvalidError.Visibility = System.Windows.Visibility.Collapsed;
                }
                if ((dpnlDuplicateError.Visibility == System.Windows.Visibility.Hidden) && (dpnlInvalidError.Visibility == System.Windows.Visibility.Visible))
                {
                    dpnlDuplicateError.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
        }

        private bool IsValidEmail(string email)
        {
            Regex regExpr = new Regex(@"^[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,4}$");
            try
            {
                return regExpr.Match(email).Success;
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Gathers every drawer DocID and requests their profiles in one call. The finally block
        /// closes the client whether the call returns or throws. Any failure is logged or passed to
        /// the server error handler, then recorded in errorMessages, and an empty list is returned.
        /// Loading then continues with rows that have no profile, so their attribute mappings yield
        /// empty fields.
        /// </summary>
        private List<AldenoProfile> GetProfiles()
        {
            var ids = new List<long>();
            foreach (AldenoDrawerModel drawer in drawers)
            {
                ids.Add(drawer.DocID);
            }

            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.DocGetProfileDataList(ids);
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "Failed to talk to server in UserControlNewMelreRaAccounts.GetProfile()");
                }
                catch (FaultException<AldenoServerError> e)
                {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "General exception occurred in UserControlNewMelreRaAccounts.GetProfile()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            errorMessages.Add(StringExt.GetStringFromResource("NewMelreRaAccountsErrorLoadingProfiles"));
            return new List<AldenoProfile>();
        }

        /// <summary>
        /// Fetches all attributes from the server, handling failures the same way as GetProfiles.
        /// The result always begins with a placeholder whose AttributeID is -1, which the
        /// Map…Attributes methods treat as clearing the field; after a failure it is the only
        /// entry.
        /// </summary>
        private void LoadAttributes()
        {
            bool success = false;
            AldenoAttribute[] foundAttributes = null;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    foundAttributes = client.DocGetAllAttributes();
                    success = true;
                }
                catch (EndpointNotFoundException e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "Failed to talk to server in UserControlNewMelreRaAccounts.LoadAttributes()");
                }
                catch (FaultException<AldenoServerError> e)
                {
                    AldenoUtil.RunServerErrorHandler(e.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "General exception occurred in UserControlNewMelreRaAccounts.LoadAttributes()");
                }
                finally
                {
                    client.CloseOrAbortQuietly();
                }
            }

            if (!success)
            {
                errorMessages.Add(StringExt.GetStringFromResource("NewMelreRaAccountsErrorLoadingAttributes"));
            }

            var attributes = new List<AldenoAttribute>();
            if (foundAttributes != null)
            {
                attributes = new List<AldenoAttribute>(foundAttributes);
            }
            attributes.Insert(0, new AldenoAttribute { AttributeID = -1, DisplayName = StringExt.GetStringFromResource("NewMelreRaAccountsSelectAnAttribute") });
            AllAttributes = attributes;
        }

        /// <summary>
        /// Each list gets the same attribute list and starts on the placeholder. The
        /// SelectionChanged handlers are attached after SelectedIndex is set, so that initial
        /// selection does not run a mapping. CloseDisplay detaches the handlers, and a further
        /// BindAttributes call attaches them again.
        /// </summary>
        private void BindAttributes()
        {
            this.lstEmailMapping.ItemsSource = this.AllAttributes;
            this.lstEmailMapping.SelectedIndex = 0;
            this.lstEmailMapping.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(lstEmailMapping_SelectionChanged);

            this.lstFullNameMapping.ItemsSource = this.AllAttributes;
            this.lstFullNameMapping.SelectedIndex = 0;
            this.lstFullNameMapping.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(lstFullNameMapping_SelectionChanged);

            this.lstCompanyMapping.ItemsSource = this.AllAttributes;
            this.lstCompanyMapping.SelectedIndex = 0;
            this.lstCompanyMapping.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(lstCompanyMapping_SelectionChanged);

            this.lstPhoneNumberMapping.ItemsSource = this.AllAttributes;
            this.lstPhoneNumberMapping.SelectedIndex = 0;
            this.lstPhoneNumberMapping.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(lstPhoneNumberMapping_SelectionChanged);
        }

        private void EmailRefresh_Click(object sender, RoutedEventArgs e)
        {
            MapEmailAttributes();
        }

        private void lstEmailMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MapEmailAttributes();
        }

        /// <summary>
        /// Fills every row's email from the selected attribute and does nothing until an attribute
        /// is selected. dEmails is cleared because every email is being reassigned, and the flag
        /// suppresses per-row validation so ValidateEmails runs once at the end. Each row's email
        /// is first emptied, then set to the value of the first profile attribute with the selected
        /// ID. Example: with ID 7 selected and a profile holding attributes 3 and 7, the row takes
        /// attribute 7's value; rows with no profile or no such attribute stay empty.
        /// </summary>
        private void MapEmailAttributes()
        {
            if (selectedEmailMapping == null)
            {
                return;
            }

            mappingEmailAttributes = true;
            dEmails.Clear();
            if (selectedEmailMapping.AttributeID == -1)
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.Email = string.Empty;
                }
            }
            else
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.Email = string.Empty;

                    if (guestUserView.GetAccount().Profile != null)
                    {
                        foreach (AldenoAttribute attribute in guestUserView.GetAccount().Profile.Attributes)
                        {
                            if (attribute.AttributeID == selectedEmailMapping.AttributeID)
                            {
                                guestUserView.Email = attribute.Value;
                                break;
                            }
                        }
                    }
                }
            }
            mappingEmailAttributes = false;

            ValidateEmails();
        }

        private void FullNameRefresh_Click(object sender, RoutedEventArgs e)
        {
            MapFullNameAttributes();
        }

        private void lstFullNameMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MapFullNameAttributes();
        }

        /// <summary>
        /// Same pattern as MapEmailAttributes, applied to the full name, with no duplicate index or
        /// validation afterwards.
        /// </summary>
        private void MapFullNameAttributes()
        {
            if (selectedFullNameMapping == null)
            {
                return;
            }

            if (selectedFullNameMapping.AttributeID == -1)
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.FullName = string.Empty;
                }
            }
            else
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.FullName = string.Empty;

                    if (guestUserView.GetAccount().Profile != null)
                    {
                        foreach (AldenoAttribute attribute in guestUserView.GetAccount().Profile.Attributes)
                        {
                            if (attribute.AttributeID == selectedFullNameMapping.AttributeID)
                            {
                                guestUserView.FullName = attribute.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void CompanyRefresh_Click(object sender, RoutedEventArgs e)
        {
            MapCompanyAttributes();
        }

        private void lstCompanyMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MapCompanyAttributes();
        }

        /// <summary>
        /// Same pattern, applied to the company field.
        /// </summary>
        private void MapCompanyAttributes()
        {
            if (selectedCompanyMapping == null)
            {
                return;
            }

            if (selectedCompanyMapping.AttributeID == -1)
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.Company = string.Empty;
                }
            }
            else
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.Company = string.Empty;

                    if (guestUserView.GetAccount().Profile != null)
                    {
                        foreach (AldenoAttribute attribute in guestUserView.GetAccount().Profile.Attributes)
                        {
                            if (attribute.AttributeID == selectedCompanyMapping.AttributeID)
                            {
                                guestUserView.Company = attribute.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        private void PhoneRefresh_Click(object sender, RoutedEventArgs e)
        {
            MapPhoneAttributes();
        }

        private void lstPhoneNumberMapping_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MapPhoneAttributes();
        }

        /// <summary>
        /// Same pattern, applied to the phone number.
        /// </summary>
        private void MapPhoneAttributes()
        {
            if (selectedPhoneNumberMapping == null)
            {
                return;
            }

            if (selectedPhoneNumberMapping.AttributeID == -1)
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.PhoneNumber = string.Empty;
                }
            }
            else
            {
                foreach (var guestUserView in guestUserViews)
                {
                    guestUserView.PhoneNumber = string.Empty;

                    if (guestUserView.GetAccount().Profile != null)
                    {
                        foreach (AldenoAttribute attribute in guestUserView.GetAccount().Profile.Attributes)
                        {
                            if (attribute.AttributeID == selectedPhoneNumberMapping.AttributeID)
                            {
                                guestUserView.PhoneNumber = attribute.Value;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creation starts only when CheckForErrors finds no problem; otherwise the grid scrolls to
        /// the first row that is not Ready.
        /// </summary>
        private void CreateAccounts_Click(object sender, RoutedEventArgs e)
        {
            if (CheckForErrors())
            {
                BringFirstErrorIntoView(AccountStatusType.Ready);
                return;
            }

            CreateAccounts();
        }

        /// <summary>
        /// Resets the cancel flag, shows the indeterminate verifying overlay and runs
        /// Thread_CreateAccounts on a new thread. The overlay switches to a progress bar once that
        /// thread passes its error check.
        /// </summary>
        private void CreateAccounts()
        {
            this.createGuestUsersCanceled = false;
            
            SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlMelreRaCreateGuestAccountsVerifying"), true);

            // Call the thread function
            Thread thread = new Thread(() =>
            {
                Thread_CreateAccounts();
            });
            thread.Start();
        }

        /// <summary>
        /// Shows text in the message line, red for errors and black otherwise.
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

        /// <summary>
        /// Disables Create for the run; it is enabled again when the control next becomes visible.
        /// </summary>
        private void LockControls()
        {
            this.btnCreateAccounts.IsEnabled = false;
        }

        /// <summary>
        /// Hides both error banners while accounts are being created.
        /// </summary>
        private void DeadenControls()
        {
            dpnlDuplicateError.Visibility = System.Windows.Visibility.Hidden;
            dpnlInvalidError.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Counts the selected rows, which give the progress denominator and, in ProcessResult, the
        /// total in the summary line.
        /// </summary>
        private long SelectedDetailsCount()
        {
            long count = 0;
            foreach (var guestUserView in guestUserViews)
            {
                if (guestUserView.IsSelected)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Both resources are format strings filled with the number of selected rows.
        /// </summary>
        private string GetMainWaitText()
        {
            if (CreateAndMapMelreRaFolders)
            {
                return StringExt.GetStringFromResource("UserControlMelreRaCreatingAndMappingGuestUsers");
            }
            return StringExt.GetStringFromResource("UserControlMelreRaCreatingGuestUsers");
        }
        
        /// <summary>
        /// Runs on the worker thread. The counters and result builders are reset so the summary
        /// covers only this run.
        /// </summary>
        private void Thread_CreateAccounts()
        {
            long selectedCount = SelectedDetailsCount();
            createdCount = 0;
            createGuestUsersResults.Clear();
            createMelreRaFolderResults.Clear();
            mapMelreRaFolderResults.Clear();
            // errorId still holds the key of the last creation attempt, or the one made when the
            // control was built. If the error store has an error under it, that message is shown
            // and no accounts are created.
            if (MelreRaErrors.HasError(errorId))
            {
                this.Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    ShowMessage(MelreRaErrors.Error(errorId), true);
                }));
                return;
            }

            // BeginInvoke queues this UI update without waiting; it switches the overlay to a
            // progress bar at 0 with the cancel button.
            this.Dispatcher.BeginInvoke(new System.Action(() =>
            {
                DeadenControls();
                LockControls();
                SetWaitDialogStatus(string.Format(GetMainWaitText(), selectedCount), 0, true);
            }));

            int count = 1;
            foreach (var guestUserView in guestUserViews)
            {
                if (guestUserView.IsSelected)
                {
                    // A fresh errorId for each row lets GetErrorMessage read only the error
                    // recorded for this row's attempt.
                    errorId = Guid.NewGuid().ToString();
                    SdNewGuestUser newGuestUser = CreateGuestUserDetails(guestUserView);
                    SdGuestUser createdGuestUser = MelreRaClientInterface.CreateGuestUser(errorId, newGuestUser);
                    if (createdGuestUser != null)
                    {
                        createdCount++;
                    }
                    else
                    {
                        // A failed creation adds a line to the guest user results and moves
                        // straight to the next row, skipping folder work, the progress update and
                        // the cancel check.
                        createGuestUsersResults.AppendLine(string.Format("Unable to create guest user: {0} -- Error: {1}", guestUserView.DrawerName, GetErrorMessage()));
                        continue;
                    }

                    // With folder mapping on, a missing edit permission or a failed folder
                    // creation skips the mapping for this row; each case has already written its
                    // line. The new guest's first folder permission entry supplies the folder to
                    // map.
                    if (CreateAndMapMelreRaFolders)
                    {
                        if (!HasPermissionsToMap(guestUserView.Drawer))
                        {
                            continue;
                        }

                        // only create the folder and save it in the decorator if there isn't one
                        if (!CreateMelreRaFolder(guestUserView.Drawer))
                        {
                            continue;
                        }

                        MapMelreRaFolder(guestUserView.Drawer, createdGuestUser.sdFolderPermissions[0].folderID, createdGuestUser.sdFolderPermissions[0].folder);
                    }

                    // Invoke waits for the UI update to finish. Progress is count over the
                    // selected total, rounded: with 3 selected, successive updates show 33, 67 and
                    // 100.
                    this.Dispatcher.Invoke(new System.Action(() =>
                    {
                        SetWaitDialogStatus(string.Format(GetMainWaitText(), selectedCount), (int)Math.Round((count / (double)selectedCount) * 100), true);
                    }));
                    // Cancel is checked only after a row finishes, so the row in progress always
                    // completes before the loop stops.
                    if (CreateGuestUsersCanceled)
                    {
                        break;
                    }
                    count++;
                }
            }
            // The results go to ProcessResult on the UI thread once the loop ends or is cancelled.
            this.Dispatcher.BeginInvoke(new System.Action<long, StringBuilder, StringBuilder, StringBuilder>(ProcessResult), new object[] { createdCount, createGuestUsersResults, createMelreRaFolderResults, mapMelreRaFolderResults });
        }

        /// <summary>
        /// Uses the error stored under the current errorId, or a fixed text when none is stored.
        /// </summary>
        private string GetErrorMessage()
        {
            if (MelreRaErrors.HasError(errorId))
            {
                return MelreRaErrors.Error(errorId);
            }
            return "Unable to create guest user";
        }

        /// <summary>
        /// A drawer can be mapped only if its permissions say the user can edit it; otherwise a
        /// line goes to the mapping results and false is returned.
        /// </summary>
        private bool HasPermissionsToMap(AldenoDrawerModel decorator)
        {
            IDocPermissions permissions = decorator;
            if (permissions == null || permissions.Permissions == null || !(permissions.Permissions.UserCanEdit))
            {
                mapMelreRaFolderResults.AppendLine(string.Format(StringExt.GetStringFromResource("UserControlMelreRaCreateGuestAccountError"), decorator.DisplayName, StringExt.GetStringFromResource("MelreRaFolderDoesNotHavePermissionsToMap")));
                return false;
            }
            return true;
        }

        /// <summary>
        /// A folder is created only when the drawer has none, and an existing folder counts as
        /// success. A failed creation is written to the folder results.
        /// </summary>
        private bool CreateMelreRaFolder(AldenoDrawerModel decorator)
        {
            if (!decorator.HasMelreRaFolder)
            {
                bool created = decorator.CreateMelreRaFolder();
                if (!created)
                {
                    createMelreRaFolderResults.AppendLine(string.Format(StringExt.GetStringFromResource("UserControlMelreRaCreateGuestAccountError"), decorator.DisplayName, StringExt.GetStringFromResource("MelreRaFolderUnableToAdd2")));
                }
                return created;
            }
            return true;
        }

        /// <summary>
        /// Builds a folder model for the drawer's folder, points it at the guest's folder ID and
        /// name and at the admin account from user settings, then saves the mapping. A failed save
        /// adds a line to the mapping results.
        /// </summary>
        private bool MapMelreRaFolder(AldenoDrawerModel drawerModel, long folderId, string mappedDrawerName)
        {
            AldenoMelreRaFolderModel folderModel = new AldenoMelreRaFolderModel(drawerModel.GetMelreRaFolder(), null, true)
                            {
                                MappedFolderId = folderId,
                                MappedFolderName = mappedDrawerName,
                                MappedAccountUid = UserSettings.Instance.MelreRaAdminAccountUid
                            };

            bool success = folderModel.SaveNewMapping();
            if (!success)
            {
                mapMelreRaFolderResults.AppendLine(string.Format(StringExt.GetStringFromResource("UserControlMelreRaMapMelreRaFolderError"), drawerModel.DisplayName, string.Format(StringExt.GetStringFromResource("MelreRaFolderUnableToMap"), mappedDrawerName)));
            }

            return success;
        }

        /// <summary>
        /// Builds the summary by inserting each section at the front, so the sections appear in
        /// reverse code order. The count line comes first, then guest user errors, folder creation
        /// errors and mapping errors, with the stopped notice last. Each error section is its
        /// heading followed by the collected lines.
        /// </summary>
        private void ProcessResult(long createdCount, StringBuilder createGuestUserErrors, StringBuilder createMelreRaFolderErrors, StringBuilder mapMelreRaFolderErrors)
        {
            StringBuilder createResultsMessage = new StringBuilder();
            SetWaitDialogStatus(string.Empty, false);
            this.ClearMessage();

            if (CreateGuestUsersTerminated || CreateGuestUsersCanceled)
            {
                createResultsMessage.Insert(0, StringExt.GetStringFromResource("UserControlMelreRaCreateGuestUsersProcessStopped"));
                createResultsMessage.Insert(0, Environment.NewLine);
            }

            if (mapMelreRaFolderErrors.Length > 0)
            {
                createResultsMessage.Insert(0, mapMelreRaFolderErrors.ToString());
                createResultsMessage.Insert(0, Environment.NewLine);
                createResultsMessage.Insert(0, StringExt.GetStringFromResource("UserControlMelreRaFolderNotMapped"));
                createResultsMessage.Insert(0, Environment.NewLine);
            }

            if (createMelreRaFolderErrors.Length > 0)
            {
                createResultsMessage.Insert(0, createMelreRaFolderErrors.ToString());
                createResultsMessage.Insert(0, Environment.NewLine);
                createResultsMessage.Insert(0, StringExt.GetStringFromResource("UserControlMelreRaFolderNotCreated"));
                createResultsMessage.Insert(0, Environment.NewLine);
            }

            if (createGuestUserErrors.Length > 0)
            {
                createResultsMessage.Insert(0, createGuestUserErrors.ToString());
                createResultsMessage.Insert(0, Environment.NewLine);
                createResultsMessage.Insert(0, StringExt.GetStringFromResource("UserControlMelreRaGuestAccountNotCreated"));
                createResultsMessage.Insert(0, Environment.NewLine);
            }

            createResultsMessage.Insert(0, Environment.NewLine);
            // The total is SelectedDetailsCount recomputed at this point. With 3 rows selected and
            // one failure, createdCount is 2 and the total is 3.
            createResultsMessage.Insert(0, string.Format(StringExt.GetStringFromResource("UserControlMelreRaCountOfAccountsCreated"), createdCount, SelectedDetailsCount()));

            WindowExceptionViewer.Show(Application.Current.MainWindow, createResultsMessage.ToString(), StringExt.GetStringFromResource("NewMelreRaAccountsTitle"));
            // After the summary dialog closes, the control closes itself.
            CloseDisplay();
        }

        /// <summary>
        /// The email doubles as the login, passwords are left empty and addDrawer is always set.
        /// Any exception while building returns null.
        /// </summary>
        private SdNewGuestUser CreateGuestUserDetails(AldenoMelreRaGuestUserView guestUser)
        {
            try
            {
                return new SdNewGuestUser
                {
                    userGroupID = this.SelectedGroupID,
                    password = string.Empty,
                    login = guestUser.Email,
                    fullName = guestUser.FullName,
                    companyName = guestUser.Company,
                    phoneNumber = guestUser.PhoneNumber,
                    notify = guestUser.Notify,
                    addDrawer = true,
                    confirmPassword = string.Empty,
                    delete = guestUser.Delete,
                    write = guestUser.Write,
                    sendEmail = guestUser.SendEmail,
                    drawerName = ConstructUserDrawerName(guestUser.Email, guestUser.FullName)
                };
            }
            catch
            {
            }

            return null;
        }

        private string ConstructUserDrawerName(string login, string fullName)
        {
            if (!String.IsNullOrEmpty(fullName))
            {
                return string.Format("{0} ({1})", fullName, login);
            }
            return login;
        }

        /// <summary>
        /// Reads the statuses ValidateEmails already set instead of rechecking. The loop stops
        /// early once both error kinds are found; a partial count is enough because it is only
        /// compared with zero. True blocks creation, and when no row is selected a message is also
        /// shown.
        /// </summary>
        private bool CheckForErrors()
        {
            long selectedDetailsCount = 0;
            bool foundDuplicateEmail = false;
            bool foundInvalidEmail = false;
            foreach (var guestUserView in this.guestUserViews)
            {
                if (guestUserView.IsSelected)
                {
                    selectedDetailsCount++;
                    if (guestUserView.AccountStatus == AccountStatusType.DuplicateEmail)
                    {
                        foundDuplicateEmail = true;
                    }
                    else if (guestUserView.AccountStatus == AccountStatusType.InvalidEmail)
                    {
                        foundInvalidEmail = true;
                    }
                    if (foundDuplicateEmail && foundInvalidEmail)
                    {
                        break;
                    }
                }
            }

            if (selectedDetailsCount == 0)
            {
                ShowMessage(StringExt.GetStringFromResource("NewMelreRaAccountsSelectADrawer"), true);
            }

            return selectedDetailsCount == 0 || foundDuplicateEmail || foundInvalidEmail;
        }

        /// <summary>
        /// Scrolls the grid to the first record, in grid order, whose status matches; passing Ready
        /// means any status other than Ready.
        /// </summary>
        private void BringFirstErrorIntoView(AccountStatusType accountStatusType)
        {
            foreach (DataRecord guestUserRecord in this.xamDataGridUserAccounts.Records)
            {
                var guestUser = guestUserRecord.DataItem as AldenoMelreRaGuestUserView;
                if (accountStatusType == AccountStatusType.Ready)
                {
                    if (guestUser.AccountStatus == AccountStatusType.Ready)
                    {
                        continue;
                    }                    
                    xamDataGridUserAccounts.BringRecordIntoView(guestUserRecord);
                    break;
                }
                else if (guestUser.AccountStatus == accountStatusType)
                {
                    xamDataGridUserAccounts.BringRecordIntoView(guestUserRecord);
                    break;
                }
            }
        }
        
        #region control

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseDisplay();
        }

        /// <summary>
        /// Detaching with new delegate instances works because delegates compare equal when their
        /// target and method match. Close is then raised so the host can take the control down.
        /// </summary>
        private void CloseDisplay()
        {
            lstEmailMapping.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(lstEmailMapping_SelectionChanged);
            lstFullNameMapping.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(lstFullNameMapping_SelectionChanged);
            lstCompanyMapping.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(lstCompanyMapping_SelectionChanged);
            lstPhoneNumberMapping.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(lstPhoneNumberMapping_SelectionChanged);

            if (Close != null)
            {
                Close();
            }
        }

        /// <summary>
        /// Clicking a banner scrolls to the first row with that banner's status.
        /// </summary>
        private void dpnlDuplicateError_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BringFirstErrorIntoView(AccountStatusType.DuplicateEmail);
        }

        private void dpnlInvalidError_MouseDown(object sender, MouseButtonEventArgs e)
        {
            BringFirstErrorIntoView(AccountStatusType.InvalidEmail);
        }

        /// <summary>
        /// Only sets the flag; the worker stops after the row it is working on.
        /// </summary>
        private void btnCreatingAccountsCancel_Click(object sender, RoutedEventArgs e)
        {
            CreateGuestUsersCanceled = true;
        }

        /// <summary>
        /// Each option checkbox applies its state to every row, overwriting any edits made in the
        /// grid.
        /// </summary>
        private void chkNotify_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.Notify = true;
            }
        }

        private void chkNotify_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.Notify = false;
            }
        }

        private void chkWrite_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.Write = true;
            }
        }

        private void chkWrite_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.Write = false;
            }
        }

        private void chkDelete_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.Delete = true;
            }
        }

        private void chkDelete_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.Delete = false;
            }
        }

        private void chkSendEmail_Checked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.SendEmail = true;
            }
        }

        private void chkSendEmail_Unchecked(object sender, RoutedEventArgs e)
        {
            foreach (var guestUserView in guestUserViews)
            {
                guestUserView.SendEmail = false;
            }
        }

        #endregion control

        #region data properties
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the bound properties above.
        /// </summary>
        private void Changed(string propertyName)
        {
            // Check for subscribers, Raise event
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Passed as the user group of every guest user created.
        /// </summary>
        public System.Nullable<int> SelectedGroupID { get; set; }
        public event System.Action Close;

        /// <summary>
        /// Read by ProcessResult, together with the cancel flag, to decide whether to add the
        /// stopped notice.
        /// </summary>
        private bool CreateGuestUsersTerminated { get; set; }

        private long createdCount;
        /// <summary>
        /// True while a bulk email change runs, so view_OnEmailChange skips validation.
        /// </summary>
        private bool mappingEmailAttributes;
        private List<string> errorMessages;
        /// <summary>
        /// Filled by the worker thread and read by ProcessResult; cleared at the start of each run.
        /// </summary>
        private StringBuilder createGuestUsersResults = new StringBuilder();
        private StringBuilder createMelreRaFolderResults = new StringBuilder();
        private StringBuilder mapMelreRaFolderResults = new StringBuilder();
        /// <summary>
        /// Maps an email to the set of row DocIDs using it; a set with more than one entry marks a
        /// duplicate.
        /// </summary>
        private Dictionary<string, HashSet<long>> dEmails = new Dictionary<string, HashSet<long>>();
        private ObservableCollection<AldenoMelreRaGuestUserView> guestUserViews;
        private List<AldenoDrawerModel> drawers;
        /// <summary>
        /// Guards createGuestUsersCanceled across the UI and worker threads.
        /// </summary>
        private readonly object lockObject = new object();
        private bool createGuestUsersCanceled;
        /// <summary>
        /// Key under which the current creation attempt's error is looked up in MelreRaErrors.
        /// </summary>
        private string errorId = Guid.NewGuid().ToString();
        private GifImage waitImage;

        private bool allSelected;
        private bool createAndMapMelreRaFolders;

        private AldenoAttribute selectedEmailMapping;
        private AldenoAttribute selectedFullNameMapping;
        private AldenoAttribute selectedCompanyMapping;
        private AldenoAttribute selectedPhoneNumberMapping;
        private List<AldenoAttribute> allAttributes;
        #endregion data properties
    }
}
