/*
 * Shows one user's permissions on a document or cabinet as check boxes, keeps the boxes consistent
 * with each other, and writes them back into the model on OK. The model comes in through the
 * constructor or PermissionsInfo. UserControl_Loaded copies its values into the boxes, and the
 * click handler runs UpdateChecks to re-derive every checked and enabled state. OK queues
 * SaveAndOK on the dispatcher, which copies the boxes into PermissionsInfo.Permissions in place
 * and raises CloseOutAction(true), while Cancel raises CloseOutAction(false) and writes nothing.
 * Cabinet fields are read and written only when the objects are the cabinet subtypes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.ComponentModel;

using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Ext;
using weldeRel.Classes;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlEditCabinetPermission.xaml
    /// </summary>
    public partial class UserControlEditCabinetPermission : UserControl, INotifyPropertyChanged, IClosableInPageControl
    {
        /// <summary>
        /// Read on Loaded and edited in place by SaveAndOK. It must be set before the control loads
        /// for the boxes to be filled, and it must be non-null with non-null Permissions before OK
        /// is pressed.
        /// </summary>
        public AldenoDocPermissionsModel PermissionsInfo { get; set; }

        public UserControlEditCabinetPermission()
        {
            InitializeComponent();
            this.PermissionsInfo = new AldenoDocPermissionsModel();
        }

        /// <summary>
        /// Runs the default constructor first, so InitializeComponent has already run and the
        /// placeholder model is replaced by the caller's object, which SaveAndOK later edits
        /// directly.
        /// </summary>
        public UserControlEditCabinetPermission(AldenoDocPermissionsModel permissionsInfo)
            : this()
        {
            this.PermissionsInfo = permissionsInfo;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // With no model the boxes keep their XAML state, but UpdateChecks below still runs to
            // apply the dependency rules.
            if (PermissionsInfo != null)
            {

                // The cabinet fields are filled only when the model and its Permissions are the cabinet variants.
                AldenoCabinetPermissionsModel cabinetPermissionsModel = (PermissionsInfo as AldenoCabinetPermissionsModel);

                txtblkUserName.Text = PermissionsInfo.User.Name;
                if (cabinetPermissionsModel != null)
                {
                    txtblkCabinetName.Text = cabinetPermissionsModel.Cabinet.Name;
                }


                AldenoDocPermissions docPermissions = PermissionsInfo.Permissions;
                // Permissions that are not the cabinet subtype leave the four cabinet boxes as
                // they were.
                AldenoCabinetPermissions cabPermissions = docPermissions as AldenoCabinetPermissions;
                if (cabPermissions != null)
                {
                    chkViewCabinet.IsChecked = cabPermissions.UserCanViewCabinet;
                    chkEditCabinet.IsChecked = cabPermissions.UserCanEditCabinet;
                    chkPurgeItemsInCabinet.IsChecked = cabPermissions.UserCanPurgeItemsInCabinet;
                    chkRestrictAllOnCabinet.IsChecked = cabPermissions.UserRestrictedOnCabinet;
                }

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
        /// Re-derives every box so that checked boxes imply the weaker ones: edit or purge on the
        /// cabinet imply view cabinet, admin implies edit and delete, those imply open, and any of
        /// them imply view. Restrict all on cabinet clears the cabinet boxes. Restrict all,
        /// restrict on cabinet, or an unchecked view cabinet clears every document box. A box is
        /// disabled while something that implies it is checked, so it can't be unchecked out from
        /// under it.
        /// </summary>
        private void UpdateChecks()
        {
            // The cabinet boxes are handled first because the document rules below read the
            // updated view-cabinet value. For example, checking restrict all on cabinet clears
            // view cabinet here, and that then clears all document boxes.
            chkViewCabinet.IsChecked = chkViewCabinet.IsChecked == true || chkEditCabinet.IsChecked == true || chkPurgeItemsInCabinet.IsChecked == true ? chkRestrictAllOnCabinet.IsChecked != true : false;
            chkEditCabinet.IsChecked = chkEditCabinet.IsChecked == true ? !chkRestrictAllOnCabinet.IsChecked == true : false;
            chkPurgeItemsInCabinet.IsChecked = chkPurgeItemsInCabinet.IsChecked == true ? chkRestrictAllOnCabinet.IsChecked != true : false;

            chkViewCabinet.IsEnabled = chkRestrictAllOnCabinet.IsChecked != true && chkEditCabinet.IsChecked != true && chkPurgeItemsInCabinet.IsChecked != true;
            chkEditCabinet.IsEnabled = chkRestrictAllOnCabinet.IsChecked != true;
            chkPurgeItemsInCabinet.IsEnabled = chkRestrictAllOnCabinet.IsChecked != true;

            // Example: admin checked, view cabinet checked, no restriction. View, open, edit and
            // delete all come out checked, and admin is the only one of them left enabled.
            chkView.IsChecked = chkAdmin.IsChecked == true || chkEdit.IsChecked == true || chkDelete.IsChecked == true || chkOpen.IsChecked == true || chkView.IsChecked == true ? (chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true) : false;
            chkOpen.IsChecked = (chkAdmin.IsChecked == true || chkOpen.IsChecked == true || chkDelete.IsChecked == true || chkEdit.IsChecked == true) && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true;
            chkEdit.IsChecked = (chkAdmin.IsChecked == true || chkEdit.IsChecked == true) && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true;
            chkDelete.IsChecked = (chkAdmin.IsChecked == true || chkDelete.IsChecked == true) && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true;
            chkAdmin.IsChecked = chkAdmin.IsChecked == true && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true;
            // Enabled states read the checked values computed just above, so this block must stay
            // after them.
            chkView.IsEnabled = (chkAdmin.IsChecked != true && chkEdit.IsChecked != true && chkDelete.IsChecked != true && chkOpen.IsChecked != true && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true);
            chkOpen.IsEnabled = (chkAdmin.IsChecked != true && chkEdit.IsChecked != true && chkDelete.IsChecked != true && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true);
            chkEdit.IsEnabled = (chkAdmin.IsChecked != true && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true);
            chkDelete.IsEnabled = (chkAdmin.IsChecked != true && chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true);
            chkAdmin.IsEnabled = (chkRestrictAll.IsChecked != true && chkRestrictAllOnCabinet.IsChecked != true && chkViewCabinet.IsChecked == true);
        }

        private void SaveAndOK()
        {
            
            // GetValueOrDefault turns an indeterminate (null) box into false. Values go into the
            // existing Permissions object, so the caller sees them through its own reference
            // before CloseOutAction(true) fires.
            AldenoDocPermissions docPermissions = PermissionsInfo.Permissions;
            AldenoCabinetPermissions cabinetPermissions = docPermissions as AldenoCabinetPermissions;
            if (cabinetPermissions != null)
            {
                cabinetPermissions.UserCanViewCabinet = chkViewCabinet.IsChecked.GetValueOrDefault();
                cabinetPermissions.UserCanEditCabinet = chkEditCabinet.IsChecked.GetValueOrDefault();
                cabinetPermissions.UserCanPurgeItemsInCabinet = chkPurgeItemsInCabinet.IsChecked.GetValueOrDefault();
                cabinetPermissions.UserRestrictedOnCabinet = chkRestrictAllOnCabinet.IsChecked.GetValueOrDefault();
            }

            docPermissions.UserCanView = chkView.IsChecked.GetValueOrDefault();
            docPermissions.UserCanOpen = chkOpen.IsChecked.GetValueOrDefault();
            docPermissions.UserCanEdit = chkEdit.IsChecked.GetValueOrDefault();
            docPermissions.UserCanDelete = chkDelete.IsChecked.GetValueOrDefault();
            docPermissions.UserCanAdmin = chkAdmin.IsChecked.GetValueOrDefault();
            docPermissions.UserRestricted = chkRestrictAll.IsChecked.GetValueOrDefault();

            if (CloseOutAction != null) { CloseOutAction(true); }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the PropertyChanged event.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        public System.Windows.Window CurentWindow { get; set; }

        /// <summary>
        /// The setter discards assignments; the title is always read from the EditPermissionTitle
        /// resource.
        /// </summary>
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


        /// <summary>
        /// Re-applies the rules so that dependent boxes follow the one clicked.
        /// </summary>
        private void chkView_Click(object sender, RoutedEventArgs e)
        {
            UpdateChecks();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // False tells the host the edit was cancelled, and the model is left unchanged.
            if (CloseOutAction != null) { CloseOutAction(false); }
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // SaveAndOK is queued at Background priority instead of running inside the click
            // handler. It therefore runs after the click finishes and after any higher-priority
            // dispatcher work already waiting.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(SaveAndOK));
        }
    }
}
