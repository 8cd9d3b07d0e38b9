using System;
using System.Collections.Generic;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Settings;

namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// Signs the user in to MelreRa: the credentials give the account logins the user has, and
    /// signing in to one of them loads its data (token, drawers, permissions) into the current
    /// user. Callers run it off the UI thread; the callbacks are called on that thread.
    /// </summary>
    public class MelreRaLogin
    {
        private static MelreRaLogin _instance;

        public static MelreRaLogin Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MelreRaLogin();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Gets the account logins of the credentials and hands them to loginsFound; an error, or
        /// a failed status from loginsFound, goes to showError. The MFA token is the one the
        /// server keeps for the user's session; the account call itself takes the user and password.
        /// </summary>
        public void Login(string username, string password, string mfaToken,
            Func<List<SdAccountLogin>, MelreRaLoginStatus> loginsFound, Action<string> showError)
        {
            string errorId = Guid.NewGuid().ToString();
            List<SdAccountLogin> logins = MelreRaClientInterface.GetAccountsByCredentials(errorId, username, password);
            if (logins == null || logins.Count == 0)
            {
                showError(GetError(errorId));
                return;
            }

            MelreRaLoginStatus status = loginsFound(logins);
            if (!status.isLoginSuccessful)
            {
                showError(string.IsNullOrEmpty(status.StatusMessage) ? GetError(errorId) : status.StatusMessage);
            }
        }

        /// <summary>
        /// The logins-found step of an automatic sign-in with the saved credentials: signs in to
        /// the saved account (the only one, or the one whose mapping identifier was saved).
        /// </summary>
        public MelreRaLoginStatus LoggingIntoSavedAccount(List<SdAccountLogin> logins)
        {
            string savedAccount = UserSettings.Instance.MelreRaAdminAccountUid;
            SdAccountLogin login = logins.Count == 1
                ? logins[0]
                : logins.Find(l => !string.IsNullOrEmpty(savedAccount) && l.mappingIdentifier == savedAccount);
            if (login == null)
            {
                return new MelreRaLoginStatus(false, "MelreRaSavedAccountNotFound".GetStringFromResource());
            }

            string error = null;
            LoginIntoAccount(login, () => { }, message => error = message);
            return new MelreRaLoginStatus(error == null, error);
        }

        /// <summary>
        /// Signs in to one account login: its data becomes the current user's MelreRa data, with
        /// the drawers and permissions of the account.
        /// </summary>
        public void LoginIntoAccount(SdAccountLogin login, Action success, Action<string> showError)
        {
            string errorId = Guid.NewGuid().ToString();
            AldenoMelreRaAccountData accountData = MelreRaClientInterface.GetAccountData(errorId, login);
            if (accountData == null || string.IsNullOrEmpty(accountData.AuthToken))
            {
                showError(GetError(errorId));
                return;
            }

            AldenoUser.Current.MelreRaAccountData = accountData;
            MelreRaClientInterface.LoadAccountDrawers(errorId);
            MelreRaClientInterface.LoadAccountPermissions(errorId);
            if (MelreRaErrors.HasError(errorId))
            {
                showError(MelreRaErrors.Error(errorId));
                return;
            }
            success();
        }

        private static string GetError(string errorId)
        {
            return MelreRaErrors.HasError(errorId) ? MelreRaErrors.Error(errorId) : "MelreRaLoginFailed".GetStringFromResource();
        }
    }
}
