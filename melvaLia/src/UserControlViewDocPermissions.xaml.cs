/*
 * Shows one document's permissions together with a summary of the current user's effective rights.
 * Assigning PermissionsInfo, or loading the control outside the designer, runs RefreshPermissions:
 * it loads the permissions, binds permissionsList and rebuilds EffectivePermissionsString.
 * Clicking the cabinet area opens a popup and queues a load of the cabinet's permissions from the
 * server, matched to user records by UserID. The content panel binds to this control, whose
 * properties raise PropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Threading;
using System.ServiceModel;
using weldeRel.Util;
using weldeRel.Ext;
namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlViewDocPermissions.xaml
    /// </summary>
    public partial class UserControlViewDocPermissions : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the displayed permissions. Assigning a different instance through
        /// PermissionsInfo reloads the view immediately.
        /// </summary>
        private weldeRel.Classes.Data.IDocPermissionsEditable _permissionsInfo;
        /// <summary>
        /// Rebuilt from the server each time the cabinet popup is opened; each entry wraps one
        /// server permission record.
        /// </summary>
        private List<weldeRel.GUI.Client.AldenoDocPermissionsModel> _cabinetPermissions;
        public weldeRel.Classes.Data.IDocPermissionsEditable PermissionsInfo
        {
            get
            {
                return _permissionsInfo;
            }
            set
            {
                if (_permissionsInfo != value)
                {
                    _permissionsInfo = value;
                    // Reassigning the same instance does not trigger a reload.
                    RefreshPermissions();
                }
            }
        }
        string effectivePermissionsString = string.Empty;

        public UserControlViewDocPermissions()
        {
            this.InitializeComponent();
            // Only the content panel gets this control as its DataContext, not the whole control.
            this.stackPanelContentArea.DataContext = this;
        }

 

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The design-mode check keeps the designer from calling LoadPermissions.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                RefreshPermissions();
            }
        }

        /// <summary>
        /// Refreshes the UI from the underlying item.
        /// </summary>
        public void RefreshPermissions()
        {
            // With no permissions info, nothing changes, and the previous list and summary stay in
            // place.
            if (_permissionsInfo != null)
            {
                _permissionsInfo.LoadPermissions();

                // PermissionsInfo is raised after LoadPermissions so that bindings read the
                // freshly loaded values.
                Changed("PermissionsInfo");
                this.permissionsList.ItemsSource = _permissionsInfo.Permissions;
                EffectivePermissionsString = GetEffectivePermissionsString();
            }
        }

        #region Properties
        public string EffectivePermissionsString
        {
            get
            {
                return this.effectivePermissionsString;
            }
            set
            {
                if (this.effectivePermissionsString != value)
                {
                    this.effectivePermissionsString = value;
                    this.Changed("EffectivePermissionsString");
                }
            }
        }


        #endregion

        /// <summary>
        /// Called only from RefreshPermissions, inside its null check. A restricted user gets an
        /// empty string. Otherwise the set flags are joined in a fixed order: a user who can view
        /// and open gets "View | Open", and a user with no flags gets an empty string.
        /// </summary>
        private string GetEffectivePermissionsString()
        {
            string sEffectivePermissions = string.Empty;
            if (!_permissionsInfo.Doc.Permissions.UserRestricted)
            {
                List<string> effectivePerms = new List<string>();

                if (_permissionsInfo.Doc.Permissions.UserCanView)
                    effectivePerms.Add("View");
                if (_permissionsInfo.Doc.Permissions.UserCanOpen)
                    effectivePerms.Add("Open");
                if (_permissionsInfo.Doc.Permissions.UserCanEdit)
                    effectivePerms.Add("Edit");
                if (_permissionsInfo.Doc.Permissions.UserCanDelete)
                    effectivePerms.Add("Delete");
                if (_permissionsInfo.Doc.Permissions.UserCanAdmin)
                    effectivePerms.Add("Admin");

                sEffectivePermissions = string.Join(" | ", effectivePerms);
            }
            return sEffectivePermissions;
        }

        /// <summary>
        /// Opens a new server client on each call and requests the permissions for the document's
        /// cabinet. A null result leaves the previous list bound.
        /// </summary>
        private void LoadCabinetPermissionsFromServer()
        {
            if (_permissionsInfo != null)
            {
                using (ServerTasksClient client = weldeRel.Ext.ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        List<weldeRel.Classes.AldenoCabinetPermissions> cabinetPerms = client.CabinetGetPermissions(_permissionsInfo.Doc.CabinetID);
                        if (cabinetPerms != null)
                        {
                            _cabinetPermissions = cabinetPerms.ConvertAll<weldeRel.GUI.Client.AldenoDocPermissionsModel>(p => {return  new weldeRel.GUI.Client.AldenoDocPermissionsModel(p); });

                            // All users are fetched once and matched in memory. A permission with
                            // no matching user keeps whatever User it already had.
                            List<weldeRel.Data.AldenoUser> users = new List<weldeRel.Data.AldenoUser>(client.UserGetList(weldeRel.Commands.GetUserOptions.eAllUsers, false));

                            _cabinetPermissions.ForEach(p =>
                            {
                                weldeRel.Data.AldenoUser user = users.Find(u => u.UserID == p.Permissions.UserID);
                                if (user != null)
                                    p.User = user;
                            });

                            cabinetPermissionsList.ItemsSource = _cabinetPermissions;
                        }
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        // An unreachable server is only logged, so the popup keeps whatever list
                        // it had before.
                        DebugLogger.WriteLine("UserControlViewDocPermissions", "Failed to talk to server in LoadCabinetPermissionsFromServer");
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<weldeRel.Commands.AldenoServerError> ex)
                    {
                        // Server faults go to the shared server error handler with the fault
                        // detail.
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    finally
                    {
                        // Close (or Abort, when the channel has faulted) runs here, and the using
                        // block then also disposes the client.
                        client.CloseOrAbort();
                    }
                }
            }
        }

        private void CabinetPermissions_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The load is queued at Background priority so the popup opens first. The list fills
            // in later, when the load runs on the UI thread.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)LoadCabinetPermissionsFromServer);
            this.popupCabinetPermissions.PlacementTarget = sender as UIElement;
            // With StaysOpen false, the popup closes when the user clicks outside it.
            this.popupCabinetPermissions.StaysOpen = false;
            this.popupCabinetPermissions.IsOpen = true;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when there are subscribers.
        /// </summary>
        protected virtual void Changed(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

    }


}
