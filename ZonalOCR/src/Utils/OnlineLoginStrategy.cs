using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using BusinessLogic.Enums;
using BusinessLogic.Login;
using weldeRel.Data;
using ZonalOCR.Constants;
using LogInResult = ZonalOCR.Constants.LogInResult;

namespace ZonalOCR.Utils
{
    /// <summary>
    /// Log-in to one online service (Teldarix, GovCloud, Teldarix UK or a custom address) through
    /// BusinessLogic's express login manager: check the credentials (with the security code and the limited
    /// access choice the service may ask for), let the user choose among the accounts the user holds
    /// there, then open the session with the chosen account.
    /// </summary>
    public class OnlineLoginStrategy
    {
        private readonly string userName;
        private readonly string password;
        private ExpressLoginManager.TokenInfo tokenInfo;

        public OnlineLoginStrategy(OnlineLoginType onlineLoginType, string userName, string password, string apiUrl)
        {
            OnlineLoginType = onlineLoginType;
            this.userName = userName;
            this.password = password;
            ApiUrl = apiUrl;
            OnlineAccounts = new ObservableCollection<AldenoUser>();
            OnlineAccountsView = CollectionViewSource.GetDefaultView(OnlineAccounts);
        }

        public OnlineLoginType OnlineLoginType { get; private set; }

        public string ApiUrl { get; private set; }

        public bool LimitedAccess { get; set; }

        public string SecurityCode { get; set; }

        public EfcoMfaType MfaType { get; private set; }

        public ObservableCollection<AldenoUser> OnlineAccounts { get; private set; }

        public ICollectionView OnlineAccountsView { get; private set; }

        public AldenoUser SelectedAccount { get; set; }

        /// <summary>
        /// True when the service knows these credentials (it answered, or asked for a second factor).
        /// </summary>
        public bool CanConnect()
        {
            ExpressLoginManager.TokenInfo token;
            ExpressLoginManager.UtopiaError error;
            return ExpressLoginManager.IsUserCanConnect(userName, password, ApiUrl, SecurityCode, LimitedAccess, out token, out error)
                   != ConnectionResults.NotConnected;
        }

        public LogInResult Authorized(Window window)
        {
            ExpressLoginManager.UtopiaError error;
            var connection = ExpressLoginManager.IsUserCanConnect(userName, password, ApiUrl, SecurityCode, LimitedAccess, out tokenInfo, out error);

            if (connection == ConnectionResults.NotConnected)
            {
                return LogInResult.InvalidUserNameOrPassword;
            }

            if (connection == ConnectionResults.MfaRequired)
            {
                return GetMfaResult(error);
            }

            if (SelectedAccount == null)
            {
                var accounts = ExpressLoginManager.GetAvailableLogins(tokenInfo.AccessToken, ApiUrl);
                if (accounts == null || accounts.Count == 0)
                {
                    return LogInResult.NoLicense;
                }

                OnlineAccounts.Clear();
                foreach (var account in accounts)
                {
                    OnlineAccounts.Add(account);
                }

                // With several accounts the user picks one in the list and logs in again.
                if (accounts.Count > 1)
                {
                    return LogInResult.MultiAccountLogIn;
                }

                SelectedAccount = accounts[0];
            }

            var result = ExpressLoginManager.Login(userName, password, (int)SelectedAccount.UserID, ApiUrl,
                tokenInfo.AccessToken, tokenInfo.RefreshToken);
            return result.ConvertToZocrLogInResult();
        }

        public void ResendSecurityCode()
        {
            ExpressLoginManager.ResendCode(userName, password, ApiUrl);
        }

        /// <summary>
        /// Remembers the service and the second-factor token for the next start.
        /// </summary>
        public void SaveStrategySettings()
        {
            OnlineUserSettings.Instance.OnlineUrl = ApiUrl;
            if (tokenInfo != null)
            {
                OnlineUserSettings.Instance.MfaToken = tokenInfo.MfaToken;
            }
        }

        /// <summary>
        /// The service names what it still needs; the message says whether the code went by e-mail
        /// or is read from the mobile app.
        /// </summary>
        private LogInResult GetMfaResult(ExpressLoginManager.UtopiaError error)
        {
            var message = error != null ? (error.Message ?? string.Empty) : string.Empty;
            MfaType = message.IndexOf("mail", System.StringComparison.OrdinalIgnoreCase) >= 0
                ? EfcoMfaType.EmailAuthentication
                : EfcoMfaType.MobileAuthenticaton;

            var requirement = error != null ? error.Id : null;
            switch (requirement)
            {
                case FailedAuthenticationRequirementsEnum.LimitedAccess:
                    return LogInResult.LimitedAccess;
                case FailedAuthenticationRequirementsEnum.SecurityCodeAndLimitedAccess:
                    return LogInResult.SecurityCodeAndLimitedAccess;
                case FailedAuthenticationRequirementsEnum.SecurityCode:
                    return string.IsNullOrEmpty(SecurityCode) ? LogInResult.SecurityCodeRequired : LogInResult.InvalidSecurityCode;
                case FailedAuthenticationRequirementsEnum.Credentials:
                    return LogInResult.InvalidUserNameOrPassword;
                default:
                    return LogInResult.Error;
            }
        }
    }
}
