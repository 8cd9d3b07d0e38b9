/*
 * Guides the user through sending a list of files to a MelreRa folder by showing one child control
 * at a time: login, an account choice when the login returns several accounts, then the drawer
 * mapping editor or a destination picker, and finally the upload. Each step's completion event
 * hides its control and calls the next step. Branches that end the flow call CallClosing, which
 * raises CloseOutAction. The files and the optional folder given to the public constructor are
 * kept for the whole flow. HandleFileUpload is the only place where a chosen folder id leads to a
 * permission check and an upload.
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
using weldeRel.Settings;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaFileUploadDriver.xaml
    /// </summary>
    public partial class UserControlMelreRaFileUploadDriver : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Total of SizeInBytes over Files, recomputed from zero on each Loaded event; for example,
        /// two documents of 1000 and 2500 bytes give 3500.
        /// </summary>
        public long UploadSize { get; set; }

        /// <summary>
        /// Set once by the public constructor and passed as it is to the interactive upload control
        /// or to the silent uploader.
        /// </summary>
        public List<AldenoFileModel> Files { get; private set; }

        /// <summary>
        /// The same instance is handed to the mapping editor, and its mapped state is read again
        /// when the editor closes, so edits made there decide what happens next.
        /// </summary>
        AldenoMelreRaFolderModel melreRaFolder;

        /// <summary>
        /// Only the public constructor chains here, so every usable instance gets these
        /// subscriptions and the settings check before its fields are set.
        /// </summary>
        private UserControlMelreRaFileUploadDriver()
        {
            InitializeComponent();

            // Subscribing in the constructor attaches each handler once per instance; WPF can
            // raise Loaded more than once, and subscribing there would add duplicate handlers.
            ucMelreRaLogin.LoginSuccess += new Action(ucMelreRaLogin_LoginSuccess);
            ucMelreRaLogin.Cancel += new Action(ucMelreRaLogin_Cancel);
            ucMelreRaLogin.TicketGenerated += new Action(ucMelreRaLogin_TicketGenerated);

            ucMelreRaSelectAccount.AccountSelected += new Action(ucMelreRaSelectAccount_AccountSelected);
            ucMelreRaSelectAccount.Cancel += new Action(ucMelreRaSelectAccount_Cancel);

            ucMelreRaEditFolderMapping.Close += new Action<bool>(ucMelreRaEditFolderMapping_Close);
            ucMelreRaEditFolderMapping.Select += new Action(ucMelreRaEditFolderMapping_Select);

            ucMelreRaSelectDestination.Cancel += new Action(ucMelreRaSelectDestination_Cancel);
            ucMelreRaSelectDestination.DestinationSelected += new Action(ucMelreRaSelectDestination_DestinationSelected);

            ucMelreRaFileUpload.Cancel += new Action(ucMelreRaFileUpload_Cancel);

            if (MelreRaSettingsUtility.NeedToClearSettings())
            {
                MelreRaSettingsUtility.ClearSettings();
            }
        }

        /// <summary>
        /// A null melreRaFolder selects the flow where the user picks a destination; a
        /// non-null one goes through the drawer mapping check.
        /// </summary>
        public UserControlMelreRaFileUploadDriver(List<AldenoFileModel> files, AldenoMelreRaFolderModel melreRaFolder)
            : this()
        {
            this.Files = files;
            this.melreRaFolder = melreRaFolder;
        }

        /// <summary>
        /// Picks the first screen: without an auth token the login control is shown; with one, the
        /// login steps are skipped and mapping is handled at once.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (AldenoUser.Current.MelreRaAccountData.AuthToken == null)
            {
                ucMelreRaLogin.Visibility = Visibility.Visible;
            }
            else
            {
                HandleMapping();
            }

            // Reset before summing because Loaded can fire again, for example when the control is
            // re-added to the visual tree; without the reset the total would grow on each load.
            UploadSize = 0;
            // Each element is read as AldenoDocModel, so an entry that is not one throws an
            // InvalidCastException.
            foreach (AldenoDocModel doc in Files)
            {
                UploadSize += doc.SizeInBytes;
            }
        }

        private void ucMelreRaLogin_Cancel()
        {
            CallClosing(true);
        }

        private void ucMelreRaLogin_LoginSuccess()
        {
            // More than one login needs the user to choose an account, and exactly one is logged
            // into directly through LoginSingleAccount. With zero logins nothing changes and the
            // login control stays visible.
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

        /// <summary>
        /// Treated like a manual account choice: the login control is hidden and the flow moves on
        /// to mapping.
        /// </summary>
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
            HandleMapping();
        }

        private void ucMelreRaSelectAccount_AccountSelected()
        {
            ucMelreRaSelectAccount.Visibility = Visibility.Collapsed;
            HandleMapping();
        }

        private void HandleMapping()
        {
            if (melreRaFolder != null)
            {
                // A drawer is checked on its own, while a folder inside a drawer is checked
                // through its MappedDrawer. SetMappedState refreshes the state before
                // GetMappedState reads it.
                AldenoMelreRaFolderModel workingFolderForMapping = melreRaFolder.IsMelreRaDrawer ? melreRaFolder : melreRaFolder.MappedDrawer;
                workingFolderForMapping.SetMappedState();

                if (workingFolderForMapping.GetMappedState() == MappedState.Valid)
                {
                    // The mapped id of the checked drawer drives the permission check, and the
                    // folder's own mapped id and name are the upload target. For a drawer, both
                    // ids come from the same object.
                    HandleFileUpload(
                        (int)workingFolderForMapping.MappedFolderId,
                        (int)melreRaFolder.MappedFolderId,
                        melreRaFolder.MappedFolderName);
                }
                else
                {
                    // Any state other than Valid sends the user to the mapping editor instead of
                    // starting an upload.
                    ShowEditFolderMapping();
                }
            }
            else
            {
                // With no folder supplied, the user picks any destination, and the picked folder
                // serves as both drawer and target.
                ucMelreRaSelectDestination.Visibility = Visibility.Visible;
            }
        }

        private void ShowEditFolderMapping()
        {
            ucMelreRaEditFolderMapping.MelreRaFolder = melreRaFolder;
            ucMelreRaEditFolderMapping.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// When success is true and the mapping is now Valid, the flow goes straight to upload,
        /// using the folder's mapped id for both the permission check and the target. Otherwise the
        /// folder's state is recomputed and the flow ends, passing the editor's result on to
        /// CloseOutAction.
        /// </summary>
        private void ucMelreRaEditFolderMapping_Close(bool success)
        {
            ucMelreRaEditFolderMapping.Visibility = Visibility.Collapsed;
            if (success && melreRaFolder.GetMappedState() == MappedState.Valid)
            {
                HandleFileUpload((int)melreRaFolder.MappedFolderId, (int)melreRaFolder.MappedFolderId, melreRaFolder.MappedFolderName);
            }
            else
            {
                melreRaFolder.SetMappedState();
                CallClosing(success);
            }
        }

        /// <summary>
        /// The editor's Select request swaps it for the destination picker. The chosen destination
        /// is handed back to the editor in DestinationSelected.
        /// </summary>
        private void ucMelreRaEditFolderMapping_Select()
        {
            ucMelreRaEditFolderMapping.Visibility = Visibility.Collapsed;
            ucMelreRaSelectDestination.Visibility = Visibility.Visible;
        }
        
        /// <summary>
        /// With a folder the picker came from the mapping editor, so cancelling returns to it.
        /// </summary>
        private void ucMelreRaSelectDestination_Cancel()
        {
            if (melreRaFolder != null)
            {
                ucMelreRaSelectDestination.Visibility = Visibility.Collapsed;
                ucMelreRaEditFolderMapping.Visibility = Visibility.Visible;
            }
            else
            {
                CallClosing(true);
            }
        }

        /// <summary>
        /// With a folder, the chosen destination goes into the mapping editor, which stays in
        /// charge of the mapping. Without one, the destination is uploaded to directly, with its
        /// FolderId as both the drawer id and the target id.
        /// </summary>
        private void ucMelreRaSelectDestination_DestinationSelected()
        {
            ucMelreRaSelectDestination.Visibility = Visibility.Collapsed;
            if (melreRaFolder != null)
            {
                ucMelreRaEditFolderMapping.SetSelectedDestination(ucMelreRaSelectDestination.SelectedDestination);
                ucMelreRaEditFolderMapping.Visibility = Visibility.Visible;
            }
            else
            {
                MelreRaSearchResultView selectedFolder = ucMelreRaSelectDestination.SelectedDestination;
                HandleFileUpload(selectedFolder.FolderId, selectedFolder.FolderId, selectedFolder.Name);
            }
        }

        /// <summary>
        /// Starts from a default and lets an explicit entry override it. The default is true when
        /// an UtopiaMfaToken is set, and AllDrawers otherwise. The first FolderPermissions entry
        /// whose folderID equals drawerId replaces the default with its write flag. For example,
        /// AllDrawers true plus an entry for the drawer with write false gives false.
        /// </summary>
        private bool AdminHasDrawerWritePermissions(int drawerId)
        {
            bool hasPermission = String.IsNullOrEmpty(UserSettings.Instance.UtopiaMfaToken) ? AldenoUser.Current.MelreRaAccountData.AllDrawers : true;
            foreach (SdFolderPermission folderPermission in AldenoUser.Current.MelreRaAccountData.FolderPermissions)
            {
                if (folderPermission.folderID == drawerId)
                {
                    hasPermission = folderPermission.write;
                    break;
                }
            }
            return hasPermission;
        }

        /// <summary>
        /// There are three outcomes: without permission a message is shown and the flow closes;
        /// with the silent setting the files are sent at once and the flow closes; otherwise the
        /// interactive upload control is shown and the flow stays open until it cancels.
        /// </summary>
        private void HandleFileUpload(int drawerId, int folderId, string drawerName)
        {
            if (!AdminHasDrawerWritePermissions(drawerId))
            {
                // The message box is queued on the dispatcher instead of being shown inline, so
                // CallClosing below runs at once without waiting for the user to dismiss it.
                this.Dispatcher.BeginInvoke(
                    new Action(() => MessageBox.Show(string.Format("{0} does not have permissions to upload files to: {1}",
                        UserSettings.Instance.MelreRaUsername,
                        drawerName),
                        "MelreRa Drawer Permissions",
                        MessageBoxButton.OK, MessageBoxImage.Asterisk)));
                CallClosing(true);
            }
            else if (UserSettings.Instance.MelreRaSilentFileUpload)
            {
                // FolderId and DrawerName are assigned before SendFiles is called, so they are in
                // place when the send runs.
                ucMelreRaFileUploadSilentDriver.FolderId = folderId;
                ucMelreRaFileUploadSilentDriver.DrawerName = drawerName;
                ucMelreRaFileUploadSilentDriver.SendFiles(Files);
                CallClosing(true);
            }
            else
            {
                ucMelreRaFileUpload.Visibility = Visibility.Visible;
                ucMelreRaFileUpload.FolderId = folderId;
                ucMelreRaFileUpload.DrawerName = drawerName;
                ucMelreRaFileUpload.LoadFiles(Files);
            }
        }

        private void ucMelreRaFileUpload_Cancel()
        {
            CallClosing(true);
        }
        /// <summary>
        /// Raised through CallClosing with true for cancels and finished branches, or with the
        /// mapping editor's result. If nothing subscribes, closing raises nothing.
        /// </summary>
        public event Action<bool> CloseOutAction;
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction.Invoke(result);
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// The setter is empty, so assignments are ignored and the value always comes from the
        /// resource string.
        /// </summary>
        public string Title
        {
            get { return "UserControlMelreRaSendToMelreRaTitle".GetStringFromResource(); }
            set { }
        }
    }
}
