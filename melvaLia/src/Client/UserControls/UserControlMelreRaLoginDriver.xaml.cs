/*
 * Hosts the login control and the account selection control and turns their events into one close
 * result through CloseOutAction. Cancelling either control closes with false. After a successful
 * login, more than one account shows the selection list, and choosing an account closes with true.
 * With exactly one account it calls LoginSingleAccount and closes with true when TicketGenerated
 * fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls {
    public partial class UserControlMelreRaLoginDriver : UserControl, IClosableInPageControl {
        public UserControlMelreRaLoginDriver() {
            InitializeComponent();

            ucMelreRaLogin.LoginSuccess += ucMelreRaLogin_LoginSuccess;
            ucMelreRaLogin.Cancel += ucMelreRaLogin_Cancel;
            ucMelreRaLogin.TicketGenerated += ucMelreRaLogin_TicketGenerated;

            ucMelreRaSelectAccount.AccountSelected += ucMelreRaSelectAccount_AccountSelected;
            ucMelreRaSelectAccount.Cancel += ucMelreRaSelectAccount_Cancel;
        }
        /// <summary>
        /// The message is handed to the login control, which shows it when it loads.
        /// </summary>
        public UserControlMelreRaLoginDriver(string errorMessage) : this() {
            ucMelreRaLogin.setErrorMessage(errorMessage);
        }


        #region UserControlMelreRaLogin
        private void ucMelreRaLogin_Cancel() {
            CallClosing(false);
        }

        /// <summary>
        /// With zero logins neither branch runs. The login control then stays on screen with its
        /// wait panel already hidden, and nothing closes.
        /// </summary>
        private void ucMelreRaLogin_LoginSuccess() {
            if(ucMelreRaLogin.Logins.Count > 1) {
                ucMelreRaLogin.Visibility = Visibility.Hidden;
                // The login control is hidden before the list is loaded and shown, so only one of
                // the two controls is visible at a time.
                ucMelreRaSelectAccount.LoadAccounts(ucMelreRaLogin.Logins, ucMelreRaLogin.Username);
                ucMelreRaSelectAccount.Visibility = Visibility.Visible;
            } else if(ucMelreRaLogin.Logins.Count == 1) {
                ucMelreRaLogin.LoginSingleAccount();
            }
        }

        private void ucMelreRaLogin_TicketGenerated() {
            AccountAutomaticallySelected();
        }
        #endregion UserControlMelreRaLogin

        #region UserControlMelreRaSelectAccount
        private void ucMelreRaSelectAccount_Cancel() {
            CallClosing(false);
        }

        private void AccountAutomaticallySelected() {
            ucMelreRaLogin.Visibility = Visibility.Hidden;
            CallClosing(true);
        }

        private void ucMelreRaSelectAccount_AccountSelected() {
            ucMelreRaSelectAccount.Visibility = Visibility.Hidden;
            CallClosing(true);
        }
        #endregion UserControlMelreRaSelectAccount

        public event Action<bool> CloseOutAction;

        /// <summary>
        /// Does nothing when no one has subscribed to CloseOutAction.
        /// </summary>
        private void CallClosing( bool result ) {
            if( CloseOutAction != null ) {
                CloseOutAction( result );
            }
        }

        public System.Windows.Window CurentWindow {
            get;
            set;
        }

        /// <summary>
        /// Always returns the localized title; the setter throws away any value assigned to it.
        /// </summary>
        public string Title {
            get {
                return "UserControlMelreRaLoginTitle".GetStringFromResource();
            }
            set {

            }
        }
    }
}
