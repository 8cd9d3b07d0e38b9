/*
 * View-model state for the online sign-in window. It holds the user name, password and optional
 * custom URL, and on Authorized builds an OnlineLoginStrategySelector from them to find the
 * available login types. With no types it reports invalid credentials, with several it swaps to a
 * selection window, and with one it picks that type's strategy to sign in. Accounts, the selected
 * account, the security code and the MFA type are read through the current strategy, so those
 * members depend on a strategy having been resolved first. Credentials and session flags are
 * loaded from and saved to the OnlineUserSettings singleton.
 */
namespace ZonalOCR.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Security;
    using System.Windows;
    using System.Windows.Input;

    using BusinessLogic.Enums;

    using weldeRel.Data;

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.CommandWpf;
    using GalaSoft.MvvmLight.Threading;

    using ZonalOCR.Constants;
    using ZonalOCR.Helpers;
    using ZonalOCR.Properties;
    using ZonalOCR.Utils;
    using ZonalOCR.Views;
    using LogInResult = ZonalOCR.Constants.LogInResult;

    public class OnlineLoginModel : ViewModelBase, INotifyPropertyChanged
    {
        private const string ResendSecurityCodeErrorMessage = "Error occured during resend security code";

        private OnlineLoginStrategy loginStrategy;

        private OnlineLoginStrategySelector loginSelector;

        private Visibility _showLimitedAccess;

        private OnlineLoginType onlineLoginType;

        private string _userName;

        private string _password;

        private bool _hasCustmUrl;

        private string _customUrl;

        /// <summary>
        /// Forwards to the base event, so handlers added through INotifyPropertyChanged and through
        /// ViewModelBase get the same notifications.
        /// </summary>
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }

        public ICommand MultiAccountLogin { get; set; }

        public ICommand ResendSecurityCode { get; set; }

        public event Func<bool> ShowMultiAccountWindow;

        /// <summary>
        /// Limited access is requested by default, but its indicator stays hidden until an
        /// authorization result asks for it.
        /// </summary>
        public OnlineLoginModel()
        {
            this.ResendSecurityCode = new RelayCommand<Window>(this.ResendSecurityCodeCommand);
            this._showLimitedAccess = Visibility.Hidden;
            this.IsLimitedAccess = true;
        }

        /// <summary>
        /// Null until a strategy has been resolved by Authorized or by setting OnlineLoginType.
        /// </summary>
        public ObservableCollection<AldenoUser> OnlineAccounts
        {
            get
            {
                return this.loginStrategy != null ? this.loginStrategy.OnlineAccounts : null;
            }
        }

        public ICollectionView OnlineAccountsView
        {
            get
            {
                return this.loginStrategy != null ? this.loginStrategy.OnlineAccountsView : null;
            }
        }

        public bool IsToResendSecurityCode
        {
            get
            {
                return true;
            }
        }

        protected virtual void Changed(string propertyName)
        {
            this.RaisePropertyChanged(propertyName);
        }

        public Visibility ShowLimitedAccess
        {
            get
            {
                return _showLimitedAccess;
            }

            set
            {
                this._showLimitedAccess = value;
                this.Changed("ShowLimitedAccess");
            }
        }

        /// <summary>
        /// Raises no change notification; its value is copied into the strategy just before each
        /// authorization.
        /// </summary>
        public bool IsLimitedAccess { get; set; }

        /// <summary>
        /// Reads loginStrategy without a null check, so it may only be used once a strategy exists,
        /// as after a resend.
        /// </summary>
        public bool IsMobileAuthenticatonRequire
        {
            get
            {
                return this.loginStrategy.MfaType == EfcoMfaType.MobileAuthenticaton;
            }
        }

        public bool IsEmailAuthenticationRequire
        {
            get
            {
                return this.loginStrategy.MfaType == EfcoMfaType.EmailAuthentication;
            }
        }

        public AldenoUser SelectedAccount
        {
            get
            {
                return this.loginStrategy != null ? this.loginStrategy.SelectedAccount : null;
            }

            // Needs an existing strategy; it also raises SelectedAccountName because that name is
            // derived from the account.
            set
            {
                this.loginStrategy.SelectedAccount = value;
                this.RaisePropertyChanged(() => this.SelectedAccount);
                this.RaisePropertyChanged(() => this.SelectedAccountName);
            }
        }

        /// <summary>
        /// Gives an empty string when no account is selected, including when there is no strategy
        /// yet.
        /// </summary>
        public string SelectedAccountName
        {
            get
            {
                if (this.SelectedAccount == null)
                {
                    return string.Empty;
                }

                return this.SelectedAccount.Name;
            }
        }

        public OnlineLoginType OnlineLoginType
        {
            get
            {
                return this.onlineLoginType;
            }

            // The field is set at once, but the notification may run later on the UI thread. The
            // strategy is re-resolved from the selector and stays null if no selector has been
            // built yet.
            set
            {
                this.onlineLoginType = value;
                DispatcherHelper.CheckBeginInvokeOnUI(() => this.RaisePropertyChanged(() => this.OnlineLoginType));
                this.loginStrategy = this.loginSelector == null ? null : this.loginSelector.GetOnlineLoginStrategy(this.OnlineLoginType);
            }
        }

        public string UserName
        {
            get
            {
                return this._userName;
            }

            set
            {
                if (this._userName == value)
                {
                    return;
                }

                this._userName = value;
                RaisePropertyChanged(() => this.UserName);
            }
        }

        public string Password
        {
            get
            {
                return this._password;
            }

            set
            {
                if (this._password == value)
                {
                    return;
                }

                this._password = value;
                RaisePropertyChanged(() => this.Password);
            }
        }

        public bool HasCustomUrl
        {
            get
            {
                return this._hasCustmUrl;
            }

            set
            {
                this._hasCustmUrl = value;
                this.Changed("HasCustomUrl");
            }
        }

        public string CustomUrl
        {
            get
            {
                return this._customUrl;
            }

            set
            {
                if (this._customUrl == value)
                {
                    return;
                }

                this._customUrl = value;
                RaisePropertyChanged(() => this.CustomUrl);
            }
        }

        public string SecurityCode
        {
            get
            {
                return this.loginStrategy != null ? this.loginStrategy.SecurityCode : null;
            }

            // Writes straight into the strategy, so a strategy must exist.
            set
            {
                this.loginStrategy.SecurityCode = value;
                this.RaisePropertyChanged(() => this.SecurityCode);
            }
        }

        /// <summary>
        /// Login types found by the last discovery in Authorized.
        /// </summary>
        public OnlineLoginType[] LoginStrategies { get; set; }

        /// <summary>
        /// Only ApplicationException is caught and turned into the error banner; other exceptions
        /// reach the caller.
        /// </summary>
        private void ResendSecurityCodeCommand(Window window)
        {
            try
            {
                this.ResendSecurityCodeInternal(window);

                string message = this.GetResendSecurityCodeResultMessage();

                NotificationHelper.ShowTopNotificationMessage(message, window);
            }
            catch (ApplicationException ex)
            {
              ZonalOcrLogger.Logger.Error(ex);
              NotificationHelper.ShowTopNotificationMessage(ResendSecurityCodeErrorMessage, window);
            }
        }

        /// <summary>
        /// Picks the banner text from the strategy's MFA type; when it is neither mobile nor email,
        /// the error text is shown even though the resend raised nothing.
        /// </summary>
        private string GetResendSecurityCodeResultMessage()
        {
            if (this.IsMobileAuthenticatonRequire)
            {
                return Resources.MfaSentQrMessage;
            }
            else if (this.IsEmailAuthenticationRequire)
            {
               return Resources.MfaSentEmailMessage;
            }

            return OnlineLoginModel.ResendSecurityCodeErrorMessage;
        }   

        /// <summary>
        /// Example: on a first call the selector is null, so discovery runs. If it finds two types,
        /// the window is swapped and MultiAppLogIn is returned. If it finds none with a custom URL
        /// set, the result is InvalidUserNamePasswordUrl. If it finds one, that type signs in.
        /// </summary>
        public LogInResult Authorized(Window window)
        {
            // A selector left over from an earlier call (e.g. after the user picked an app) is
            // reused, skipping discovery.
            this.loginStrategy = this.loginSelector == null ? null : this.loginSelector.GetOnlineLoginStrategy(this.OnlineLoginType);

            if (this.loginStrategy != null)
            {
                return this.AuthorizeStrategy(window);
            }

            // The custom URL is normalised only when the option is on; null tells the selector to
            // use its default.
            string customUrl = this.HasCustomUrl ? ReformatCustomUrl(this.CustomUrl) : null;
            this.loginSelector = new OnlineLoginStrategySelector(this.UserName, this.Password, customUrl);

            this.LoginStrategies = this.loginSelector.CheckLoginStrategies().ToArray();

            #region if Show MultiAccount Login View

            if (this.LoginStrategies.Length > 1)
            {
                // Runs on the UI thread, where it hides the login window, shows the app-selection
                // window and then closes the old one. The result below is returned without waiting
                // for it.
                Action showMultiAccountWindow =
                  () =>
                  {
                      window.Hide();

                      LoginSelectOnlineApp loginSelectWindow = new LoginSelectOnlineApp();

                      loginSelectWindow.Show();
                      window.Close();
                      window = loginSelectWindow;
                  };
                DispatcherHelper.CheckBeginInvokeOnUI(showMultiAccountWindow);
                return LogInResult.MultiAppLogIn;
            }

            #endregion

            if (this.LoginStrategies.Length == 0)
            {
                // Dropped so the next attempt builds a new selector from the edited credentials
                // instead of reusing the failed one.
                this.loginSelector = null;

                if (customUrl == null)
                {
                    return LogInResult.InvalidUserNameOrPassword;
                }

                return LogInResult.InvalidUserNamePasswordUrl;
            }

            // Writes the backing field to avoid the property setter's notification and its own
            // strategy lookup; the strategy is resolved on the next line.
            this.onlineLoginType = this.LoginStrategies[0];
            this.loginStrategy = this.loginSelector.GetOnlineLoginStrategy(this.OnlineLoginType);

            return this.AuthorizeStrategy(window);
        }

        /// <summary>
        /// The limited-access flag must reach the strategy before it authorizes, and the indicator
        /// is updated from the result afterwards.
        /// </summary>
        private LogInResult AuthorizeStrategy(Window window)
        {
            this.SetPreAuthorizedSettings();

            LogInResult result = this.loginStrategy.Authorized(window);

            this.EnableShowLimitedAccess(result);

            return result;
        }

        private void SetPreAuthorizedSettings()
        {
            this.loginStrategy.LimitedAccess = this.IsLimitedAccess;
        }

        /// <summary>
        /// A result other than the two limited-access ones hides the indicator, clearing any
        /// earlier visible state.
        /// </summary>
        private void EnableShowLimitedAccess(LogInResult result)
        {
            if (result == LogInResult.LimitedAccess || result == LogInResult.SecurityCodeAndLimitedAccess)
            {
                this.ShowLimitedAccess = Visibility.Visible;
            }
            else
            {
                this.ShowLimitedAccess = Visibility.Hidden;
            }
        }

        private void PresetFieldValues()
        {
            this.UserName = "user1@company.example";
            this.Password = "<password>";           
        }

        /// <summary>
        /// Goes through the setters, whose equality checks raise notifications only for changed
        /// values.
        /// </summary>
        public void LoadSettings()
        {
            this.UserName = OnlineUserSettings.Instance.OnlineUsername;

            this.Password = OnlineUserSettings.Instance.OnlinePassword;
        }

        /// <summary>
        /// The account name is overwritten only when an account is selected; otherwise the stored
        /// one is kept. The strategy saves its own settings before the disk write, so they are
        /// included in it.
        /// </summary>
        public void SaveSettings(bool isOnline)
        {
            OnlineUserSettings.Instance.OnlineUsername = this.UserName;

            OnlineUserSettings.Instance.OnlinePassword = this.Password;
            
            if (this.SelectedAccount != null)
            {
                OnlineUserSettings.Instance.OnlineAccountName = this.SelectedAccount.Name;
            }

            OnlineUserSettings.Instance.IsOnline = isOnline;
            if(this.loginStrategy != null)
            {
                this.loginStrategy.SaveStrategySettings();
            }

            OnlineUserSettings.Instance.SaveSettingsToDisk();
        }

        /// <summary>
        /// Reads the persisted flag from settings, not the state of the current session.
        /// </summary>
        public bool IsOnline()
        {
            return OnlineUserSettings.Instance.IsOnline;
        }

        /// <summary>
        /// Needs a resolved strategy; the window argument is not passed on.
        /// </summary>
        private void ResendSecurityCodeInternal(Window window)
        {
            this.loginStrategy.ResendSecurityCode();
        }

        private string ReformatCustomUrl(string customUrl)
        {
            if (!customUrl.StartsWith("https://") && !customUrl.StartsWith("localhost:"))
            {
                customUrl = "https://" + customUrl;
            }

            if (!customUrl.EndsWith("/"))
            {
                customUrl = customUrl + "/";
            }

            return customUrl;
        }
    }
}
