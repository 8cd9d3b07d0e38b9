/*
 * Runs the restore-mappings flow by showing one of three child controls at a time: login, account
 * selection, or the remap screen itself. The constructor wires their events and picks the first
 * screen from the stored auth token. A successful login leads to account selection when there are
 * several logins, or to the login control's own single-account login when there is one. The remap
 * screen is reached from the login control's TicketGenerated event, from an account choice, or
 * directly at start. Every exit ends in CallClosing: true on either cancel, and the remap
 * control's own flag when it closes.
 */
using weldeRel.Ext;
using weldeRel.GUI;
using System;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaFixMappingsDriver : UserControl, IClosableInPageControl
    {
        public UserControlMelreRaFixMappingsDriver()
        {
            InitializeComponent();

            ucMelreRaLogin.LoginSuccess += ucMelreRaLogin_LoginSuccess;
            ucMelreRaLogin.Cancel += ucMelreRaLogin_Cancel;
            ucMelreRaLogin.TicketGenerated += ucMelreRaLogin_TicketGenerated;

            ucMelreRaSelectAccount.AccountSelected += ucMelreRaSelectAccount_AccountSelected;
            ucMelreRaSelectAccount.Cancel += ucMelreRaSelectAccount_Cancel;

            ucMelreRaFixMappings.Close += ucMelreRaFixMappings_Close;

            // Settings are cleared before the token check below, so that check reads the settings
            // after any clearing.
            if (weldeRel.Classes.Util.MelreRa.MelreRaSettingsUtility.NeedToClearSettings())
                weldeRel.Classes.Util.MelreRa.MelreRaSettingsUtility.ClearSettings();

            // A null token shows the login control; any other value skips login and account
            // selection and opens the remap control directly.
            if (weldeRel.Data.AldenoUser.Current.MelreRaAccountData.AuthToken == null)
            {
                ucMelreRaLogin.Visibility = Visibility.Visible;
            }
            else
            {
                ShowRemappingScreen();
            }
        }

        #region Interface
        public event Action<bool> CloseOutAction;
        /// <summary>
        /// With no subscriber to CloseOutAction, closing does nothing.
        /// </summary>
        void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }
        /// <summary>
        /// The setter ignores assigned values, so the title always comes from the resource string.
        /// </summary>
        public string Title { get { return "MelreRaRestoreMappings".GetStringFromResource(); } set { } }
        #endregion

        private void ucMelreRaLogin_Cancel()
        {
            CallClosing(true);
        }

        private void ucMelreRaLogin_LoginSuccess()
        {
            // With zero logins neither branch runs, so the login control stays visible and nothing
            // else changes.
            if (ucMelreRaLogin.Logins.Count > 1)
            {
                ucMelreRaLogin.Visibility = Visibility.Collapsed;
                ucMelreRaSelectAccount.LoadAccounts(ucMelreRaLogin.Logins, ucMelreRaLogin.Username);
                ucMelreRaSelectAccount.Visibility = Visibility.Visible;
            }
            else if (ucMelreRaLogin.Logins.Count == 1)
            {
                ucMelreRaLogin.LoginSingleAccount();
            }
        }

        private void ucMelreRaLogin_TicketGenerated()
        {
            AccountAutomaticallySelected();
        }

        private void ucMelreRaSelectAccount_Cancel()
        {
            CallClosing(true);
        }

        /// <summary>
        /// Reached through the login control's TicketGenerated event, without an account chosen on
        /// this screen.
        /// </summary>
        private void AccountAutomaticallySelected()
        {
            ucMelreRaLogin.Visibility = Visibility.Collapsed;

            ShowRemappingScreen();
        }

        private void ucMelreRaSelectAccount_AccountSelected()
        {
            ucMelreRaSelectAccount.Visibility = Visibility.Collapsed;

            ShowRemappingScreen();
        }

        private void ShowRemappingScreen()
        {
            ucMelreRaFixMappings.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// Passes the remap control's success flag through unchanged, unlike the cancel paths,
        /// which always report true.
        /// </summary>
        private void ucMelreRaFixMappings_Close(bool success)
        {
            CallClosing(success);
        }
    }
}
