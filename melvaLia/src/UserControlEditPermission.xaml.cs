using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Ext;
using weldeRel.Classes;

namespace melvaLia.GUI
{
    /// <summary>
    /// Edits one user's rights on a drawer, folder or file (the cabinet rights have their own
    /// editor, UserControlEditCabinetPermission). OK writes the rights into the given model.
    /// </summary>
    public partial class UserControlEditPermission : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Read and written back in place; SaveAndOK stores the edited rights into its
        /// Permissions object.
        /// </summary>
        public AldenoDocPermissionsModel PermissionsInfo { get; set; }

        public UserControlEditPermission(AldenoDocPermissionsModel permissionsInfo)
        {
            InitializeComponent();
            this.PermissionsInfo = permissionsInfo;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (PermissionsInfo != null)
            {
                txtblkUserName.Text = PermissionsInfo.User != null ? PermissionsInfo.User.Name : string.Empty;
                txtblkDocName.Text = PermissionsInfo.Doc != null ? PermissionsInfo.Doc.DisplayName : string.Empty;

                AldenoDocPermissions docPermissions = PermissionsInfo.Permissions;
                chkView.IsChecked = docPermissions.UserCanView;
                chkOpen.IsChecked = docPermissions.UserCanOpen;
                chkEdit.IsChecked = docPermissions.UserCanEdit;
                chkDelete.IsChecked = docPermissions.UserCanDelete;
                chkAdmin.IsChecked = docPermissions.UserCanAdmin;
                chkRestrictAll.IsChecked = docPermissions.UserRestricted;
            }
            UpdateChecks();
        }

        /// <summary>
        /// The rights form a chain, as in the cabinet editor: Admin forces Edit, Delete, Open and
        /// View, Edit or Delete forces Open, and Open forces View; Restrict All clears them all. A
        /// box is disabled while a right that depends on it is checked.
        /// </summary>
        private void UpdateChecks()
        {
            chkView.IsChecked = chkAdmin.IsChecked == true || chkEdit.IsChecked == true || chkDelete.IsChecked == true || chkOpen.IsChecked == true || chkView.IsChecked == true ? chkRestrictAll.IsChecked != true : false;
            chkOpen.IsChecked = (chkAdmin.IsChecked == true || chkOpen.IsChecked == true || chkDelete.IsChecked == true || chkEdit.IsChecked == true) && chkRestrictAll.IsChecked != true;
            chkEdit.IsChecked = (chkAdmin.IsChecked == true || chkEdit.IsChecked == true) && chkRestrictAll.IsChecked != true;
            chkDelete.IsChecked = (chkAdmin.IsChecked == true || chkDelete.IsChecked == true) && chkRestrictAll.IsChecked != true;
            chkAdmin.IsChecked = chkAdmin.IsChecked == true && chkRestrictAll.IsChecked != true;
            chkView.IsEnabled = (chkAdmin.IsChecked != true && chkEdit.IsChecked != true && chkDelete.IsChecked != true && chkOpen.IsChecked != true && chkRestrictAll.IsChecked != true);
            chkOpen.IsEnabled = (chkAdmin.IsChecked != true && chkEdit.IsChecked != true && chkDelete.IsChecked != true && chkRestrictAll.IsChecked != true);
            chkEdit.IsEnabled = (chkAdmin.IsChecked != true && chkRestrictAll.IsChecked != true);
            chkDelete.IsEnabled = (chkAdmin.IsChecked != true && chkRestrictAll.IsChecked != true);
            chkAdmin.IsEnabled = chkRestrictAll.IsChecked != true;
        }

        private void SaveAndOK()
        {
            AldenoDocPermissions docPermissions = PermissionsInfo.Permissions;
            docPermissions.UserCanView = chkView.IsChecked.GetValueOrDefault();
            docPermissions.UserCanOpen = chkOpen.IsChecked.GetValueOrDefault();
            docPermissions.UserCanEdit = chkEdit.IsChecked.GetValueOrDefault();
            docPermissions.UserCanDelete = chkDelete.IsChecked.GetValueOrDefault();
            docPermissions.UserCanAdmin = chkAdmin.IsChecked.GetValueOrDefault();
            docPermissions.UserRestricted = chkRestrictAll.IsChecked.GetValueOrDefault();

            if (CloseOutAction != null) { CloseOutAction(true); }
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        public System.Windows.Window CurentWindow { get; set; }

        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("EditPermissionTitle");
            }
            set
            {
            }
        }

        #endregion

        private void chkView_Click(object sender, RoutedEventArgs e)
        {
            UpdateChecks();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null) { CloseOutAction(false); }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(SaveAndOK));
        }
    }
}
