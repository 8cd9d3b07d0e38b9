/*
 * A WPF panel that lets the user choose a database provider other than the locally configured one,
 * fill in MS SQL Server settings when that provider is picked, test the connection, and ask the
 * server to import a database. When it loads, it first asks the server which provider is active;
 * if that differs from the local setting, it shows a restart notice and closes with false.
 * Otherwise it removes the combo item at the configured provider's index, so combo indexes no
 * longer match the enum, and RefreshSelectedProvider maps them back. Import gathers a password and
 * a confirmation, writes the chosen provider and its XML settings into two fields on the UI
 * thread, then runs the server call on a background task that reads those fields. Server calls on
 * worker threads reach the controls only through the Dispatcher, and a wait overlay is shown and
 * hidden around them.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;
using System.ServiceModel;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlImportDatabase.xaml
    /// </summary>
    public partial class UserControlImportDatabase : UserControl, IClosableInPageControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Events

        /// <summary>
        /// Reports how the panel ended: true after a successful import, false after cancel, a
        /// required restart or a failed import.
        /// </summary>
        public event Action<bool> CloseOutAction;

        public delegate void DialogClosingDelegate();

        public event DialogClosingDelegate DialogClosing;

        /// <summary>
        /// Raises DialogClosing before CloseOutAction, passing the result only to CloseOutAction.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (DialogClosing != null)
                DialogClosing();

            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        #endregion

        #region Properties

        public Window CurentWindow { get; set; }

        /// <summary>
        /// Returns the localized title from resources; assigned values are ignored.
        /// </summary>
        public string Title
        {
            get { return StringExt.GetStringFromResource("UserControlImportDatabaseTitle"); }
            set { }
        }

        #endregion

        #region Dependency Properties


        #endregion

        #region Commands


        #endregion

        #region Fields

        /// <summary>
        /// Built by RefreshSelectedProviderSettings on the UI thread just before the import task
        /// starts; ImportThread sends it to the server.
        /// </summary>
        private string _dbSettingsXml = string.Empty; /// The database settings XML in text
        /// <summary>
        /// Holds the enum value after the combo index shift is undone, not the raw SelectedIndex.
        /// </summary>
        private AldenoDatabaseProviderSelection _selectedProvider; /// The selected provider to import

        #endregion

        #region Property Change Notification

        /// <summary>
        /// Event the is raised when a object's property is changed.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Changeds the specified property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void Changed(string propertyName)
        {
            /// Only fire the event is the event is not null
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));  /// Fire the PropertyChanged event, pass in the property name
        }

        #endregion


        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlImportDatabase" /> class.
        /// </summary>
        public UserControlImportDatabase()
        {
            InitializeComponent();

            // Setup waits for Loaded so the server check can close the panel before the options
            // are prepared.
            this.Loaded += new RoutedEventHandler(UserControlImportDatabase_Loaded);
        }

        private void SetupOptions()
        {
            // The item at the configured provider's index is removed, so only a different provider
            // can be chosen. If the setting is 1 and the items stand for 0, 1 and 2, the remaining
            // items stand for 0 and 2.
            cmbDatabaseProvider.Items.RemoveAt(ServerSettings.Instance.SelectedDatabaseProviderInt);
            // Selecting index 0 fires SelectionChanged, which sets the MS SQL group's visibility
            // for the first remaining item.
            cmbDatabaseProvider.SelectedIndex = 0;            
        }

        private void ShowHideDatabaseOptions()
        {
            // SelectedItem can be null; the null-conditional then compares null to the Uid and the
            // MS SQL group is collapsed.
            var item = (ComboBoxItem)cmbDatabaseProvider.SelectedItem;

            gbxDatabaseOptionsMSSQL.Visibility = item?.Uid == "ComboBoxItem_mssql" ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Methods


        #endregion

        #region Methods(Private)

        private void Import()
        {
            // The import needs three steps in order: the password panel, then the log-off warning,
            // then the background import.
            var password = new UserControlRequirePasswordWithWarning(StringExt.GetStringFromResource("UserControlImportDatabaseWarningMessage"),
                                                                     StringExt.GetStringFromResource("UserControlImportDatabaseWarningMessageTitle"));

            // The import proceeds only when the password panel closes with true and the user then
            // clicks OK on the warning; any other answer does nothing.
            password.CloseOutAction += b =>
                                       {
                                           if (b && MessageBoxResult.OK == MessageBox.Show(
                                                Window.GetWindow(this),
                                                StringExt.GetStringFromResource("UserControlImportDatabaseLogOfUsersMessage"),
                                                StringExt.GetStringFromResource("UserControlImportDatabaseLogOfUsersMessageTitle"),
                                                MessageBoxButton.OKCancel,
                                                MessageBoxImage.Warning))
                                           {
                                               // Control values are read here on the UI thread,
                                               // because ImportThread runs on a worker and uses
                                               // only the fields.
                                               RefreshSelectedProviderSettings();
                                               SetWaitDialogStatus(StringExt.GetStringFromResource("UserControlImportDatabaseStatusImporting"));

                                               // The continuation runs whether or not the import
                                               // task faulted, so the overlay is hidden either way.
                                               // The panel closes with false if the task faulted.
                                               Task.Factory.StartNew(ImportThread).ContinueWith(t => this.Dispatcher.BeginInvoke(new Action(
                                                   () =>
                                                   {
                                                       SetWaitDialogStatus(String.Empty);
                                                       if (t.IsFaulted)
                                                       {
                                                           var viewer = new WindowExceptionViewer {Owner = Window.GetWindow(this)};

                                                           // GetBaseException unwraps the task's
                                                           // AggregateException, so the viewer shows the
                                                           // innermost exception.
                                                           viewer.ShowDialog(t.Exception.GetBaseException().ToString());
                                                       }
                                                       CloseOutAction(!t.IsFaulted);
                                                   })));
                                           }
                                       };

            var dialog = new WindowModalDialog(password);

            dialog.ShowDialog(Window.GetWindow(this));
        }

        private void ImportThread()
        {
            // Runs on a thread-pool thread, so it must not touch any control.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // Endpoint-not-found and typed server faults are logged or handled and
                        // then rethrown, so every failure faults the task.
                        client.ServerImportDatabase(_selectedProvider, _dbSettingsXml);
                    }
                    catch (EndpointNotFoundException exc)
                    {
                        DebugLogger.WriteException(exc);
                        throw;
                    }
                    catch (FaultException<AldenoServerError> exc)
                    {
                        AldenoUtil.RunServerErrorHandler(exc.Detail);
                        throw;
                    }
                    finally
                    {
                        // The client is closed in finally, so this also happens when the exception
                        // is rethrown.
                        if (client != null)
                            client.Close();
                    }
                }
        }

        private void RefreshSelectedProvider()
        {
            // SelectedIndex counts positions in the shortened list, one item fewer than the enum.
            var i = cmbDatabaseProvider.SelectedIndex;
                            
            // Indexes at or past the removed slot are shifted up by one. With the setting at 1,
            // index 0 maps to 0 and index 1 maps to 2.
            _selectedProvider = (AldenoDatabaseProviderSelection)(i >= ServerSettings.Instance.SelectedDatabaseProviderInt ? i + 1 : i);
        }

        private void RefreshSelectedProviderSettings()
        {
            RefreshSelectedProvider();

            // The SQLite case adds no children, so only an empty Settings element is sent.
            var xRoot = new XElement("Settings");

            switch (_selectedProvider)
            {
                case AldenoDatabaseProviderSelection.SQLite:

                    break;
                case AldenoDatabaseProviderSelection.MsSql:

                    xRoot.Add(new XElement("ServerAddress", txtSqlServerAddress.Text));
                    xRoot.Add(new XElement("DatabaseName", txtSqlServerDatabaseName.Text));
                    // bool.ToString writes "True" or "False"; an unset radio button counts as
                    // false.
                    xRoot.Add(new XElement("IntegratedAuthentication", rdbMsSqlUseIntegratedAuthentication.IsChecked.GetValueOrDefault().ToString()));
                    xRoot.Add(new XElement("UserName", txtSqlUserName.Text));
                    xRoot.Add(new XElement("UserPassword", pwdMsSqlPassword.Password));
                    // The custom connection string is sent only when its checkbox is ticked;
                    // otherwise the element is empty.
                    xRoot.Add(new XElement("CustomConnectionString", chkMsSqlUseConnectionString.IsChecked.GetValueOrDefault() ? txtSqlCustomConnectionString.Text : string.Empty));

                    break;
            }

            _dbSettingsXml = xRoot.ToString();
        }

        private void TestMsSqlConnection()
        {
            // Called from a worker task, so the overlay update is posted to the UI thread by
            // SetWaitDialogStatus.
            SetWaitDialogStatus(StringExt.GetStringFromResource("DatabaseProviderConnectionTesting"));

            var result = string.Empty;
            var userPassword = string.Empty;
            var serverAddress = string.Empty;
            var serverDatabaseName = string.Empty;
            var userName = string.Empty;
            var customConnectionString = string.Empty;
            var integratedAuthentication = false;

            // Invoke blocks until the UI thread has copied the control values, so the locals are
            // filled before the server call.
            Dispatcher.Invoke(new Action(
                () =>
                    {
                        userPassword = pwdMsSqlPassword.Password;
                        userName = txtSqlUserName.Text;
                        serverAddress = txtSqlServerAddress.Text;
                        serverDatabaseName = txtSqlServerDatabaseName.Text;
                        customConnectionString = txtSqlCustomConnectionString.Text;
                        integratedAuthentication = rdbMsSqlUseIntegratedAuthentication.IsChecked.GetValueOrDefault();
                    }));

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // The server returns error text; an empty or whitespace result is treated as
                    // success further down.
                    result = client.TestMsSqlConnection(serverAddress,
                                              serverDatabaseName,
                                              integratedAuthentication,
                                              userName,
                                              userPassword,
                                              customConnectionString);
                }
                catch (EndpointNotFoundException exc)
                {
                    DebugLogger.WriteException(exc);
                    // The exception text becomes the result, so the endpoint failure is shown in
                    // the exception viewer.
                    result = exc.ToString();
                }
                catch (FaultException<AldenoServerError> exc)
                {
                    AldenoUtil.RunServerErrorHandler(exc.Detail);
                }
                finally
                {
                    // CloseOrAbort is used here in place of a plain Close.
                    client.CloseOrAbort();
                }
            }

            SetWaitDialogStatus(String.Empty);

            // The result dialog is posted back to the UI thread, because this method runs on a
            // worker.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (string.IsNullOrWhiteSpace(result))
                    MessageBox.Show(Window.GetWindow(this),
                                    StringExt.GetStringFromResource("DatabaseProviderConnectionSuccess"),
                                    StringExt.GetStringFromResource("DatabaseProviderConnectionSuccessTitle"),
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);

                else
                {
                    var viewer = new WindowExceptionViewer {Owner = Window.GetWindow(this)};

                    viewer.ShowDialog(result);
                }
            }));
        }

        /// <summary>
        /// Returns true only when the server answers and its provider differs from the local
        /// setting; a communication failure returns false.
        /// </summary>
        private bool IsRestartRequired()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Despite its name, debugLog holds the server's current database provider.
                    var debugLog = client.GetCurrentDatabaseProvider();

                    // Compare the selected database provider with the active database in the server
                    if (ServerSettings.Instance.SelectedDatabaseProvider != debugLog)
                    {
                        // The notice is shown here, before returning true, so the Loaded handler
                        // only needs to close the panel.
                        MessageBox.Show(Window.GetWindow(this),
                                        StringExt.GetStringFromResource("RestartToUseNewDatabaseProvider"),
                                        StringExt.GetStringFromResource("RestartRequired"),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Information);

                        return true;
                    }                           
                }
                catch (EndpointNotFoundException exc)
                {
                    DebugLogger.WriteException(exc);
                }
                catch (FaultException<AldenoServerError> exc)
                {
                    AldenoUtil.RunServerErrorHandler(exc.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }

            return false;
        }
        
        private void SetWaitDialogStatus(string statusText)
        {
            // -1 selects the animated wait image instead of the progress bar.
            SetWaitDialogStatus(statusText, -1);
        }

        /// <summary>
        /// Show/Hide the Wait Windoow
        /// </summary>
        /// <param name="statusText">Status text; if not empty, shows the dialog.</param>
        /// <param name="progress">Progress value; a negative value shows the animated gif instead of the progress bar.</param>
        private void SetWaitDialogStatus(string statusText, int progress)
        {
            // Every change is posted to the UI thread, so this can be called from worker threads.
            this.Dispatcher.BeginInvoke(new Action(()=>
            {
                // A null, empty or whitespace text hides the overlay.
                bool show = !string.IsNullOrWhiteSpace(statusText);

                // Display or hide gif
                if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
                {
                    // Update the content panel
                    spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
                }
                else if (!show || progress > 0)
                {
                    // Update the content panel
                    if (spnlWaitContent.Children.Count > 2) // if there is a gif, remove it
                        spnlWaitContent.Children.RemoveAt(2); // Delete GIF number 3 (Position 2)
                }
                
                // A progress of 0 or less keeps the bar collapsed.
                pgbWaitStatus.Visibility = (progress > 0) ? Visibility.Visible: Visibility.Collapsed;
                // Values outside 0 to 100 are shown as 0, so 150 gives a visible bar at 0, and -1
                // gives a collapsed bar at 0.
                pgbWaitStatus.Value = (progress >= 0 && progress <= 100) ? progress : 0;

                // Show or hide wait box
                waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;

                // Show/hide status label
                txtWaitStatus.Text = statusText;
            }));
        }

        #endregion

        #region Event Handlers

        private void UserControlImportDatabase_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs in the Loaded handler on the UI thread, so the blocking server call holds the
            // UI until it answers.
            if (IsRestartRequired())
            {
                // SetupOptions is skipped, so the combo box keeps all its items when the panel
                // closes here.
                CloseOutAction(false);
                return;
            }

            SetupOptions();
        }        

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancelling reports false and does not contact the server.
            CloseOutAction(false);
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            Import();
        }

        private void cmbDatabaseProvider_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Reruns on every selection change, including the one set by SetupOptions.
            ShowHideDatabaseOptions();
        }

        private void btnTestMsSqlConnection_Click(object sender, RoutedEventArgs e)
        {
            // The connection test runs on a thread-pool task so the UI stays responsive; the
            // task's exceptions are not observed here.
            Task.Factory.StartNew(TestMsSqlConnection);
        }

        #endregion
    }
}
