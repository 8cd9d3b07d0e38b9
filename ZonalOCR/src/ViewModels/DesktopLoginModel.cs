/*
 * Runs the login window: DesktopLoginModel discovers servers, holds the server, credential and
 * account-type choices, checks the server's version and the user's rights, and records the
 * connection in ServerConnection, while LoginModel picks between it and OnlineLoginModel. The
 * login command shows a wait dialog and runs authorization on a background task. Back on the UI
 * thread it either saves settings and opens MainWindow or shows a message mapped from the
 * LogInResult. Both models read and write the shared UserSettings.Instance, and DialogActivity
 * messages sent over the MvvmLight messenger around the wait dialog also drive IsDialogMode.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using BusinessLogic;
using BusinessLogic.Login;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Settings;
using pelvaLia;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using RegistryAndPathUtils;
using System.Threading.Tasks;
using ZonalOCR.Common;
using ZonalOCR.Helpers;
using ZonalOCR.Properties;
using ZonalOCR.Constants;
using ZonalOCR.Messaging;
using ZonalOCR.Views;
using LogInResult = ZonalOCR.Constants.LogInResult;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// Bound by the login view; most setters raise PropertyChanged only on a real change, and
    /// Authorized makes blocking server calls, which is why LoginModel calls it from a background
    /// task.
    /// </summary>
    public class DesktopLoginModel : ViewModelBase
    {
        /// <summary>
        /// Chooses whether Address and Port read from SelectedServer or from the manual fields.
        /// </summary>
        private DesktopServersType _desktopServerType;
        private readonly ObservableCollection<ServerInfo> servers = new ObservableCollection<ServerInfo>();
        private ServerInfo selectedServer;
        private string _userName;
        private string _password;
        private string manualAddress = "192.168.0.";
        private int manualPort = 4321;
        /// <summary>
        /// Backs IsWindowsAccount and decides DesktopLoginType.
        /// </summary>
        private bool isWindowsAccount;

        public ICommand LoadServers { get; set; }
        public ICommand LoginWithWindowsAccount { get; set; }

        public DesktopLoginModel()
        {
            // Settings are loaded before discovery, so Servers is still empty here and a saved
            // server lands in the manual fields with ManualServer mode; LoginModel may call
            // LoadSettings again once the list is filled.
            LoadSettings();
            LoadServers = new RelayCommand(DoLoadServers);
            // Discovery runs once, synchronously, during construction; the LoadServers command
            // repeats it on demand.
            DoLoadServers();
        }

        public event Action<Window> OnWindowsLogin;

        public ObservableCollection<ServerInfo> Servers
        {
            get { return servers; }
        }

        public bool ManualServer
        {
            get { return _desktopServerType == DesktopServersType.ManualServer; }
        }

        public bool ServerFromList
        {
            get { return _desktopServerType == DesktopServersType.ServerFromList; }
        }

        public DesktopServersType DesktopServerType
        {
            get { return _desktopServerType; }
            set
            {
                if (_desktopServerType == value) return;
                _desktopServerType = value;
                // ServerFromList and ManualServer are derived from this value, so their bindings
                // are notified as well.
                RaisePropertyChanged(() => DesktopServerType);
                RaisePropertyChanged(() => ServerFromList);
                RaisePropertyChanged(() => ManualServer);
            }
        }

        public DesktopLoginType DesktopLoginType
        {
            get { return isWindowsAccount ? DesktopLoginType.Windows : DesktopLoginType.Aldeno; }
        }

        public ServerInfo SelectedServer
        {
            get { return selectedServer; }
            set
            {
                if (selectedServer == value) return;
                selectedServer = value;
                RaisePropertyChanged(() => SelectedServer);
            }
        }

        public string ManualAddress
        {
            get { return manualAddress; }
            set
            {
                manualAddress = value;
                RaisePropertyChanged(() => ManualAddress);
            }
        }

        public int ManualPort
        {
            get { return manualPort; }
            set
            {
                manualPort = value;
                RaisePropertyChanged(() => ManualPort);
            }
        }

        public string Address
        {
            // In list mode this reads SelectedServer, which must be set; in manual mode the
            // ManualAddress text is used as typed.
            get { return DesktopServerType == DesktopServersType.ServerFromList ? SelectedServer.Address : ManualAddress; }
        }

        public int Port
        {
            // Follows the same mode choice as Address, so address and port always come from the
            // same source.
            get { return DesktopServerType == DesktopServersType.ServerFromList ? SelectedServer.Port : ManualPort; }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName == value) return;
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                RaisePropertyChanged(() => Password);
            }
        }

        public bool IsWindowsAccount
        {
            get { return isWindowsAccount; }
            set
            {
                if (isWindowsAccount == value) return;
                isWindowsAccount = value;
                RaisePropertyChanged(() => IsWindowsAccount);
            }
        }

        private void DoLoadServers()
        {
            try
            {
                // Falls back to a local entry so that the discovery port and the logging below
                // always have a value; the fallback is stored in the shared settings.
                if(UserSettings.Instance.MostRecentServer == null)
                    UserSettings.Instance.MostRecentServer = new ServerInfo("127.0.0.1", 4320, "localhost");

                LogHelper.Info("UserSettings.Instance.MostRecentServer:" + UserSettings.Instance.MostRecentServer.AllInfo);

                // The discovery instance is obtained for the port of the most recent server.
                var discovery = ServerDiscovery.GetInstance(UserSettings.Instance.MostRecentServer.Port);
                LogHelper.Info("CreateInstancePorts finished");
                discovery.StartDiscoveringServers();
                // Discovery runs for about 100 ms and blocks the calling thread meanwhile; its
                // Servers list is read only after it has been stopped.
                System.Threading.Thread.Sleep(100);
                discovery.StopDiscoveringServers();
                LogHelper.Info("DiscoveringServers finished");

                // Earlier results are dropped before the new list is built.
                servers.Clear();
                

                // Sorts discovery's own list in place by Name, so Servers ends up in name order.
                discovery.Servers.Sort((s1,s2) => s1.Name.CompareTo(s2.Name));

                foreach (var server in discovery.Servers)
                {
                    // Entries with equal AllInfo are added once; a server reported twice keeps
                    // only its first occurrence in name order.
                    if (!servers.Any(existingServer => server.AllInfo == existingServer.AllInfo))
                    {
                        servers.Add(server);
                        LogHelper.Info("Server is added:" + server.AllInfo);
                    }
                }
                // The discovery helpers are stopped only after the list has been copied.
                discovery.StopSpammers();
                discovery.StopListening();
                LogHelper.Info("DoLoadServers finished");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, leaving Servers with whatever was added
                // before the exception.
                LogHelper.Error(ex);
            }
        }

        private void PresetFieldValues()
        {
            DesktopServerType = DesktopServersType.ManualServer;
            UserName = "Administrator";
            Password = "PASSWORD_PLACEHOLDER";
            manualAddress = "192.168.53.127";
            ManualPort = 4321;
        }

        #region for authorization

        public LogInResult Authorized()
        {
            // Routes by account type: typed credentials for Aldeno, the current Windows identity
            // otherwise; both use the Address and Port of the active server mode.
            if(DesktopLoginType == DesktopLoginType.Aldeno)
                return DesktopLogin(UserName, Password, Address, Port);
            else
                return WindowsLogin(Address, Port);
        }
        
        private LogInResult WindowsLogin(string address, int port)
        {
            // Empty credentials are passed, and the flag makes DesktopLogin resolve the current
            // user's GUID instead.
            return DesktopLogin(string.Empty, string.Empty, address, port, true);
        }

        /// <summary>
        /// Takes the last dot-separated token as the version number, e.g. "5.2.17" gives 17; a
        /// non-numeric last token leaves TryParse's output at 0, which fails the version check.
        /// </summary>
        private int ConvertServerVersion(string version)
        {
            int output = 0;
            var tokens = version.Split('.');
            if (tokens.Length == 0)
                return output;
            int.TryParse(tokens.Last(), out output);
            return output;
        }

        private LogInResult DesktopLogin(string username, string password, string address, int port, bool isWindowsLogin = false)
        {
            // Minimum accepted server version, compared as an integer against the last token of
            // the server's version string.
            var currentVersion = Resources.LogIn_StartServerVersion;

            // Steps run in order and stop at the first failure: fetch the server version, compare
            // versions, resolve the Windows GUID if needed, log in, then check the profile-admin
            // right; shared connection state is written only after all of them pass.
            string serverVersion = DesktopLoginManager.GetServerVersion(address, port);
            if(string.IsNullOrEmpty(serverVersion))
                return LogInResult.ErrorContactingServer; 

            //check server version
            if (ConvertServerVersion(serverVersion) < Convert.ToInt32(currentVersion))
                return LogInResult.InvalidDesktopVersion;
            
            string guid = null;
            if (isWindowsLogin)
            {
                // An exception while reading the current principal and a missing GUID are both
                // reported as UnabledToUseCurrentDomainUser.
                try
                {
                    guid = GetCurrentUserGuid();
                }
                catch
                {
                    return LogInResult.UnabledToUseCurrentDomainUser;
                }

                if(string.IsNullOrEmpty(guid))
                    return LogInResult.UnabledToUseCurrentDomainUser;
            }

            var result = DesktopLoginManager.Login(username, password, address, port, guid);

            // Any non-OK status from the login manager is translated into this application's
            // LogInResult values.
            if (result.Result != LogInResultStatus.OK)
                return result.ConvertToZocrLogInResult();

            if (!DesktopLoginManager.UserCanAdminProfiles(result.UserID, address, port))
                return LogInResult.UserCannotAdminProfiles;

            //assign default values in case of desktop version
            AldenoUser.Current.UserID = result.UserID;
            // These static values hold the active connection; for a Windows login the username and
            // password are empty strings.
            ServerConnection.Username = username;
            ServerConnection.Password = password;
            ServerConnection.Address = address;
            ServerConnection.Port = port;

            return LogInResult.OK;
        }

        private string GetCurrentUserGuid()
        {
            string guid = string.Empty;
            // Exceptions from reading the current principal propagate to DesktopLogin, which
            // catches them.
            var currentUser = System.DirectoryServices.AccountManagement.UserPrincipal.Current;
            // Guid is nullable; when the principal has none an empty string is returned, which
            // DesktopLogin treats as failure.
            if (currentUser.Guid != null && currentUser.Guid.HasValue)
                guid = currentUser.Guid.Value.ToString();
            return guid;
        }

        #endregion

        #region for settings

        /// <summary>
        /// Fills credentials and the server selection from the shared settings and can be called
        /// repeatedly.
        /// </summary>
        public void LoadSettings()
        {
            try
            {
                LogHelper.Info("Desktop Login model load settings");

                UserName = UserSettings.Instance.DefaultUserName;
                LogHelper.Info("UserSettings.Instance.DefaultUserName:" + UserSettings.Instance.DefaultUserName);
                Password = UserSettings.Instance.DefaultUserPassword;

                var serv = UserSettings.Instance.MostRecentServer;
                LogHelper.Info("UserSettings.Instance.MostRecentServer:" + UserSettings.Instance.MostRecentServer);
                // Contains uses ServerInfo's equality; on a match the saved server is selected in
                // list mode, otherwise its address and port are copied to the manual fields.
                if (Servers.Contains(serv))
                {
                    SelectedServer = serv;
                    DesktopServerType = DesktopServersType.ServerFromList;
                    LogHelper.Info("DesktopServerType: DesktopServersType.ServerFromList");
                }
                else
                {
                    // With no saved server the manual fields keep their current values.
                    if (serv != null)
                    {
                        ManualAddress = serv.Address;
                        ManualPort = serv.Port;
                    }
                    DesktopServerType = DesktopServersType.ManualServer;
                    LogHelper.Info("DesktopServerType: DesktopServersType.ManualServer");
                }
                
                LogHelper.Info("Desktop Login model load settings finished");
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so the fields set before the exception keep
                // their new values.
                LogHelper.Error(ex);
            }
        }

        /// <summary>
        /// Writes the credentials, password included, to the shared settings and persists them to
        /// disk.
        /// </summary>
        public void SaveSettings()
        {
            UserSettings.Instance.DefaultUserName = UserName;
            UserSettings.Instance.DefaultUserPassword = Password;

            // SelectedServer takes precedence whenever it is set, whatever DesktopServerType is;
            // otherwise a ServerInfo with an empty name is built from the manual fields.
            if (SelectedServer != null)
                UserSettings.Instance.MostRecentServer = SelectedServer;
            else 
                UserSettings.Instance.MostRecentServer = new ServerInfo(ManualAddress, ManualPort, string.Empty);

            UserSettings.Instance.SaveSettingsToDisk();
        }

        #endregion
    }

    public class LoginModel : ViewModelBase
    {
        /// <summary>
        /// Held weakly so this model does not keep the mediator alive; SetIsOnline skips the update
        /// once the mediator has been collected.
        /// </summary>
        private WeakReference<RegistrationMediator> mediator;
        private LoginType loginType = LoginType.Desktop;
        /// <summary>
        /// Field initializers run before the constructor body, so this instance has already loaded
        /// its settings and run discovery by the time LoadSettings executes.
        /// </summary>
        private DesktopLoginModel desktopLoginModel = new DesktopLoginModel();
        private OnlineLoginModel onlineLoginModel = new OnlineLoginModel();
        private bool rememberMe;
        private LogInResult logInResult = LogInResult.OK;
        private bool isDialogMode;

        public ICommand DoLogin { get; set; }

        public LoginModel(RegistrationMediator mediator)
        {
            LogHelper.Info("Login model creation started");

            this.mediator = new WeakReference<RegistrationMediator>(mediator);

            DoLogin = new RelayCommand<Window>(DoLoginCommand);
            // Follows every DialogActivity on the default messenger, including the ones this model
            // sends around its own wait dialog.
            Messenger.Default.Register<DialogActivity>(this, message => IsDialogMode = message.IsOpened);

            LoadSettings();

            LogHelper.Info("Login model creation finished");
        }

        public LoginType LoginType
        {
            get { return loginType; }
            set
            {
                if (loginType == value) return;
                loginType = value;
                RaisePropertyChanged(() => LoginType);
            }
        }
        
        public DesktopLoginModel DesktopLoginModel
        {
            get { return desktopLoginModel; }
            set { desktopLoginModel = value; }
        }
        
        public OnlineLoginModel OnlineLoginModel
        {
            get { return onlineLoginModel; }
            set { onlineLoginModel = value; }
        }

        public bool RememberMe
        {
            get { return rememberMe; }
            set
            {
                rememberMe = value;
                RaisePropertyChanged(() => RememberMe);
            }
        }

        public LogInResult LogInResult
        {
            get { return logInResult; }
            set {
                logInResult = value;
                RaisePropertyChanged(() => LogInResult);
            }
        }

        public bool IsDialogMode
        {
            get { return isDialogMode; }
            set
            {
                if (isDialogMode == value) return;

                isDialogMode = value;
                RaisePropertyChanged(() => IsDialogMode);
            }
        }

        private void DoLoginCommand(Window window)
        {
            var dialog = new WaitDialog(Resources.Login_AuthentificationWaitMessage);
            dialog.Owner = window;
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
            dialog.Show();
            // Authorization runs on the thread pool so the wait dialog stays responsive; the
            // continuation also runs off the UI thread.
            Task.Factory.StartNew(() => Authorized(window)).ContinueWith(task =>
            {
                var success = false;
                try
                {
                    // Reading Result rethrows any exception from Authorized, wrapped in an
                    // AggregateException; it is logged and reported as Error.
                    success = task.Result;
                }
                catch (Exception ex)
                {
                    LogHelper.Error(ex);
                    LogInResult = LogInResult.Error;
                }
                task.Dispose();
                // Window and dialog work is marshalled back to the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    CommonParameters.Instance.IsLogged = success;
                    dialog.Close();
                    Messenger.Default.Send(new DialogActivity(GetType().Name, false));

                    // Settings are saved only after a successful login; the login window is
                    // hidden, MainWindow is shown, and only then is the login window closed.
                    if (CommonParameters.Instance.IsLogged)
                    {
                        SaveSettings();
                        window.Hide();
                        var main = new MainWindow();
                        main.Show();
                        window.Close();
                    }
                    else
                    {
                        // A failed result is mapped to a resource message; results without one
                        // show no notification.
                        var msg = GetValidationMessage();

                        if (!string.IsNullOrEmpty(msg))
                            NotificationHelper.ShowTopNotificationMessage(msg, window);
                    }
                });
            });
        }

        /// <summary>
        /// Runs on the background task; the result is stored in LogInResult for
        /// GetValidationMessage and returned as the success flag.
        /// </summary>
        private bool Authorized(Window window)
        {
            if(LoginType == LoginType.Online)
            {
                LogInResult = OnlineLoginModel.Authorized(window);
                // The mediator is marked online with the online login type whatever the outcome;
                // the desktop path marks it offline before authorizing.
                SetIsOnline(true, OnlineLoginModel.OnlineLoginType);
            }
            else
            {
                SetIsOnline(false);
                LogInResult = DesktopLoginModel.Authorized();
            }

            return LogInResult == LogInResult.OK;
        }

        private void SetIsOnline(bool isOnline, OnlineLoginType? onlineType = null)
        {
            RegistrationMediator target;
            if (mediator.TryGetTarget(out target))
            {
                target.IsOnline = isOnline;
                if (onlineType.HasValue)
                    target.OnlineLoginType = onlineType.Value;
            }
        }

        #region for settings

        /// <summary>
        /// With auto-login off, DesktopLoginModel keeps what its constructor loaded; otherwise
        /// desktop settings are reloaded now that discovery has filled Servers, and the login type
        /// follows OnlineLoginModel.IsOnline.
        /// </summary>
        private void LoadSettings()
        {
            try
            {
                LogHelper.Info("Login model load settings");

                RememberMe = UserSettings.Instance.AttemptAutoLogin;

                if (!RememberMe)
                    return;

                DesktopLoginModel.LoadSettings();
                OnlineLoginModel.LoadSettings();

                var isOnLine = OnlineLoginModel.IsOnline();
                LoginType = isOnLine ? LoginType.Online : LoginType.Desktop;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        private void SaveSettings()
        {
            try
            {
                // With RememberMe off only this flag is persisted, and stored credentials are left
                // as they were.
                UserSettings.Instance.AttemptAutoLogin = RememberMe;
                if (!RememberMe)
                {
                    UserSettings.Instance.SaveSettingsToDisk();
                    return;
                }
                DesktopLoginModel.SaveSettings();
                // DesktopLoginModel.SaveSettings writes to disk itself; the online model is told
                // whether online was the chosen login type.
                OnlineLoginModel.SaveSettings(LoginType == LoginType.Online);
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
        }

        #endregion

        #region for validation

        /// <summary>
        /// Returns null for OK and for any result not listed, so the caller shows no notification.
        /// </summary>
        private string GetValidationMessage()
        {
            switch (LogInResult)
            {
                case LogInResult.Error:
                    return Resources.LogInResult_Error;
                case LogInResult.ErrorContactingServer:
                    return Resources.LogInResult_ErrorContactingServer;
                case LogInResult.InvalidUserName:
                    return Resources.LogInResult_InvalidUserName;
                case LogInResult.InvalidPassword:
                    return Resources.LogInResult_InvalidPassword;
                case LogInResult.InvalidUserNameOrPassword:
                    return Resources.LogInResult_InvalidUserNameOrPassword;
                case LogInResult.InvalidUserNamePasswordUrl:
                    return Resources.LogInResult_InvalidUserNamePasswordUrl;
                case LogInResult.InvalidSecurityCode:
                    return Resources.LogInResult_InvalidSecurityCode;
                case LogInResult.LimitedAccess:
                    return Resources.ExpressLogin_LimitedAccess;
                case LogInResult.SessionsFull:
                    return Resources.LogInResult_SessionsFull;
                case LogInResult.WindowsUserNotImported:
                    return Resources.LogInResult_WindowsUserNotImported;
                case LogInResult.FailedToImportWindowsUser:
                    return Resources.LogInResult_FailedToImportWindowsUser;
                case LogInResult.UserAlreadyAuthenticated:
                    return Resources.LogInResult_UserAlreadyAuthenticated;
                case LogInResult.UserCannotAdminProfiles:
                    return Resources.LogInResult_UserCannotAdminProfiles;
                case LogInResult.UnabledToUseCurrentDomainUser:
                    return Resources.LogInResult_UnabledToUseCurrentDomainUser;
                case LogInResult.NoLicense:
                    return Resources.LogInResult_NoLicense;
                case LogInResult.InvalidDesktopVersion:
                    // The message is formatted with the minimum accepted server version.
                    return string.Format(Resources.LogInResult_InvalidDesktopVersion, Resources.LogIn_StartServerVersion);
                default:
                    return null;
            }
        }

        #endregion
    }
}
