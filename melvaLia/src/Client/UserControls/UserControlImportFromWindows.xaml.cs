/*
 * A WPF control that imports the contents of a local Windows directory into a cabinet chosen by
 * the user, using a profile also chosen by the user. When loaded, it subscribes to the static
 * import-progress events and fills the cabinet and profile lists on a background worker. Any error
 * collected while loading is shown, and then the control closes itself. Import validates the path
 * and starts a second worker. On the server machine that worker asks the server to run the import
 * and polls its status; elsewhere it runs the import in-process. The errorMessages list is written
 * from worker code and read by the completion handlers on the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using weldeRel.Classes.Util;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.Util;
using System.ServiceModel;
using System.Threading;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlImportFromWindows.xaml
    /// </summary>
    public partial class UserControlImportFromWindows : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// Cabinet IDs that an import has been started for. Import adds each ID only once, and
        /// callers read the list through CabinetIDs.
        /// </summary>
        private List<long> cabinetIDs = new List<long>();
        /// <summary>
        /// Error texts gathered while loading and importing. LoadData clears the list, and the
        /// import worker replaces it with the list the import returns.
        /// </summary>
        private List<string> errorMessages = new List<string>();
        /// <summary>
        /// Raw path as set through WindowsDirectoryPath. The getter returns it trimmed.
        /// </summary>
        private string windowsDirectoryPath = string.Empty;
        /// <summary>
        /// Import target, set from the cabinet combo box selection. It becomes null when the
        /// selection is not an AldenoCabinet.
        /// </summary>
        private AldenoCabinet cabinet;
        private bool skipDuplicateNamedDrawers = false;
        private List<AldenoProfile> profiles = new List<AldenoProfile>();
        /// <summary>
        /// Starts as an empty profile, so Profiles_SelectionChanged can compare ProfileID before
        /// any real profile has been loaded.
        /// </summary>
        private AldenoProfile profile = new AldenoProfile();
        private bool applyProfileToAll = false;
        /// <summary>
        /// Stays null until a profile is assigned through Profile.
        /// </summary>
        private List<AldenoAttributeModel> attributeDecorators;

        public UserControlImportFromWindows()
        {
            InitializeComponent();

            // Inserted at index 0 so the spinner comes before the panel's existing children. The
            // importing panel gets its own instance below.
            dpnlLoadingWait.Children.Insert(0, new GifImage(new Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif")) { Width=48, Height=48, Stretch=System.Windows.Media.Stretch.Fill});
            dpnlImportingWait.Children.Insert(0, new GifImage(new Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif")) { Width = 48, Height = 48, Stretch = System.Windows.Media.Stretch.Fill });

            // Bindings inside dpnlMain resolve against the properties of this control.
            this.dpnlMain.DataContext = this;

        }

        #region Properties

        /// <summary>
        /// Passed unchanged to both the server import and the client import.
        /// </summary>
        public bool SkipDuplicateNamedDrawers
        {
            get { return skipDuplicateNamedDrawers; }
            set
            {
                skipDuplicateNamedDrawers = value;
                Changed("SkipDuplicateNamedDrawers");
            }
        }

        /// <summary>
        /// Returns the field itself, not a copy, so callers see IDs added by later imports.
        /// </summary>
        public List<long> CabinetIDs
        {
            get { return cabinetIDs; }
        }

        #endregion

        #region Events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The events are reached through the type name, so they are static and would keep this
            // control alive. UserControl_Unloaded removes the same two handlers.
            AldenoImportExport.UpdateImportStatus += UpdateImportingDialog;
            AldenoImportExport.UpdateImportedFilesStatus += UpdateImportingDialogFileStatus;

            LoadData();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AldenoImportExport.UpdateImportStatus -= UpdateImportingDialog;
            AldenoImportExport.UpdateImportedFilesStatus -= UpdateImportingDialogFileStatus;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called from the UI thread (LoadCabinets) and from the worker thread (LoadProfiles).
        /// </summary>
        private void AddErrorMessage(string error)
        {
            errorMessages.Add(error);
        }

        /// <summary>
        /// Builds a resource header, then one line per message in the form tab, "- ", text,
        /// newline. All of it is shown in a single exception viewer.
        /// </summary>
        private void ShowErrorDialog()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append(StringExt.GetStringFromResource("UserControlImportFromWindowsErrorsOccurred"));

            foreach (string errorMessage in errorMessages)
            {
                builder.AppendFormat("\t- {0}\n", errorMessage);
            }

            WindowExceptionViewer.Show(Application.Current.MainWindow, builder.ToString());
        }

        /// <summary>
        /// Disables the main panel while the loading overlay is visible, so no input reaches
        /// half-loaded lists.
        /// </summary>
        private void SetLoadingDialog(bool showWait)
        {
            this.dpnlMain.IsEnabled = !showWait;
            this.grdLoading.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Hiding the overlay also clears both status texts and resets the bar to 0, so the next
        /// import starts from a blank display.
        /// </summary>
        private void SetImportingDialog(bool showWait)
        {
            this.dpnlMain.IsEnabled = !showWait;
            this.grdImporting.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;

            if (!showWait)
            {
                this.txtblkImporting.Text = string.Empty;
                this.txtblkFilesImported.Text = string.Empty;
                this.pgbStatus.Value  = 0;
            }
        }

        /// <summary>
        /// Raised by the import events and by the polling loop, possibly off the UI thread.
        /// BeginInvoke queues the update without blocking the caller. Example: 3 of 12 drawers
        /// gives 25. A total of 0 shows 100 instead of dividing by zero.
        /// </summary>
        private void UpdateImportingDialog(long drawersImported, long drawerTotal)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.txtblkImporting.Text = string.Format(StringExt.GetStringFromResource("UserControlImportFromWindowsImportDrawerStatus"), drawersImported, drawerTotal);
                this.pgbStatus.Value = drawerTotal == 0 ? 100 : (double)drawersImported / (double)drawerTotal * 100;
            }));
        }

        /// <summary>
        /// Marshalled like UpdateImportingDialog, but only the file-count text changes.
        /// </summary>
        private void UpdateImportingDialogFileStatus(long filesImported)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.txtblkFilesImported.Text = string.Format(StringExt.GetStringFromResource("UserControlImportFromWindowsFilesImported"), filesImported);
            }));
        }

        /// <summary>
        /// Clears old errors and shows the overlay before the worker starts. The completion handler
        /// is created on the UI thread here, so it runs there and can touch controls.
        /// </summary>
        private void LoadData()
        {
            BackgroundWorker bgwLoadProfiles = new BackgroundWorker();
            bgwLoadProfiles.DoWork += (sender, e) => { bgwLoadData(); };
            bgwLoadProfiles.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwLoadProfiles_RunWorkerCompleted);

            errorMessages.Clear();
            SetLoadingDialog(true);
            bgwLoadProfiles.RunWorkerAsync();
        }

        private void bgwLoadData()
        {
            // LoadCabinets sets the cabinet combo box, so it runs on the UI thread at Background
            // priority and the worker waits for it. LoadProfiles stays on the worker thread and
            // marshals only its own UI updates.
            this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(LoadCabinets));
            LoadProfiles();
        }

        /// <summary>
        /// Runs on the UI thread through Dispatcher.Invoke, because it sets ItemsSource and
        /// SelectedIndex on cboCabinets directly.
        /// </summary>
        private void LoadCabinets()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoCabinet> cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, GetCabinetsOption.ExsitingCabinets));
                    // Drops the entry whose CabinetID is 0 so it is never offered as an import
                    // target. When no entry matches, the list keeps all its items.
                    cabinets.Remove(cabinets.Find((c) => { return c.CabinetID == 0; }));
                    cboCabinets.ItemsSource = cabinets;

                    if (cabinets.Count > 0)
                    {
                        // Gives the import a default target. The cabinet field itself is read from
                        // this selection in Cabinets_SelectionChanged.
                        cboCabinets.SelectedIndex = 0;
                    }
                    else
                    {
                        // An empty list counts as an error, so the load completion shows it and
                        // closes the control.
                        AddErrorMessage(string.Format("{0}:  {1}", StringExt.GetStringFromResource("UserControlImportFromWindowsUnableToLoadCabinets"), StringExt.GetStringFromResource("NoCabinetsExist")));
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Failed to talk to server in LoadCabinets()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message));
                }
                catch (FaultException<AldenoServerError> aldenoServerError)
                {
                    // A server fault goes to the shared handler and adds no message, so on its own
                    // it does not make the control close.
                    AldenoUtil.RunServerErrorHandler(aldenoServerError.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Unhandled exception in LoadCabinets()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", StringExt.GetStringFromResource("UserControlImportFromWindowsUnableToLoadCabinets"), ex.Message));
                }
                finally
                {
                    // Runs after every outcome, including the handled exceptions, before the using
                    // block disposes the client.
                    client.CloseOrAbort();
                }
            }
        }

        /// <summary>
        /// Runs on the UI thread after both loads. Any collected error ends the dialog: the errors
        /// are shown and the control raises its closing events.
        /// </summary>
        private void bgwLoadProfiles_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetLoadingDialog(false);
            this.txtImportDirectory.Focus();

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                CallClosing();
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Trimming on read means validation, the server call and the client import all receive the
        /// path without surrounding spaces.
        /// </summary>
        public string WindowsDirectoryPath
        {
            get
            {
                return windowsDirectoryPath.Trim();
            }

            set
            {
                // Every assignment, including one from Browse_Click, passes through
                // DirectoryExt.EnsureNotMappedDrive before it is stored and announced.
                windowsDirectoryPath = DirectoryExt.EnsureNotMappedDrive(value);
                Changed("WindowsDirectoryPath");
            }
        }

        public bool ApplyProfileToAll
        {
            get
            {
                return applyProfileToAll;
            }

            set
            {
                applyProfileToAll = value;
                Changed("ApplyProfileToAll");
            }
        }

        public List<AldenoProfile> Profiles
        {
            get { return profiles; }

            set
            {
                profiles = value;
                Changed("Profiles");
            }
        }

        /// <summary>
        /// The setter raises no change for Profile itself. It rebuilds AttributeDecorators, which
        /// does raise a change.
        /// </summary>
        public AldenoProfile Profile
        {
            get { return profile; }

            set
            {
                profile = value;
                LoadProfileAttributes();
            }
        }

        public List<AldenoAttributeModel> AttributeDecorators
        {
            get { return attributeDecorators; }

            set
            {
                attributeDecorators = value;
                Changed("AttributeDecorators");
            }
        }

        /// <summary>
        /// Wraps each attribute of the current profile in a new AldenoAttributeModel. Profile must
        /// be non-null when this is called.
        /// </summary>
        public void LoadProfileAttributes()
        {
            AttributeDecorators = Profile.Attributes.ConvertAll(attribute => { return new AldenoAttributeModel(attribute); });
        }

        /// <summary>
        /// Runs on the worker thread after LoadCabinets has finished. Control updates are queued to
        /// the dispatcher, while error messages are added directly.
        /// </summary>
        private void LoadProfiles()
        {
            List<AldenoProfile> allProfiles;
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    allProfiles = client.DocGetAllProfiles();

                    if (allProfiles != null)
                    {
                        // Queued with BeginInvoke, so the worker does not wait for the combo box
                        // to be filled.
                        this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Profiles = new List<AldenoProfile>(allProfiles);
                            cboProfiles.ItemsSource = Profiles;
                            cboProfiles.DisplayMemberPath = "DisplayName";

                            if (Profiles.Count > 0)
                            {
                                // The handler is attached only when profiles exist. Setting
                                // SelectedIndex then raises it: if the first profile's ID differs
                                // from the placeholder's, Profile and the attribute items are set
                                // there, and the next line assigns Profile again either way.
                                cboProfiles.SelectionChanged += Profiles_SelectionChanged;
                                cboProfiles.SelectedIndex = 0;
                                Profile = cboProfiles.SelectedItem as AldenoProfile;
                            }
                        }));
                    }

                    // An empty list adds an error, so the load completion closes the control.
                    if (allProfiles.Count == 0)
                    {
                        AddErrorMessage(string.Format("{0}:  {1}", StringExt.GetStringFromResource("UserControlImportFromWindowsUnableToLoadProfiles"), StringExt.GetStringFromResource("UserControlImportFromWindowsNoProfilesExist")));
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Failed to talk to server in LoadProfiles");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", StringExt.GetStringFromResource("ERROR_COMMUNICATION_WITH_SERVER"), ex.Message));
                }
                catch (FaultException<AldenoServerError> aldenoServerError)
                {
                    AldenoUtil.RunServerErrorHandler(aldenoServerError.Detail);
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Unhandled exception in LoadProfiles()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", StringExt.GetStringFromResource("UserControlImportFromWindowsUnableToLoadProfiles"), ex.Message));
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
        }

       

        /// <summary>
        /// Ignores a null selection and a reselection with the same ProfileID. Otherwise it
        /// rebuilds the attributes and binds the item control to the new list.
        /// </summary>
        private void Profiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AldenoProfile newProfile = cboProfiles.SelectedItem as AldenoProfile;

            if (newProfile != null && newProfile.ProfileID != this.Profile.ProfileID)
            {
                Profile = newProfile;
                this.icProfileAttributes.ItemsSource = AttributeDecorators;
            }
        }        
        #endregion

        /// <summary>
        /// Raised with true by the close button and by CallClosing.
        /// </summary>
        public event Action<bool> CloseOutAction;

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        public delegate void DialogClosingDelegate();

        public event DialogClosingDelegate DialogClosing;

        /// <summary>
        /// DialogClosing is raised before CloseOutAction, and each fires only if it has
        /// subscribers.
        /// </summary>
        private void CallClosing()
        {
            if (DialogClosing != null)
            {
                DialogClosing();
            }

            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Always read from resources. Assignments are accepted and ignored.
        /// </summary>
        public string Title
        {
            get { return StringExt.GetStringFromResource("ImportFromWindows"); }
            set { }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by each settable property except Profile and the window properties.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            Import();
        }

        /// <summary>
        /// Runs on the UI thread. On failure, the path text is focused and selected so the user can
        /// retype it. The cabinet ID is recorded before the worker starts.
        /// </summary>
        private void Import()
        {
            if (DataIsValid())
            {
                if (!this.cabinetIDs.Contains(cabinet.CabinetID))
                {
                    this.cabinetIDs.Add(cabinet.CabinetID);
                }

                BackgroundWorker bgwImport = new BackgroundWorker();
                bgwImport.DoWork += new DoWorkEventHandler(bgwImport_DoWork);
                bgwImport.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgwImport_RunWorkerCompleted);
                
               
                SetImportingDialog(true);
                bgwImport.RunWorkerAsync();
            }
            else
            {
                this.txtImportDirectory.Focus();
                this.txtImportDirectory.SelectAll();
            }
        }

        /// <summary>
        /// Decides where the import runs. On the server machine it is delegated to the service and
        /// polled; otherwise it runs here through AldenoImportExport. In both cases it first
        /// refuses to start when an import is already running in that place.
        /// </summary>
        private void bgwImport_DoWork(object sender, DoWorkEventArgs e)
        {
            bool importIsCurrentlyRunning = false;

            //Check to see if the server is where the client is running.
            bool bIsServer = ServerTaskClientExt.CheckIfServer();

            if (bIsServer == true)
            {
                //Check to see if an import is already running.
                ServerImportStatus importStatus = ImportStatus();
                if (importStatus != null && importStatus.CurrentlyPerformingImport == true)
                    importIsCurrentlyRunning = true;
            }
            else
            {
                if (AldenoImportExport.importCurrentlyRunningOnClient == true)
                    importIsCurrentlyRunning = true;
            }

            // The message box is shown synchronously on the UI thread. After returning, the
            // completion handler still hides the overlay and shows any errors already in the list.
            if (importIsCurrentlyRunning)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, StringExt.GetStringFromResource("ImportAlreadyRunning"), StringExt.GetStringFromResource("ImportFromWindows"));
                }));
                return;
            }
            if (bIsServer == true)
            {
                //Since there's no import running when we get here start it on the server.
                ServerImportStatus status = ImportStatus();
                //run on server and update status as needed
                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // If the endpoint is not found, the failure is only logged. The polling
                        // below then gets a null status and stops at once, leaving errorMessages
                        // as it was.
                        client.ImportFromWindowsOnServer(WindowsDirectoryPath, cabinet.CabinetID, ApplyProfileToAll, Profile, SkipDuplicateNamedDrawers);
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        DebugLogger.WriteLine("UserControlImportFromWindows", "Failed to talk to server in bgwImport_DoWork");
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> aldenoServerError)
                    {
                        AldenoUtil.RunServerErrorHandler(aldenoServerError.Detail);
                    }
                    finally
                    {
                        if (client != null)
                        {
                            client.Close();
                        }
                    }
                }


                //loop trying to get the import status. Once it has completed we will break out of the loop.
                while (true)
                {
                    // Stops when no status can be read or the server reports it is idle. A null
                    // status leaves the previous error list in place.
                    status = ImportStatus();
                    if (status == null || status.CurrentlyPerformingImport == false)
                    {
                        if (status != null)
                        {
                            errorMessages = status.ErrorMessages;
                        }
                        break;
                    }

                    // Reports through the same dispatcher-marshalled methods that the static
                    // events use.
                    UpdateImportingDialog(status.DrawersImported, status.DrawerTotal);
                    UpdateImportingDialogFileStatus(status.FilesImported);

                    // Polls every 100 ms while DrawerTotal is still 0, then every 5 seconds once a
                    // total is known.
                    if (status.DrawerTotal == 0)
                        Thread.Sleep(100);
                    else
                        Thread.Sleep(5000);
                }
            }
            else
            {
                // Blocks this worker thread until the client import finishes. It passes the port
                // of the most recent server and the current user's ID. Progress arrives through
                // the static events subscribed in UserControl_Loaded.
                errorMessages = AldenoImportExport.ImportFromWindows(weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port, WindowsDirectoryPath, cabinet.CabinetID, ApplyProfileToAll, Profile, SkipDuplicateNamedDrawers, AldenoUser.Current.UserID);
            }
        }

        /// <summary>
        /// Returns the status, or null after an endpoint or server fault. Any other exception
        /// propagates to the worker and reaches bgwImport_RunWorkerCompleted as e.Error.
        /// </summary>
        private ServerImportStatus ImportStatus()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.GetServerImportStatus();
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Failed to talk to server in bgwImport_DoWork");
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> aldenoServerError)
                {
                    AldenoUtil.RunServerErrorHandler(aldenoServerError.Detail);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A worker exception is shown on its own and skips the error list. Otherwise the list left
        /// by the import is shown when it is not empty.
        /// </summary>
        private void bgwImport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetImportingDialog(false);
            if (e.Error != null)
            {
                DebugLogger.WriteException(e.Error);
                WindowExceptionViewer.Show(Application.Current.MainWindow, e.Error.Message);
                return;
            }

            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
            }
        }

        /// <summary>
        /// The pattern accepts a drive letter followed by a colon and a backslash, or a leading
        /// double backslash. For example, "C:\Data" and "\\host\share" pass, while "Data\Sub"
        /// fails. The second check uses the trimmed path, but its message shows the raw text box
        /// contents.
        /// </summary>
        private bool DataIsValid()
        {
            if (!Regex.IsMatch(this.WindowsDirectoryPath, "^([a-zA-Z]{1}:\\\\|\\\\\\\\)"))
            {
                System.Windows.MessageBox.Show(StringExt.GetStringFromResource("UserControlImportFromWindowsCorrectPath"), StringExt.GetStringFromResource("UserControlImportFromWindowsMessageBoxTitle"));
                return false;
            }
            else if (!Directory.Exists(this.WindowsDirectoryPath))
            {
                System.Windows.MessageBox.Show(string.Format(StringExt.GetStringFromResource("UserControlImportFromWindowsDirectoryDoesNotExist"), txtImportDirectory.Text), StringExt.GetStringFromResource("UserControlImportFromWindowsMessageBoxTitle"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the Windows Forms folder dialog with new-folder creation turned off. Only a
        /// confirmed choice replaces the path, and it goes through the property setter.
        /// </summary>
        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog browser = new System.Windows.Forms.FolderBrowserDialog();
            browser.Description = StringExt.GetStringFromResource("UserControlImportFromWindowsFolderBrowserDialogDescription");
            browser.ShowNewFolderButton = false;
            System.Windows.Forms.DialogResult result = browser.ShowDialog();
            
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.WindowsDirectoryPath = browser.SelectedPath;
            }
        }

        /// <summary>
        /// Set to null when the selection is not an AldenoCabinet.
        /// </summary>
        private void Cabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.cabinet = cboCabinets.SelectedItem as AldenoCabinet;
        }
    }
}
