/*
 * Drives the flow for mapping a list of drawers to MelreRa accounts. Without an auth token the
 * login control is shown first, and a login with several accounts adds an account choice. Every
 * successful path ends in ShowMapToAccounts, which loads the drawers into the mapping control. The
 * auth check runs in the public constructor, so the first screen is fixed when the control is
 * created. Each close path, including the mapping control's Close, raises CloseOutAction with
 * true.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using weldeRel.Classes;
using weldeRel;
using weldeRel.GUI;
using weldeRel.GUI.Client.Views;
using weldeRel.Data;
using weldeRel.Ext;
using System.ServiceModel;
using System.Printing;
using weldeRel.Classes.Util.MelreRa;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaMapToAccountsDriver.xaml
    /// </summary>
    public partial class UserControlMelreRaMapToAccountsDriver : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Starts as an empty list so ShowMapToAccounts always has a list, even through the
        /// parameterless constructor. The public overload replaces it with the caller's list.
        /// </summary>
        List<AldenoDrawerModel> drawers;

        public UserControlMelreRaMapToAccountsDriver()
        {
            InitializeComponent();

            drawers = new List<AldenoDrawerModel>();

            ucMelreRaLogin.LoginSuccess += new Action(ucMelreRaLogin_LoginSuccess);
            ucMelreRaLogin.Cancel += new Action(ucMelreRaLogin_Cancel);
            ucMelreRaLogin.TicketGenerated += new Action(ucMelreRaLogin_TicketGenerated);

            ucMelreRaSelectAccount.AccountSelected += new Action(ucMelreRaSelectAccount_AccountSelected);
            ucMelreRaSelectAccount.Cancel += new Action(ucMelreRaSelectAccount_Cancel);

            ucMelreRaMapToAccounts.Close += new Action(ucMelreRaMapToAccounts_Close);

            if (MelreRaSettingsUtility.NeedToClearSettings())
            {
                MelreRaSettingsUtility.ClearSettings();
            }
        }

        public UserControlMelreRaMapToAccountsDriver(List<AldenoDrawerModel> drawers)
            : this()
        {
            this.drawers = drawers;

            // Deciding here fixes the first screen at construction time; with a token already
            // present, the drawers are loaded into the mapping control immediately.
            if (AldenoUser.Current.MelreRaAccountData.AuthToken == null)
            {
                ucMelreRaLogin.Visibility = Visibility.Visible;
            }
            else
            {
                ShowMapToAccounts();
            }
        }

        private void ucMelreRaLogin_Cancel()
        {
            CallClosing(true);
        }

        private void ucMelreRaLogin_LoginSuccess()
        {
            // Several logins need an account choice, and exactly one is logged into directly. With
            // zero logins the login control stays showing.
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

        private void AccountAutomaticallySelected()
        {
            ucMelreRaLogin.Visibility = Visibility.Collapsed;
            ShowMapToAccounts();
        }

        private void ucMelreRaSelectAccount_AccountSelected()
        {
            ucMelreRaSelectAccount.Visibility = Visibility.Collapsed;
            ShowMapToAccounts();
        }

        /// <summary>
        /// Reached from the constructor, from automatic selection and from manual selection alike,
        /// so it is the single entry to the mapping step.
        /// </summary>
        private void ShowMapToAccounts()
        {
            ucMelreRaMapToAccounts.Visibility = Visibility.Visible;            
            ucMelreRaMapToAccounts.LoadDrawers(drawers);
        }

        private void ucMelreRaMapToAccounts_Close()
        {
            CallClosing(true);
        }
        public event Action<bool> CloseOutAction;
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction.Invoke(result);
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// The setter is empty, so the title always comes from the resource string.
        /// </summary>
        public string Title
        {
            get { return "UserControlMelreRaMapDrawersToAccountsTitle".GetStringFromResource(); }
            set { }
        }
    }
}
