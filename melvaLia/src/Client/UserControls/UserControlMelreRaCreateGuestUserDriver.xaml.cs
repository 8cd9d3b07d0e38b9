/*
 * Drives a guest-user creation flow by showing one child panel at a time inside this control:
 * login, then account choice when the login yields several accounts, then admin-group choice
 * unless the current account allows all guest users, and finally the guest-user creation panel
 * loaded with the drawers passed in. The public constructor skips login and account choice when
 * the current user already holds an auth token. Every cancel or close from a child panel ends the
 * flow by raising CloseOutAction with true. The chosen group ID is kept in a field so it can be
 * handed to the creation panel.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaCreateGuestUserDriver : UserControl, IClosableInPageControl
    {
        #region [properties & fields]
        /// <summary>
        /// Starts as an empty list in the private constructor and is then replaced by the list
        /// given to the public constructor; ShowCreateGuestUsers passes it to the creation panel.
        /// </summary>
        private List<AldenoDrawerModel> drawers;
        /// <summary>
        /// Stays null when HandleAdminGroupSelection skips the group panel, so in that case the
        /// creation panel receives a null group ID.
        /// </summary>
        private int? selectedGroupID;
        
        #region [public]
        public string Username { get; set; }
        public string Password { get; set; }
        #endregion

        #endregion

        #region [ctor]
        /// <summary>
        /// Private, so callers must supply drawers; it wires all child-panel events before the
        /// public constructor can jump ahead in the flow.
        /// </summary>
        private UserControlMelreRaCreateGuestUserDriver()
        {
            // The .InitializeComponent() call in Window, connects attached events in xaml
            // to events in the code behind.
            InitializeComponent();

            drawers = new List<AldenoDrawerModel>();

            ucMelreRaLogin.LoginSuccess += ucMelreRaLogin_LoginSuccess;
            ucMelreRaLogin.Cancel += ucMelreRaLogin_Cancel;
            ucMelreRaLogin.TicketGenerated += ucMelreRaLogin_TicketGenerated;

            ucMelreRaSelectAccount.AccountSelected += ucMelreRaSelectAccount_AccountSelected;
            ucMelreRaSelectAccount.Cancel += ucMelreRaSelectAccount_Cancel;

            ucMelreRaSelectAdminGroup.GroupSelected += ucMelreRaSelectAdminGroup_GroupSelected;
            ucMelreRaSelectAdminGroup.Cancel += ucMelreRaSelectAdminGroup_Cancel;

            ucMelreRaCreateGuestUsers.Close += ucMelreRaCreateGuestUsers_Close;

            if (MelreRaSettingsUtility.NeedToClearSettings())
            {
                MelreRaSettingsUtility.ClearSettings();
            }
        }

        public UserControlMelreRaCreateGuestUserDriver(List<AldenoDrawerModel> drawers)
            : this()
        {
            this.drawers = drawers;

            // A null auth token means there is no session yet, so the login panel is shown;
            // otherwise the flow goes straight to the group decision.
            if (AldenoUser.Current.MelreRaAccountData.AuthToken == null)
            {
                ucMelreRaLogin.Visibility = Visibility.Visible;
            }
            else
            {
                HandleAdminGroupSelection();
            }
        }
        #endregion

        #region [ucMelreRaLogin]
        private void ucMelreRaLogin_Cancel()
        {
            CallClosing(true);
        }

        private void ucMelreRaLogin_LoginSuccess()
        {
            // With several logins the user picks one; with exactly one, the login panel handles
            // that account itself; with zero, nothing changes and the login panel stays visible.
            if (ucMelreRaLogin.Logins.Count > 1)
            {
                ucMelreRaLogin.Visibility = Visibility.Hidden;
                ucMelreRaSelectAccount.LoadAccounts(ucMelreRaLogin.Logins, ucMelreRaLogin.Username);
                ucMelreRaSelectAccount.Visibility = Visibility.Visible;
            }
            else if (ucMelreRaLogin.Logins.Count == 1)
            {
                ucMelreRaLogin.LoginSingleAccount();
            }
        }

        /// <summary>
        /// This path never shows the account-selection panel, so hiding the login panel is enough.
        /// </summary>
        private void ucMelreRaLogin_TicketGenerated()
        {
            AccountAutomaticallySelected();
        }
        #endregion

        #region [ucMelreRaSelectAccount]
        private void ucMelreRaSelectAccount_Cancel()
        {
            CallClosing(true);
        }
        #endregion

        #region [All]
        private void AccountAutomaticallySelected()
        {
            ucMelreRaLogin.Visibility = Visibility.Hidden;

            HandleAdminGroupSelection();
        }

        private void ucMelreRaSelectAccount_AccountSelected()
        {
            ucMelreRaSelectAccount.Visibility = Visibility.Hidden;

            HandleAdminGroupSelection();
        }

        private void HandleAdminGroupSelection()
        {
            // When the account covers all guest users, no group is picked and selectedGroupID
            // keeps its current value, which is null unless a group was chosen earlier.
            if (AldenoUser.Current.MelreRaAccountData.AllGuestUsers)
            {
                ShowCreateGuestUsers();
            }
            else
            {
                ucMelreRaSelectAdminGroup.Visibility = Visibility.Visible;
                ucMelreRaSelectAdminGroup.LoadAdminGroups();
            }
        }
        #endregion

        #region [ucMelreRaSelectAdminGroup]
        private void ucMelreRaSelectAdminGroup_GroupSelected()
        {
            // Stored before moving on because ShowCreateGuestUsers reads this field rather than
            // the panel.
            this.selectedGroupID = ucMelreRaSelectAdminGroup.SelectedGroup.id;

            ucMelreRaSelectAdminGroup.Visibility = Visibility.Hidden;
            ShowCreateGuestUsers();
        }

        private void ucMelreRaSelectAdminGroup_Cancel()
        {
            CallClosing(true);
        }
        #endregion

        #region [ucMelreRaCreateGuestUsers]
        private void ShowCreateGuestUsers()
        {
            ucMelreRaCreateGuestUsers.SelectedGroupID = this.selectedGroupID;
            ucMelreRaCreateGuestUsers.Visibility = Visibility.Visible;
            ucMelreRaCreateGuestUsers.LoadDrawers(drawers);
        }

        private void ucMelreRaCreateGuestUsers_Close()
        {
            CallClosing(true);
        }
        #endregion

        #region [IClosableInPageControl]
        /// <summary>
        /// Every exit path of this control passes true.
        /// </summary>
        public event Action<bool> CloseOutAction;
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(result);
            }
        }

        public Window CurentWindow { get; set; }

        // this Title property is required to fit into our ClosableInPage interface
        public string Title
        {
            get { return StringExt.GetStringFromResource("UserControlMelreRaCreateMelreRaGuestUsersTitle"); }
            // The setter discards any value; the title is always read from the resource.
            set { }
        }
        #endregion
    }
}
