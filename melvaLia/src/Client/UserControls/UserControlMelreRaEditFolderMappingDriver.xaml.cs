/*
 * Drives editing of one folder's mapping: login and account choice as needed, then the mapping
 * editor built from the folder passed in, with a detour to a destination picker and back. The
 * public constructor skips login when the current user already holds an auth token. The editor's
 * Select event hides the editor and shows the picker. Picking a destination or cancelling returns
 * to the editor, and a pick is handed over through SetSelectedDestination. Login and
 * account-choice cancels close with true, while the editor's Close forwards its own success flag
 * to CloseOutAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaEditFolderMappingDriver : UserControl, IClosableInPageControl
    {
        #region [properties & fields]
        /// <summary>
        /// Set by the public constructor and wrapped in a new model each time ShowEditFolderMapping
        /// runs.
        /// </summary>
        private AldenoMelreRaFolder folder;
        #endregion

        #region [ctor]
        /// <summary>
        /// Private, so callers must supply a folder; it wires every child-panel event before the
        /// public constructor may show the editor directly.
        /// </summary>
        private UserControlMelreRaEditFolderMappingDriver()
        {
            // The .InitializeComponent() call in Window, connects attached events in xaml
            // to events in the code behind.
            InitializeComponent();

            ucMelreRaLogin.LoginSuccess += ucMelreRaLogin_LoginSuccess;
            ucMelreRaLogin.Cancel += ucMelreRaLogin_Cancel;
            ucMelreRaLogin.TicketGenerated += ucMelreRaLogin_TicketGenerated;

            ucMelreRaSelectAccount.AccountSelected += ucMelreRaSelectAccount_AccountSelected;
            ucMelreRaSelectAccount.Cancel += ucMelreRaSelectAccount_Cancel;

            ucMelreRaEditFolderMapping.Close += ucMelreRaEditFolderMapping_Close;
            ucMelreRaEditFolderMapping.Select += ucMelreRaEditFolderMapping_Select;

            ucMelreRaSelectDestination.Cancel += ucMelreRaSelectDestination_Cancel;
            ucMelreRaSelectDestination.DestinationSelected += ucMelreRaSelectDestination_DestinationSelected;

            if (MelreRaSettingsUtility.NeedToClearSettings())
            {
                MelreRaSettingsUtility.ClearSettings();
            }
        }

        public UserControlMelreRaEditFolderMappingDriver(AldenoMelreRaFolder folder)
            : this()
        {
            this.folder = folder;

            // With no auth token the login panel is shown; otherwise the editor opens at once.
            if (AldenoUser.Current.MelreRaAccountData.AuthToken == null)
            {
                ucMelreRaLogin.Visibility = Visibility.Visible;
            }
            else
            {
                ShowEditFolderMapping();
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
            // Several logins lead to the account picker; exactly one is handled by the login panel
            // itself; zero leaves the login panel showing.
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
        /// The account picker was never shown on this path, so only the login panel is hidden.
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

            ShowEditFolderMapping();
        }

        private void ucMelreRaSelectAccount_AccountSelected()
        {
            ucMelreRaSelectAccount.Visibility = Visibility.Hidden;

            ShowEditFolderMapping();
        }
        #endregion

        #region [ucMelreRaEditFolderMapping]
        private void ShowEditFolderMapping()
        {
            // A new model is built on every call, so reaching this method again replaces whatever
            // the editor held.
            ucMelreRaEditFolderMapping.MelreRaFolder = new AldenoMelreRaFolderModel(folder, null, true);
            ucMelreRaEditFolderMapping.Visibility = Visibility.Visible;
        }

        private void ucMelreRaEditFolderMapping_Close(bool success)
        {
            // Unlike the other exits, this one passes the editor's own result through instead of
            // always true.
            CallClosing(success);
        }

        /// <summary>
        /// The editor is only hidden here and its MelreRaFolder model is not rebuilt, so its state
        /// is still there when the picker hands control back.
        /// </summary>
        private void ucMelreRaEditFolderMapping_Select()
        {
            ucMelreRaEditFolderMapping.Visibility = Visibility.Hidden;
            ucMelreRaSelectDestination.Visibility = Visibility.Visible;
        }
        #endregion

        #region [ucMelreRaSelectDestination]
        /// <summary>
        /// Cancelling the destination picker returns to the mapping panel with its edits intact.
        /// </summary>
        private void ucMelreRaSelectDestination_Cancel()
        {
            ucMelreRaSelectDestination.Visibility = Visibility.Hidden;
            ucMelreRaEditFolderMapping.Visibility = Visibility.Visible;
        }

        private void ucMelreRaSelectDestination_DestinationSelected()
        {
            ucMelreRaSelectDestination.Visibility = Visibility.Hidden;

            // The destination is read from the picker after it is hidden and is passed in before
            // the editor is shown again.
            ucMelreRaEditFolderMapping.SetSelectedDestination(ucMelreRaSelectDestination.SelectedDestination);

            ucMelreRaEditFolderMapping.Visibility = Visibility.Visible;
        }
        #endregion

        #region [IClosableInPageControl]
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
            get { return StringExt.GetStringFromResource("UserControlMelreRaEditFolderMappingTitle"); }
            // The setter discards any value; the title always comes from the resource.
            set { }
        }
        #endregion
    }
}
