using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Creates or edits a user or a group (a group is an AldenoUser with IsGroup set): its name,
    /// a user's password, the groups a user belongs to or the users a group holds, and the
    /// administration rights. OK stores it on the server (UserSaveToDB) and closes with true.
    /// </summary>
    public partial class UserControlEditUser : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// One line of the membership list: a group (for a user) or a user (for a group).
        /// </summary>
        public class MembershipItem
        {
            public AldenoUser User { get; set; }
            public string Name { get { return User.Name; } }
            public bool IsChecked { get; set; }
            public bool WasChecked { get; set; }
        }

        private readonly AldenoUserModel _model;
        private readonly bool _isNew;
        private List<AldenoUser> _allUsers = new List<AldenoUser>();
        private List<MembershipItem> _membership = new List<MembershipItem>();

        public event Action<bool> CloseOutAction = (b) => { };

        /// <summary>
        /// A new user.
        /// </summary>
        public UserControlEditUser()
            : this(new AldenoUserModel(new AldenoUser()))
        {
        }

        public UserControlEditUser(AldenoUserModel user)
        {
            InitializeComponent();

            _model = user;
            _isNew = user.UserID <= 0;

            AldenoUser u = _model.User;
            txtName.Text = u.Name;
            txtName.IsEnabled = !u.IsProtectedUser;

            if (u.IsGroup)
            {
                lblName.Text = "Group name:";
                grpMembership.Header = "Users in this group";
                lblPassword.Visibility = pwdPassword.Visibility = Visibility.Collapsed;
                lblConfirm.Visibility = pwdConfirm.Visibility = Visibility.Collapsed;
                txtPasswordHint.Visibility = Visibility.Collapsed;
            }
            else if (_isNew)
            {
                txtPasswordHint.Visibility = Visibility.Collapsed;
            }

            AldenoSystemPermissions p = u.Permissions ?? new AldenoSystemPermissions();
            chkAdminCabinets.IsChecked = p.CanAdminCabinets;
            chkAdminUsers.IsChecked = p.CanAdminUsers;
            chkAdminServer.IsChecked = p.CanAdminServer;
            chkAdminFileSessions.IsChecked = p.CanAdminFileSessions;
            chkAdminBackup.IsChecked = p.CanAdminBackup;
            chkAdminFtsOcr.IsChecked = p.CanAdminFtsOcr;
            chkAdminTemplates.IsChecked = p.CanAdminTemplates;
            chkAdminProfiles.IsChecked = p.CanAdminProfiles;
            chkAdminAuditLogs.IsChecked = p.CanAdminAuditLogs;
            chkAdminImportExport.IsChecked = p.CanAdminImportExport;
            chkAdminRetentionItems.IsChecked = p.CanAdminRetentionItems;
            chkRestrictedAll.IsChecked = p.RestrictedAll;
            // The built-in administrator keeps its rights.
            pnlPermissions.IsEnabled = !u.IsProtectedUser;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            AldenoUser u = _model.User;
            Task.Factory.StartNew(() =>
            {
                List<AldenoUser> all = new List<AldenoUser>();
                List<AldenoUser> members = new List<AldenoUser>();
                this.CallServer("UserControl_Loaded", client =>
                {
                    all = (client.UserGetList(GetUserOptions.Both, false) ?? new AldenoUser[0]).ToList();
                    if (!_isNew)
                    {
                        members = (u.IsGroup ? client.UserGetGroupsUsers(u.UserID) : client.UserGetUsersGroups(u.UserID))
                            ?.ToList() ?? new List<AldenoUser>();
                    }
                    else if (u.Groups != null)
                    {
                        members = u.Groups;
                    }
                });

                Dispatcher.BeginInvoke((Action)(() =>
                {
                    _allUsers = all;
                    // A user chooses among groups, a group among users.
                    _membership = all.Where(x => x.IsGroup != u.IsGroup && x.UserID != u.UserID)
                        .OrderBy(x => x.Name, StringComparer.OrdinalIgnoreCase)
                        .Select(x =>
                        {
                            bool member = members.Any(m => m.UserID == x.UserID);
                            return new MembershipItem { User = x, IsChecked = member, WasChecked = member };
                        }).ToList();
                    lstMembership.ItemsSource = _membership;
                    IsEnabled = true;
                    txtName.Focus();
                }));
            });
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            AldenoUser u = _model.User;
            string name = (txtName.Text ?? string.Empty).Trim();
            if (name.Length == 0)
            {
                txtError.ShowText(u.IsGroup ? "Please enter a group name." : "Please enter a user name.");
                return;
            }
            if (_allUsers.Any(x => x.UserID != u.UserID && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                txtError.ShowText("A user or group with this name already exists.");
                return;
            }
            if (!u.IsGroup)
            {
                if (pwdPassword.Password != pwdConfirm.Password)
                {
                    txtError.ShowText("The passwords do not match.");
                    return;
                }
                if (_isNew && pwdPassword.Password.Length == 0)
                {
                    txtError.ShowText("Please enter a password for the new user.");
                    return;
                }
                if (pwdPassword.Password.Length > 0)
                    u.PasswordHash = PasswordHasher.ComputePasswordHash(pwdPassword.Password);
            }

            _model.Name = name;
            u.Permissions = new AldenoSystemPermissions
            {
                UserID = u.UserID,
                CanAdminCabinets = chkAdminCabinets.IsChecked.GetValueOrDefault(),
                CanAdminUsers = chkAdminUsers.IsChecked.GetValueOrDefault(),
                CanAdminServer = chkAdminServer.IsChecked.GetValueOrDefault(),
                CanAdminFileSessions = chkAdminFileSessions.IsChecked.GetValueOrDefault(),
                CanAdminBackup = chkAdminBackup.IsChecked.GetValueOrDefault(),
                CanAdminFtsOcr = chkAdminFtsOcr.IsChecked.GetValueOrDefault(),
                CanAdminTemplates = chkAdminTemplates.IsChecked.GetValueOrDefault(),
                CanAdminProfiles = chkAdminProfiles.IsChecked.GetValueOrDefault(),
                CanAdminAuditLogs = chkAdminAuditLogs.IsChecked.GetValueOrDefault(),
                CanAdminImportExport = chkAdminImportExport.IsChecked.GetValueOrDefault(),
                CanAdminRetentionItems = chkAdminRetentionItems.IsChecked.GetValueOrDefault(),
                RestrictedAll = chkRestrictedAll.IsChecked.GetValueOrDefault(),
            };

            if (!u.IsGroup)
                u.Groups = _membership.Where(m => m.IsChecked).Select(m => m.User).ToList();

            _model.SaveToServer();
            if (_model.UserID <= 0)
            {
                txtError.ShowText("The server did not store the " + (u.IsGroup ? "group." : "user."));
                return;
            }

            // A group's members are stored on each user whose membership changed.
            if (_model.User.IsGroup)
                SaveGroupMembers(_model.User);

            CloseOutAction(true);
        }

        private void SaveGroupMembers(AldenoUser group)
        {
            List<MembershipItem> changed = _membership.Where(m => m.IsChecked != m.WasChecked).ToList();
            if (changed.Count == 0)
                return;

            this.CallServer("SaveGroupMembers", client =>
            {
                foreach (MembershipItem item in changed)
                {
                    AldenoUser user = client.UserGet(item.User.UserID);
                    if (user == null)
                        continue;
                    List<AldenoUser> groups = (client.UserGetUsersGroups(user.UserID) ?? new AldenoUser[0]).ToList();
                    groups.RemoveAll(g => g.UserID == group.UserID);
                    if (item.IsChecked)
                        groups.Add(group);
                    user.Groups = groups;
                    client.UserSaveToDB(user);
                }
            });
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return _model.User.IsGroup ? (_isNew ? "New Group" : "Edit Group") : (_isNew ? "New User" : "Edit User"); }
            set { }
        }

        #endregion
    }
}
