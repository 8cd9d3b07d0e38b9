/*
 * Provides the WPF panel for creating or editing a single cabinet, bound directly to the cabinet
 * model it is given. The constructor snapshots the editable name, path and retention values so
 * Cancel can write them back, and it enables tabs and panels from server licence settings. On
 * Create, validateCabinetSettings checks the name and path and makes sure a new cabinet carries a
 * permission for the current user. It then saves the cabinet and its permissions, and closes at
 * once or after the permission push-down finishes. Two link handlers run on worker tasks to ask
 * the server to queue every file in the cabinet for OCR or full-text search.
 */
#region Imports
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

using Infragistics.Windows.Controls;

using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using Settings = weldeRel.Settings;

#endregion

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlCabinetDetails.xaml
    /// </summary>
    public partial class UserControlCabinetDetails : UserControl, IClosableInPageControl, INotifyPropertyChanged

    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name, and does nothing when no listener is
        /// attached.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// The model being edited; it is also the DataContext, so edits made through bindings
        /// change it in place.
        /// </summary>
        private AldenoCabinetModel _cab;
        /// <summary>
        /// These backup fields hold the values the model had when the control was built;
        /// CancelButton_Click copies them back.
        /// </summary>
        private string _backupDisplayName = string.Empty;
        private string _backupPath = string.Empty;
        
        private int _backupRetentionDays, _backupRetentionMonths, _backupRetentionYears;
        private SuggestedRetentionAction _backupSuggestedAction;
        private bool _backupProtectFromDelete, _backupProtectFromModify;

        /// <summary>
        /// Replaced by the "new cabinet" title in the constructor when CabID is below 1.
        /// </summary>
        private string _title = "CabinetDetails".GetStringFromResource();
        #endregion

        #region Public Properties
        public Window CurentWindow { get; set; }

        /// <summary>
        /// The setter does not call Changed, so a later change to Title is not announced to
        /// bindings.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        private bool canEnableOCR; 

        /// <summary>
        /// Calls Changed on every set so bound controls can re-evaluate whether OCR options are
        /// enabled.
        /// </summary>
        public bool CanEnableOCR
        {
            get { return canEnableOCR; }
            set { canEnableOCR = value; 
                Changed("CanEnableOCR");}
        }
        #region Constructors
        /// <summary>
        /// Standard constructor
        /// </summary>
        public UserControlCabinetDetails( AldenoCabinetModel cab )
        {
            InitializeComponent();

            _cab = cab;
            this.DataContext = _cab;

            // The snapshot is taken before the default directory is applied for a new cabinet, so
            // Cancel restores the path the model arrived with, not the server default.
            _backupDisplayName = cab.DisplayName;
            _backupPath = cab.Path;
            _backupRetentionDays = cab.RetentionDateDays;
            _backupRetentionMonths = cab.RetentionDateMonths;
            _backupRetentionYears = cab.RetentionDateYears;
            _backupSuggestedAction = cab.RetentionSuggestedAction;
            _backupProtectFromDelete = cab.RetentionProtectDelete;
            _backupProtectFromModify = cab.RetentionProtectModify;

            ucEditPermissions.DocPermissions = _cab;

            // The retention editor is only loaded when retention is licensed; otherwise its tab is
            // simply disabled below.
            if (Settings.ServerSettings.Instance.KeyEnabledRetention)
            {
                ucEditRetention.Doc = _cab;
                ucEditRetention.LoadForCabinet();
            }

            tabRetention.IsEnabled = Settings.ServerSettings.Instance.KeyEnabledRetention;
            tabSecurity.IsEnabled = Settings.ServerSettings.Instance.KeyEnabledRBSecurity;

            // The storage root path can only be edited when ServerTaskClientExt.CheckIfServer
            // reports true; the same check gates the directory test in validation.
            spnlRootPath.IsEnabled = ServerTaskClientExt.CheckIfServer();

            // The add-files links send _cab.CabID to the server, so they are shown only for a
            // cabinet that already has a positive ID.
            pnlAddFilesActions.Visibility = _cab.CabID > 0 ? Visibility.Visible : Visibility.Collapsed;

            spnlWaitContent.Children.Insert(0, new GifImage(new Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif")));

            // if it's a new cabinet change the titles
            if (_cab.CabID < 1)
            {
                _title = "CabinetDetailsNew".GetStringFromResource();
                if (!string.IsNullOrEmpty(Settings.ServerSettings.Instance.NewCabinetDefaultDir))
                {
                    _cab.Path = Settings.ServerSettings.Instance.NewCabinetDefaultDir;
                }
            }


            // OCR is enabled if any one of the six OCR licence keys is on; for example, only
            // KeyEnabledOCR300K set still gives true.
            CanEnableOCR = Settings.ServerSettings.Instance.KeyEnabledOCR120K || Settings.ServerSettings.Instance.KeyEnabledOCR300K || Settings.ServerSettings.Instance.KeyEnabledOCR600K
                || Settings.ServerSettings.Instance.KeyEnabledOCR12M || Settings.ServerSettings.Instance.KeyEnabledOCR18M || Settings.ServerSettings.Instance.KeyEnabledOCR24M;

            chkOpenAllowsEdit.IsChecked = _cab.Cabinet.OpenCanEditProfiles;

        }
        #endregion
        #endregion

        #region Private Methods

        /// <summary>
        /// Shows the message and switches to the General tab so the error is visible even if the
        /// user was on another tab.
        /// </summary>
        private void DisplayInvalidNameError(string errorText)
        {
            txtblkInvalidName.Text = errorText;
            txtblkInvalidName.Visibility = Visibility.Visible;
            tabGeneral.IsSelected = true;
        }

        private void DisplayInvalidPathError()
        {
            txtblkInvalidPath.Visibility = Visibility.Visible;
            tabGeneral.IsSelected = true;
        }

        /// <summary>
        /// Called at the start of each validation pass so errors from an earlier attempt do not
        /// stay on screen.
        /// </summary>
        private void ResetErrors()
        {
            txtblkInvalidName.Text = string.Empty;
            txtblkInvalidName.Visibility = Visibility.Collapsed;
            txtblkInvalidPath.Visibility = Visibility.Collapsed;
        }


        

        /// <summary>
        /// Returns false if the name or path fails; both checks always run, so both errors can show
        /// at once.
        /// </summary>
        private bool validateCabinetSettings()
        { 
            bool isValid = true; 
            ResetErrors(); 

            // The trimmed name is written back to the model, so the saved name has no outer spaces
            // even when validation fails.
            _cab.DisplayName = _cab.DisplayName.Trim();
            // An empty return means the name passed; any other string is the message shown to the
            // user.
            string returnValue = _cab.DisplayName.IsWindowsSafeName( false ); 
             
            if( returnValue == string.Empty )
            {
                // see if this cabinet name matches an existing one that isn't the one we're editing 
                if( CabinetNameAlreadyExists() ) 
                { 
                    returnValue = "UserControlCabinetDetailsDuplicateNameExists".GetStringFromResource(); 
                    DisplayInvalidNameError(returnValue); 
                    isValid = false; 
                } 
            }
            else
            {
                DisplayInvalidNameError(returnValue);
                isValid = false;
            }

            // The path is checked only on the server side and only when not empty; an empty path
            // passes validation.
            txtStoragePath.Text = txtStoragePath.Text.Trim(); 
            if( ServerTaskClientExt.CheckIfServer() && ( txtStoragePath.Text != string.Empty )) 
            { 
                // a given path must exist 
                if(!Directory.Exists(txtStoragePath.Text) )
                { 
                    DisplayInvalidPathError(); 
                    isValid = false; 
                } 
            } 

            // Runs whatever the validation result, so a new cabinet's permission list may gain an
            // entry even when Create is then refused.
            EnsureCurrentUserAccess();

            return isValid;
        }

        /// <summary>
        /// Compares names case-insensitively and skips the cabinet with the same ID. Editing
        /// cabinet 5 named "Invoices" ignores cabinet 5 "invoices" but reports cabinet 7 "INVOICES"
        /// as a duplicate.
        /// </summary>
        private bool CabinetNameAlreadyExists()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<AldenoCabinet> cabList = new List<AldenoCabinet>(client.CabinetGetList(false, GetCabinetsOption.GetTopLest));

                    foreach( var cab in cabList ) 
                    { 
                        if( _cab.DisplayName.ToLower() == cab.Name.ToLower() 
                            && _cab.CabID != cab.CabinetID ) 
                        { 
                            // Returning inside the try still runs the finally block, so the client
                            // is closed on this path too.
                            return true; 
                        } 
                    } 
                    
                    return false; 
                }
                catch (EndpointNotFoundException exc)
                {
                    DebugLogger.WriteLine("UserControlEditDocProfile", "Failed to talk to server in CabinetNameAlreadyExists");
                    DebugLogger.WriteException(exc);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> serverEx)
                {
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception exc)
                {
                    DebugLogger.WriteException(exc);
                }
                finally
                {
                    if (client != null)
                    {
                        client.Close();
                    }
                }
            }

            // Reached only after a caught exception, so if the server cannot be reached the name
            // counts as not taken.
            return false; 
        }



        

        #endregion

        #region Events
        #region Control Events
        /// <summary>
        /// Raised with true after a successful save and false on cancel; the host decides how to
        /// close the control.
        /// </summary>
        public event Action<bool> CloseOutAction;

        
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction.Invoke(result);
            }
        }

        /// <summary>
        /// For a new cabinet, checks whether any permission entry names the current user or one of
        /// the user's groups. If none does, it adds a full-rights entry for the user so the creator
        /// is not locked out.
        /// </summary>
        private void EnsureCurrentUserAccess()
        {
            // only do this if we're creating a new cabinet
            if (_cab.CabID < 1)
            {
                bool foundCurrentUser = false;

                HashSet<long> userIds = new HashSet<long>();
                userIds.Add(AldenoUser.Current.UserID);
                // Group IDs are read from each group's UserID, so a permission granted to a group
                // the user belongs to counts as access.
                AldenoUser.Current.Groups.ForEach(g => userIds.Add(g.UserID));
                
                foreach(var perm in _cab.Permissions)
                {
                    if (userIds.Contains(perm.User.UserID))
                    {
                        foundCurrentUser = true;
                        break;
                    }
                }

                if (!foundCurrentUser)
                {
                    // build the admin permissions
                    var perms = _cab.Permissions;

                    perms.Add(new AldenoCabinetPermissionsModel(new AldenoCabinetPermissions()
                    {
                        UserCanAdmin = true,
                        UserCanDelete = true,
                        UserCanEdit = true,
                        UserCanOpen = true,
                        UserCanEditCabinet = true,
                        UserCanPurgeItemsInCabinet = true,
                        UserCanViewCabinet = true,
                        UserID = AldenoUser.Current.UserID

                    }) { User = AldenoUser.Current });
                }
            }
        }

        /// <summary>
        /// Runs on a worker task. Dispatcher.Invoke blocks until the user answers the prompt on the
        /// UI thread, and the server call then runs off the UI thread.
        /// </summary>
        void AddFilesToOcr()
        {
            bool addFiles = false;
            bool success = false;

            this.Dispatcher.Invoke((Action)(() =>
            {
                this.Cursor = Cursors.Wait;
                addFiles = MessageBoxResult.Yes == MessageBox.Show("CabinetDetailAddFilesToOcrPrompt".GetStringFromResource(),
                    "CabinetDetailAddFilesPromptTitle".GetStringFromResource(),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

            }));

            if (addFiles)
            {
                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        success = client.CabinetAddAllFilesToOcrQueue(_cab.CabID);
                    }
                    catch (EndpointNotFoundException exc)
                    {
                        DebugLogger.WriteException(exc);
                    }
                    catch (FaultException<AldenoServerError> serverEx)
                    {
                        AldenoUtil.RunServerErrorHandler(serverEx.Detail);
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

            // BeginInvoke queues the cursor reset and success message on the UI thread without
            // waiting; the cursor is reset even when the user said No or the call failed.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                this.Cursor = Cursors.Arrow;
                if (success)
                {
                    MessageBox.Show("CabinetDetailAddFilesToOcrMessage".GetStringFromResource(),
                        "CabinetDetailAddFilesTitle".GetStringFromResource(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }));
        }

        /// <summary>
        /// Starts the process to add all of the files to the FTS queue.
        /// </summary>
        void AddFilesToFts()
        {
            // Same flow as AddFilesToOcr, but it calls the full-text queue method and uses
            // full-text resource strings.
            bool addFiles = false;
            bool success = false;
            
            this.Dispatcher.Invoke((Action)(() =>
            {
                this.Cursor = Cursors.Wait;
                addFiles = MessageBoxResult.Yes == MessageBox.Show("CabinetDetailAddFilesToFtsPrompt".GetStringFromResource(),
                    "CabinetDetailAddFilesPromptTitle".GetStringFromResource(),
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

            }));

            if( addFiles )
            {
                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        success = client.CabinetAddAllFilesToFtsQueue(_cab.CabID);
                    }
                    catch (EndpointNotFoundException exc)
                    {
                        DebugLogger.WriteException(exc);
                    }
                    catch (FaultException<AldenoServerError> serverEx)
                    {
                        AldenoUtil.RunServerErrorHandler(serverEx.Detail);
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

            this.Dispatcher.BeginInvoke((Action)(() => 
            {
                this.Cursor = Cursors.Arrow;
                if (success)
                {
                    MessageBox.Show("CabinetDetailAddFilesToFtsMessage".GetStringFromResource(),
                        "CabinetDetailAddFilesTitle".GetStringFromResource(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Information);
                }
            }));
        }
        #endregion        
       

        /// <summary>
        /// Wired to the permissions editor in UserControl_Loaded; the wait overlay stays up until
        /// the finished event arrives.
        /// </summary>
        private void OnPushDownPermissionsStarted()
        {
            SetWaitDialog(true);
        }

        /// <summary>
        /// This is where the control closes when push-down was checked, because CreateButton_Click
        /// skips closing in that case.
        /// </summary>
        private void OnPushDownPermissionsFinished()
        {
            SetWaitDialog(false);
            CallClosing(true);
        }

        /// <summary>
        /// Disables the main content while the overlay is visible so no second save can start
        /// during the push-down.
        /// </summary>
        private void SetWaitDialog(bool showWait)
        {
            stackPanelContentArea.IsEnabled = showWait ? false : true;
            grdWait.Visibility = showWait ? Visibility.Visible : Visibility.Collapsed;
        }
       
        private void GetPathWhenEmpty()
        {
            // Get the cabinet base directory from the server and keep it
            // in the storage path textbox tag property as a place holder.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    string basePath = client.CabinetGetPathWhenEmpty();
                    // A null or empty answer, or a failed call, leaves the Tag as it was.
                    if (!string.IsNullOrEmpty(basePath))
                    {
                        txtStoragePath.Tag = basePath;
                    }
                }
                catch (EndpointNotFoundException exc)
                {
                    DebugLogger.WriteException(exc);
                }
                catch (FaultException<AldenoServerError> serverEx)
                {
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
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
        #endregion

        #region Event Handlers
        #region Control Events
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on Loaded and removed on Unloaded so repeated loads do not attach the
            // handlers twice.
            ucEditPermissions.PushDownPermissionsStarted += OnPushDownPermissionsStarted;
            ucEditPermissions.PushDownPermissionsFinished += OnPushDownPermissionsFinished;

            this.TextBoxCabinetName.Focus();
            this.TextBoxCabinetName.SelectAll();

            // The retention checkbox starts checked when any retention part is nonzero; for
            // example 0 years, 6 months, 0 days gives checked.
            chkApplyRetention.IsChecked = _cab.RetentionDateYears > 0 || _cab.RetentionDateMonths > 0 || _cab.RetentionDateDays > 0;

            // Makes a server call on the UI thread each time the control loads.
            GetPathWhenEmpty();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ucEditPermissions.PushDownPermissionsStarted -= OnPushDownPermissionsStarted;
            ucEditPermissions.PushDownPermissionsFinished -= OnPushDownPermissionsFinished;
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            // The cabinet is saved before its permissions. When push-down is checked, closing
            // waits for OnPushDownPermissionsFinished instead of happening here.
            if (validateCabinetSettings())
            {                
                // An unset checkbox state counts as false.
                _cab.Cabinet.OpenCanEditProfiles = chkOpenAllowsEdit.IsChecked.GetValueOrDefault();
                _cab.SaveToServer();
                ucEditPermissions.SavePermissions();
                if (!ucEditPermissions.PushDownPermissionsIsChecked)
                {
                    CallClosing(true);
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Reloads server settings before the model is rolled back.
            Settings.ServerSettings.RefreshFromServer();

            // Undo any changes
            _cab.DisplayName = _backupDisplayName;
            // Only the snapshotted fields are rolled back; permission edits and the
            // open-allows-edit flag are not part of the snapshot.
            _cab.Path = _backupPath;
            _cab.RetentionDateDays = _backupRetentionDays;
            _cab.RetentionDateMonths = _backupRetentionMonths;
            _cab.RetentionDateYears = _backupRetentionYears;
            _cab.RetentionSuggestedAction = _backupSuggestedAction;
            _cab.RetentionProtectDelete = _backupProtectFromDelete;
            _cab.RetentionProtectModify = _backupProtectFromModify;

            CallClosing(false);
        }
        #endregion
        #endregion

        private void btnBrowseRootPath_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDialog = new System.Windows.Forms.FolderBrowserDialog();
            folderDialog.Description = "UserControlCabinetDetailsSelectCabinetPath".GetStringFromResource();
            folderDialog.ShowNewFolderButton = true;
            System.Windows.Forms.DialogResult result = folderDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The model is changed only when the user confirms the dialog with OK; cancelling
                // the dialog leaves the path untouched.
                _cab.Path = folderDialog.SelectedPath;
            }
        }

        /// <summary>
        /// Every click, whether it checks or unchecks the box, clears all three retention parts to
        /// zero.
        /// </summary>
        private void chkApplyRetention_Click(object sender, RoutedEventArgs e)
        {
            _cab.RetentionDateYears = 0;
            _cab.RetentionDateMonths = 0;
            _cab.RetentionDateDays = 0;
        }

        private void lnkAddFilesToOcr_Click(object sender, RoutedEventArgs e)
        {
            // Started on a worker task so the server request does not block the UI; AddFilesToOcr
            // marshals its own UI work back through the Dispatcher.
            Task.Factory.StartNew(new Action(AddFilesToOcr));
        }

        private void lnkAddFilesToFts_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the OCR link, for the full-text search queue.
            Task.Factory.StartNew(new Action(AddFilesToFts));
        }
    }
}
