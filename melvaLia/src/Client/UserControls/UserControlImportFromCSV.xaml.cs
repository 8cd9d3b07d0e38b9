/*
 * A WPF control that imports drawers from a CSV file into a cabinet the user picks, after the user
 * maps each attribute of a chosen profile, and the drawer name, to a column of the file. On load a
 * background worker fetches the cabinets (on the UI thread through the dispatcher) and then the
 * profiles; any load errors collected in errorMessages are shown and the control closes itself.
 * LoadMappableHeaders turns the file's header row or column count into choice lists that begin
 * with placeholder entries, and picking a column fills a short sample preview. Import validates
 * the choices, then runs AldenoImportExport.ImportDrawersFromCSV on a second worker while the
 * static UpdateImportStatus event drives the progress panel through SetWaitDialogStatus.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Xml.Linq;
using System.ComponentModel;
using weldeRel.Ext;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using System.Windows.Threading;
using System.Linq;
using weldeRel.Util;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using weldeRel.Classes.Util;
using weldeRel.GUI;
using weldeRel.GUI.Client;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlImportFromCSV : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// Signature of DialogClosing, raised with no arguments by CallClosing when loading fails.
        /// </summary>
        public delegate void DialogClosingDelegate();

        private List<string> errorMessages = new List<string>();
        private List<string> importResults = new List<string>();
        /// <summary>
        /// Every cabinet an import has been started into during this control's life, each ID listed
        /// once; read back through CabinetIDs.
        /// </summary>
        private List<long> cabinetIDs;
        private AldenoCabinet cabinet;

        private List<string> samplesTest = new List<string>();

        private AldenoProfile profile = new AldenoProfile();
        private List<AldenoProfile> profiles;

        private List<string> drawerNameMappings;
        private string selectedDrawerNameMapping;

        /// <summary>
        /// One model per profile attribute, built by LoadMappingDecorators; each holds that
        /// attribute's column choices, its selection and its sample values.
        /// </summary>
        private List<AldenoImportMappingModel> mappingDecorators;

        private string windowsDirectoryPath = string.Empty;
        /// <summary>
        /// Read by LoadMappableHeaders, LoadSampleData and the import, so headers must be reloaded
        /// whenever it changes.
        /// </summary>
        private bool useFirstLineAsHeader;
        private bool skipDuplicateDrawers;

        public UserControlImportFromCSV()
        {
            InitializeComponent();            

            // initialize collections
            profiles = new List<AldenoProfile>();
            cabinetIDs = new List<long>();

            // databinding stuff
            dpnlMain.DataContext = this;
        }

        public List<long> CabinetIDs

        {
            get { return cabinetIDs; }
        }

        #region load methods
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {            
            // UpdateImportStatus is reached through the type, so it is static; subscribing here
            // and unsubscribing on unload stops it from calling into this control after it leaves
            // the tree.
            AldenoImportExport.UpdateImportStatus += UpdateImportingDialog;
            LoadData();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            AldenoImportExport.UpdateImportStatus -= UpdateImportingDialog;
        }

        public List<string> DrawerNameMappings
        {
            get
            {
                return drawerNameMappings;
            }
            set
            {
                drawerNameMappings = value;
                Changed("DrawerNameMappings");                
            }            
        }

        public string SelectedDrawerNameMapping
        {
            get
            {
                return selectedDrawerNameMapping;
            }
            set
            {
                selectedDrawerNameMapping = value;                
                Changed("SelectedDrawerNameMapping");                
            }
        }

        public AldenoProfile Profile
        {
            get
            {
                return profile;
            }
            set
            {
                profile = value;
                // No change notification is raised here; the setter rebuilds MappingDecorators for
                // the new profile, and those new models have no column choices until
                // LoadMappableHeaders runs again.
                LoadMappingDecorators();
            }
        }

        public List<AldenoImportMappingModel> MappingDecorators
        {
            get
            {
                return mappingDecorators;
            }
            set
            {
                mappingDecorators = value;
                Changed("MappingDecorators");
            }
        }
 

        public string WindowsDirectoryPath
        {
            get
            {
                return windowsDirectoryPath.Trim();
            }
            set
            {
                // The getter trims, but the class's own methods read the stored field directly.
                windowsDirectoryPath = value.EnsureNotMappedDrive();
                Changed("WindowsDirectoryPath");
            }
        }

        public bool UseFirstLineAsHeader
        {
            get
            {
                return useFirstLineAsHeader;
            }
            set
            {
                useFirstLineAsHeader = value;
                Changed("UseFirstLineAsHeader");
            }
        }

        public bool SkipDuplicateDrawers
        {
            get
            {
                return skipDuplicateDrawers;
            }
            set
            {
                skipDuplicateDrawers = value;
                Changed("SkipDuplicateDrawers");
            }
        }

        private void LoadData()
        {
            BackgroundWorker bgwLoadList = new BackgroundWorker();
            bgwLoadList.DoWork += (a, b) => { bgwLoadData(); };

            bgwLoadList.RunWorkerCompleted += bgwLoadData_RunWorkerCompleted;

            // Errors from an earlier load are dropped so that only this load's failures decide
            // whether the control closes.
            errorMessages.Clear();
            SetLoadingDialog(true);

            bgwLoadList.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. LoadCabinets fills cboCabinets, so it has to run on the UI
        /// thread, and Invoke blocks until it returns. LoadProfiles then calls the server from the
        /// worker and only hands its combo box updates to the dispatcher.
        /// </summary>
        private void bgwLoadData()
        {
            // cabinets load on the UI thread and finish before profiles are loaded
            Dispatcher.Invoke(DispatcherPriority.Background, new Action(LoadCabinets));

            LoadProfiles();
        }

        private void LoadCabinets()
        {            
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoCabinet> cabinets = new List<AldenoCabinet>(client.CabinetGetList(true, weldeRel.Commands.GetCabinetsOption.USER_LOCATION_ONLY));
                    
                    // Drops the entry with CabinetID 0 from the choices; if no such entry exists,
                    // Find returns null and Remove leaves the list unchanged.
                    cabinets.Remove(cabinets.Find(c => c.CabinetID == 0));
                    cboCabinets.ItemsSource = cabinets;

                    if (cabinets.Count > 0)
                    {
                        cboCabinets.SelectedIndex = 0;
                    }
                    else
                    {
                        // An empty cabinet list counts as a load error, so
                        // bgwLoadData_RunWorkerCompleted shows it and closes the control.
                        AddErrorMessage(string.Format("{0}:  {1}", "UserControlImportFromWindowsUnableToLoadCabinets".GetStringFromResource(), "UserControlImportFromCSVNoCabinetsExist".GetStringFromResource()));
                    }
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Failed to talk to server in LoadCabinets()");
                    DebugLogger.WriteException(ex);

                    AddErrorMessage(string.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), ex.Message));
                }
                catch (FaultException<weldeRel.Commands.AldenoServerError> ex)
                {
                    // Server faults go to their own error handler and are not added to
                    // errorMessages, so they do not close the control.
                    ex.Detail.RunServerErrorHandler();
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Unhandled exception in LoadCabinets()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", "UserControlImportFromWindowsUnableToLoadCabinets".GetStringFromResource(), ex.Message));
                }
                finally
                {
                    client.CloseOrAbort();
                }
            }
        }

        private void LoadProfiles()
        {
            List<AldenoProfile> allProfiles;

            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    allProfiles = client.DocGetAllProfiles();

                    if (allProfiles != null)
                    {
                        // The server call has already returned on the worker; only the combo box
                        // work is queued to the UI thread, and it may run after the worker has
                        // finished.
                        Dispatcher.BeginInvoke(new System.Action(() =>
                            {
                                profiles = new List<AldenoProfile>(allProfiles);
                                cboProfiles.ItemsSource = profiles;
                                cboProfiles.DisplayMemberPath = "DisplayName";
                                
                                // set the default selected profile
                                if (profiles.Count > 0)
                                {
                                    // The handler is attached only once a list exists, so nothing
                                    // reacts to selection changes before the profiles arrive.
                                    cboProfiles.SelectionChanged += Profiles_SelectionChanged;
                                    cboProfiles.SelectedIndex = 0; // trigger Profiles_SelectionChanged to load profile attributes
                                    Profile = cboProfiles.SelectedItem as AldenoProfile;
                                }                               
                            }));
                    }

                    if (allProfiles.Count == 0)
                        AddErrorMessage(string.Format("{0}:  {1}", "UserControlImportFromWindowsUnableToLoadProfiles".GetStringFromResource(), "UserControlImportFromWindowsNoProfilesExist".GetStringFromResource()));
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Failed to talk to server in LoadProfiles");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", "ERROR_COMMUNICATION_WITH_SERVER".GetStringFromResource(), ex.Message));
                }
                catch (FaultException<weldeRel.Commands.AldenoServerError> ex)
                {
                    ex.Detail.RunServerErrorHandler();
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteLine("UserControlImportFromWindows", "Unhandled exception in LoadProfiles()");
                    DebugLogger.WriteException(ex);
                    AddErrorMessage(string.Format("{0}:  {1}", "UserControlImportFromWindowsUnableToLoadProfiles".GetStringFromResource(), ex.Message));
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
        
        private void Profiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AldenoProfile newProfile = cboProfiles.SelectedItem as AldenoProfile;

            // Ignores a cleared selection and a reselection of the profile already loaded,
            // compared by ProfileID, so the mappings and samples are kept.
            if (newProfile != null && newProfile.ProfileID != profile.ProfileID)
            {
                Profile = newProfile;                
                // Passing false rebuilds the attribute column lists from the current file but
                // keeps the drawer-name selection, which does not depend on the profile.
                LoadMappableHeaders(false);
                ResetSamples();
                icImportMappings.ItemsSource = MappingDecorators;

                // The attribute mapping panel is hidden when the profile has no attributes to map.
                dpnlProfileAttributes.Visibility = Profile.Attributes.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void bgwLoadData_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            SetLoadingDialog(false);
            txtImportDirectory.Focus();

            // Any error gathered during loading is shown in one dialog, and the control then
            // closes, because without cabinets or profiles nothing can be imported.
            if (errorMessages.Count > 0)
            {
                ShowErrorDialog();
                CallClosing();
            }
        }

        public void LoadMappingDecorators()
        {
            // Creates one mapping model per profile attribute and subscribes LoadSampleData to
            // each, so choosing a column for an attribute refreshes that attribute's preview.
            MappingDecorators = Profile.Attributes.ConvertAll<AldenoImportMappingModel>(a => new AldenoImportMappingModel(a));

            foreach (AldenoImportMappingModel decorator in mappingDecorators)
            {
                decorator.SelectedMappingChanged += LoadSampleData;
            }
        }

        private void LoadSampleData(AldenoImportMappingModel decorator)
        {
            // reset
            List<string> samples = new List<string>();

            // Entries 0 and 1 are the "select a mapping" and "ignore" placeholders added by
            // LoadMappableHeaders; no column belongs to them, so the previous samples stay as they
            // are.
            if (decorator.SelectedMapping == null || decorator.SelectedMapping == decorator.Mappings[0] || decorator.SelectedMapping == decorator.Mappings[1])
                return;

            string selectedMapping = decorator.SelectedMapping;

            // The file is reopened for each preview, using the header setting that built the
            // choice lists.
            using (var reader = new CsvReader(new StreamReader(windowsDirectoryPath), useFirstLineAsHeader))
            {
                int i = 0;
                reader.DefaultParseErrorAction = ParseErrorAction.RaiseEvent;
                reader.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
                reader.SkipEmptyLines = true;

                // ReadNextRecord is called before the counter is checked, so one more record is
                // read than used; at most four values are taken, and ". . ." is appended after
                // them.
                while (reader.ReadNextRecord() && i < 4)
                {                    
                    int fieldIndex = -1;

                    if (useFirstLineAsHeader)
                    {
                        // strip brackets
                        string mappingName = selectedMapping.Substring(1, selectedMapping.Length - 2);
                        // Header choices are stored as "<name>", so removing the first and last
                        // characters gives the header again: "<Price>" becomes "Price". A result
                        // of -1 yields an empty sample.
                        fieldIndex = reader.GetFieldIndex(mappingName);
                    }
                    else
                    {
                        // Without a header row the choices are two placeholders followed by one
                        // entry per column, so the choice position minus 2 is the zero-based
                        // field: "<Column 3>" at position 4 reads field 2.
                        fieldIndex = (decorator.Mappings.IndexOf(decorator.SelectedMapping) - 2);
                    }

                    samples.Add(fieldIndex == -1 ? string.Empty : reader[fieldIndex]);
                    ++i;
                }

                samples.Add(". . .");
            }

            decorator.Samples = samples;
        }

        /// <summary>
        /// While waiting, the main panel is disabled and the loading overlay is shown; false
        /// reverses both.
        /// </summary>
        private void SetLoadingDialog(bool showWait)
        {
            dpnlMain.IsEnabled = !showWait;
            grdLoading.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Rereads the file already chosen; used when the profile changes or the header setting
        /// changes.
        /// </summary>
        private bool LoadMappableHeaders(bool resetdrawerNameHeaderSelection)
        {
            return LoadMappableHeaders(windowsDirectoryPath, resetdrawerNameHeaderSelection);
        }

        /// <summary>
        /// Used by Browse_Click with a newly picked file that is not stored yet; it always resets
        /// the drawer-name choice.
        /// </summary>
        private bool LoadMappableHeaders(string fileName)
        {
            return LoadMappableHeaders(fileName, true);
        }
        
        private bool LoadMappableHeaders(string fileName, bool resetdrawerNameHeaderSelection)
        {
            // copy file headers into the mapping lists
            try
            {
                // With no file chosen it returns false without a message, so a profile chosen
                // before any file leaves its attributes without column choices.
                if (string.IsNullOrEmpty(fileName))
                {
                    return false;
                }

                List<string> mappableHeaders = new List<string>();

                using (var reader = new CsvReader(new StreamReader(fileName), useFirstLineAsHeader))
                {
                    reader.DefaultParseErrorAction = ParseErrorAction.RaiseEvent;
                    reader.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
                    reader.SkipEmptyLines = true;

                    // With a header row the choices use the header texts; otherwise they are
                    // numbered by the column count the reader reports.
                    if (useFirstLineAsHeader)
                    {
                        string[] headers = reader.GetFieldHeaders();

                        for (int i = 0; i < headers.Length; i++)
                        {
                            mappableHeaders.Add(string.Format("<{0}>", headers[i]));
                        }
                    }
                    else
                    {
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // For a file with three columns this gives "<Column 1>", "<Column 2>"
                            // and "<Column 3>".
                            mappableHeaders.Add(string.Format("<{0}>", string.Format("Column {0}", i + 1)));
                        }
                    }
                }

                // Every attribute receives its own new list: the "select a mapping" and "ignore"
                // placeholders, then the columns. Its selection goes back to the first
                // placeholder, which DataIsValid rejects until a column or "ignore" is picked.
                foreach (AldenoImportMappingModel decorator in mappingDecorators)
                {
                    List<string> itemsSource = new List<string>();
                    itemsSource.Add("UserControlImportFromCSVSelectAMapping".GetStringFromResource());
                    itemsSource.Add("UserControlImportFromCSVIgnoreMapping".GetStringFromResource());

                    
                    foreach (string header in mappableHeaders)
                    {
                        itemsSource.Add(header);
                    }
                        
                    decorator.Mappings = itemsSource;
                    decorator.SelectedMapping = itemsSource[0];
                }

                if (resetdrawerNameHeaderSelection)
                {
                    // The drawer-name list has only the "select a mapping" placeholder, because
                    // the name cannot be ignored; that single offset is why the import subtracts 1
                    // from its position instead of 2.
                    List<string> nameMappableHeadersPsuedoList = new List<string>();
                    nameMappableHeadersPsuedoList.Add("UserControlImportFromCSVSelectAMapping".GetStringFromResource());
                    
                    foreach (string header in mappableHeaders)
                    {
                        nameMappableHeadersPsuedoList.Add(header);
                    }

                    DrawerNameMappings = nameMappableHeadersPsuedoList;
                    SelectedDrawerNameMapping = nameMappableHeadersPsuedoList[0];
                }
            }
            catch (Exception ex)
            {
                // Any failure opening or parsing the file is shown and reported as false, so
                // Browse_Click keeps the previous file.
                WindowExceptionViewer.Show(Application.Current.MainWindow, ex.Message);
                return false;
            }

            return true;
        }
        #endregion

        #region standard dialog stuff
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region Closing
        public event Action<bool> CloseOutAction;
        public event DialogClosingDelegate DialogClosing;

        /// <summary>
        /// Raises DialogClosing and then asks the host to close through CloseOutAction with true;
        /// Close_Click raises only CloseOutAction.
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
        
        #endregion closing

        #region Implemented Interface methods
        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "UserControlImportFromCSVTitle".GetStringFromResource(); }
            // Assignments are ignored; the title always comes from the resources.
            set { return; }
        }

        #endregion

        #region validation and import
        private bool DataIsValid()
        {
            if (string.IsNullOrEmpty(windowsDirectoryPath))
            {
                System.Windows.MessageBox.Show("UserControlImportFromCSVCSVFileIsInvalid".GetStringFromResource(), "UserControlImportFromCSVMessageBoxTitle".GetStringFromResource());
                return false;
            }

            // The drawer name must point at a real column; position 0 is the placeholder.
            if (selectedDrawerNameMapping == drawerNameMappings[0])
            {
                System.Windows.MessageBox.Show("UserControlImportFromCSVDrawerNameHasNotBeenMapped".GetStringFromResource(), "UserControlImportFromCSVMessageBoxTitle".GetStringFromResource());
                return false;
            }

            foreach (AldenoImportMappingModel decorator in mappingDecorators)
            {
                // Only the "select a mapping" placeholder fails; an attribute set to "ignore" at
                // position 1 passes.
                if (decorator.SelectedMapping == decorator.Mappings[0])
                {
                    System.Windows.MessageBox.Show("UserControlImportFromCSVAllAttributesMustBeMapped".GetStringFromResource(), "UserControlImportFromCSVMessageBoxTitle".GetStringFromResource());
                    return false;
                }
            }

            return true;
        }

        private void ResetSamples()
        {
            foreach (AldenoImportMappingModel decorator in mappingDecorators)
            {
                // New empty lists clear each preview, since earlier samples came from another
                // file, profile or header setting.
                decorator.Samples = new List<string>();
            }
        }

        private void AddErrorMessage(string error)
        {
            errorMessages.Add(error);
        }

        private void ShowErrorDialog()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("UserControlImportFromWindowsErrorsOccurred".GetStringFromResource());

            foreach (string message in errorMessages)
            {
                // Each collected error goes on its own tab-indented line under the resource
                // heading.
                sb.AppendFormat("\t- {0}\n", message);
            }

            WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString());
        }

        private void ShowImportResultsDialog()
        {
            StringBuilder sb = new StringBuilder();

            foreach (string message in importResults)
            {
                sb.AppendLine(message);
            }

            WindowExceptionViewer.Show(Application.Current.MainWindow, sb.ToString(), "UserControlImportFromCSVImportResults".GetStringFromResource());
        }
        #endregion

        #region event handlers
       private void Cabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            cabinet = cboCabinets.SelectedItem as AldenoCabinet;
        }

        private void UseFirstLineAsHeader_Checked(object sender, RoutedEventArgs e)
        {
            // Switching between header names and numbered columns changes every choice text, so
            // both the attribute lists and the drawer-name list are rebuilt and the previews
            // cleared.
            LoadMappableHeaders(true);
            ResetSamples();
            // Reassigning ItemsSource makes the items control show the current MappingDecorators
            // list.
            icImportMappings.ItemsSource = MappingDecorators;
        }

        private void UseFirstLineAsHeader_Unchecked(object sender, RoutedEventArgs e)
        {
            LoadMappableHeaders(true);
            ResetSamples();
            icImportMappings.ItemsSource = MappingDecorators;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
                CloseOutAction(true);
        }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            ofd.Title = "UserControlImportFromCSVSelectCSVFile".GetStringFromResource();
            ofd.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";

            // The headers are read from the new file before WindowsDirectoryPath is set; because
            // of the short-circuit, the path is stored only if a file was picked and its headers
            // loaded.
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK && !string.IsNullOrEmpty(ofd.FileName) && LoadMappableHeaders(ofd.FileName))
            {
                WindowsDirectoryPath = ofd.FileName;
                ResetSamples();
                icImportMappings.ItemsSource = MappingDecorators;
            }
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            Import();
        }

        private void Import()
        {
            if (DataIsValid())
            {
                // The cabinet is recorded when the import starts, even if the import then fails.
                if (!cabinetIDs.Contains(cabinet.CabinetID))
                    cabinetIDs.Add(cabinet.CabinetID);

                BackgroundWorker bgwImport = new BackgroundWorker();
                bgwImport.DoWork += bgwImport_DoWork;
                bgwImport.RunWorkerCompleted += bgwImport_RunWorkerCompleted;

                // Starts the wait panel with a status text and no progress value, which shows the
                // animated bar.
                SetWaitDialogStatus("UserControlImportFromWindowsImportDrawerBeginningStatus".GetStringFromResource());
                bgwImport.RunWorkerAsync();
            }
        }

        private void bgwImport_DoWork(object sender, DoWorkEventArgs e)
        {
            // The drawer-name column is its position in drawerNameMappings minus the one
            // placeholder: "<Name>" at position 2 is field 1. The returned lines replace
            // importResults, which ShowImportResultsDialog prints.
            importResults = AldenoImportExport.ImportDrawersFromCSV(windowsDirectoryPath, weldeRel.Settings.UserSettings.Instance.MostRecentServer.Port, cabinet, (drawerNameMappings.IndexOf(selectedDrawerNameMapping) - 1), selectedDrawerNameMapping, skipDuplicateDrawers, useFirstLineAsHeader, mappingDecorators, Profile, AldenoUser.Current.UserID);
        }

        private void bgwImport_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An empty status text hides the wait panel whether or not the import succeeded.
            SetWaitDialogStatus(string.Empty);
            if (e.Error != null)
            {
                DebugLogger.WriteException(e.Error);
                WindowExceptionViewer.Show(Application.Current.MainWindow, e.Error.Message);
                return;
            }
            ShowImportResultsDialog();
        }

        private void UpdateImportingDialog(long current, long total)
        {
            // The count is shown one-based, so a first report with current 0 and total 10 reads 1
            // of 10.
            string msg = string.Format("UserControlImportFromWindowsImportDrawerStatus".GetStringFromResource(), current + 1, total);
            // A total of zero counts as complete and avoids dividing by zero; current 4 of total
            // 10 gives 40.
            double pct = total == 0 ? 100 : ((double)current / (double)total) * 100;

            SetWaitDialogStatus(msg, (int)pct);
        }

        /// <summary>
        /// A progress of -1 asks for the animated bar in place of the progress bar.
        /// </summary>
        private void SetWaitDialogStatus(string statusText)
        {
            SetWaitDialogStatus(statusText, -1);
        }

        private void SetWaitDialogStatus(string statusText, int progress)
        {
            // Computed before queuing, so an empty or null text always hides the panel when the
            // queued action runs.
            bool show = !string.IsNullOrEmpty(statusText);

            // The changes are queued to the dispatcher, so this can be called from threads other
            // than the UI thread.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // The panel's first two children are left alone; the animated bar is added as a
                // third child only for a status without progress, and at most once.
                if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
                {
                    spnlWaitContent.Children.Add(new weldeRel.GUI.GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if (!show || progress > 0)
                {
                    if (spnlWaitContent.Children.Count > 2)
                    {
                        spnlWaitContent.Children.RemoveAt(2);
                    }
                }

                pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
                // Values outside 0 to 100, including -1, are shown as 0.
                pgbWaitStatus.Value = progress >= 0 && progress <= 100 ? progress : 0;
                waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                txtWaitStatus.Text = statusText;
            }));
        }
        #endregion
    }
}
