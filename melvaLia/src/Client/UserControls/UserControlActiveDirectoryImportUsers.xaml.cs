/*
 * Lets a user query an Active Directory domain for its groups and users and save the chosen ones
 * to the server as local users and groups. Domain details come from text boxes and are copied into
 * fields before each query, because the directory and server work runs on background tasks. Those
 * tasks never touch controls directly; they queue every UI change through the Dispatcher, mostly
 * via SetError, SetResults and SetWaitDialogStatus. ExistingUsersGroups is the shared list of
 * users and groups already on the server. It decides which rows show as imported, and it grows as
 * items are saved, so users can be linked to newly added groups.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using weldeRel;
using weldeRel.Classes.Util;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.Selection;

namespace melvaLia.GUI.Client.UserControls
{
   /// <summary>
   /// Interaction logic for UserControlActiveDirectoryImportUsers.xaml
   /// </summary>
   public partial class UserControlActiveDirectoryImportUsers : UserControl, INotifyPropertyChanged, IClosableInPageControl
   {
      #region Members
      /// <summary>
      /// Snapshot of the connection inputs taken by GetDomainVariables on the UI thread, so
      /// RefreshUsers can read them from a worker task without touching controls.
      /// </summary>
      string domainName;
      string serverName;
      string domainUser;
      string domainPassword;
      string ldapArgs;
      #endregion

      #region Properties
      /// <summary>
      /// Users and groups already stored on the server. It can be supplied by the host; if it is
      /// null at load, it is created and filled by OnRefreshExistingUsers. PerformAddGroups appends
      /// to it.
      /// </summary>
      public List<AldenoUserModel> ExistingUsersGroups { get; set; }

      /// <summary>
      /// Maps straight onto the button panel's visibility; false collapses the panel, so it takes
      /// no layout space.
      /// </summary>
      public bool IsControlButtonsVisible
      {
         get { return pnlControlButtons.Visibility == Visibility.Visible; }
         set { pnlControlButtons.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
      }
      #endregion

      #region Events
      /// <summary>
      /// Raised on the UI thread by every SetWaitDialogStatus call with non-empty text, so one
      /// refresh raises it several times, not once per operation.
      /// </summary>
      public event Action WorkStarted;
      /// <summary>
      /// Raised by every SetWaitDialogStatus call with empty text.
      /// </summary>
      public event Action WorkEnded;
      #endregion

      #region Constructor
      /// <summary>
      /// When true, the Loaded handler reloads ExistingUsersGroups from the server even if the host
      /// already set it.
      /// </summary>
      public bool AlwaysRefreshExistingUsersOnLoad { get; set; }

      public UserControlActiveDirectoryImportUsers()
      {
         InitializeComponent();
         AlwaysRefreshExistingUsersOnLoad = false;
         this.Loaded += UserControl_Loaded;
      }
      #endregion

      #region Public Methods
      /// <summary>
      /// Validates and snapshots the inputs on the UI thread, hides the previous result count (-1
      /// means hidden), then runs the directory query on a worker task.
      /// </summary>
      public void OnRefreshUsers()
      {
         if (IsInfoValid())
         {
            SetResults(-1, -1);
            System.Threading.Tasks.Task.Factory.StartNew(() => RefreshUsers());
         }
      }

      /// <summary>
      /// Runs on a worker task: connect, read groups, read users, then bind both grids.
      /// errorMessage is replaced before each phase, so the catch reports the phase that failed,
      /// formatted with the exception message. The status is cleared on both success and failure.
      /// The domain is saved only after both queries succeed.
      /// </summary>
      public void RefreshUsers()
      {
         DirectoryEntry entry = null;
         string errorMessage = StringExt.GetStringFromResource("ImportActiveDirectoryErrorConnectingDomain");

         try
         {
            SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusContactingDomain"));
            entry = AldenoActiveDirectoryUtil.GetDomainEntry(domainName, serverName, domainUser, domainPassword, ldapArgs);

            // A bad domain, server or credentials therefore fail here and are reported with the
            // connecting-domain message.
            var t1 = entry.Properties.Count; //Just to force actual connection

            SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusGetGroups"));
            errorMessage = StringExt.GetStringFromResource("ImportActiveDirectoryErrorQueryGroups");
            var groups = AldenoActiveDirectoryUtil.GetGroups(entry);
            // Sorted by name with string.Compare, so the grid opens in alphabetical order.
            groups.Sort(((g1, g2) => string.Compare(g1.Name, g2.Name)));

            SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusGetUsers"));
            errorMessage = StringExt.GetStringFromResource("ImportActiveDirectoryErrorQueryUsers");
            // The group list is passed in, presumably so user memberships can refer to the same
            // group objects.
            var users = AldenoActiveDirectoryUtil.GetUsers(entry, groups);
            users.Sort(((u1, u2) => string.Compare(u1.Name, u2.Name)));

            SetResults(users.Count, groups.Count);

            SaveLastDomain();

            // Grid binding must run on the UI thread. An item is marked imported when an existing
            // entry has the same directory GUID, compared as strings ignoring case.
            Dispatcher.BeginInvoke(new Action(() =>
            {
               //Groups
               xamDataGridGroups.DataSource = groups.ConvertAll<AldenoActiveDirectoryModel>(g => new AldenoActiveDirectoryModel(g)
               {
                  OwningDomain = domainName,
                  IsImported = ExistingUsersGroups.Exists(e => string.Compare(e.User.ActiveDirectoryGuid, g.GroupGuid.ToString(), true) == 0)
               });

               //Users
               xamDataGridUsers.DataSource = users.ConvertAll<AldenoActiveDirectoryUserModel>(u => new AldenoActiveDirectoryUserModel(u)
               {
                  IsImported = ExistingUsersGroups.Exists(e => string.Compare(e.User.ActiveDirectoryGuid, u.UserGuid.ToString(), true) == 0)
               });
            }));
         }
         catch (Exception ex)
         {
            SetError(string.Format(errorMessage, ex.Message));
         }

         SetWaitDialogStatus(string.Empty);
      }

      /// <summary>
      /// Creates the shared list on first use so RefreshExistingUsers can clear and fill it.
      /// </summary>
      public void OnRefreshExistingUsers()
      {
         if (ExistingUsersGroups == null)
         {
            ExistingUsersGroups = new List<AldenoUserModel>();
         }
         System.Threading.Tasks.Task.Factory.StartNew(() => RefreshExistingUsers());
      }

      /// <summary>
      /// Clears ExistingUsersGroups and refills it from the server list, which excludes the default
      /// user. If the endpoint cannot be reached, the error is only logged and the list stays
      /// empty. A server fault goes to the common error handler, and the list keeps whatever was
      /// added before the fault.
      /// </summary>
      public void RefreshExistingUsers()
      {
         SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusRefreshExistingUsers"));

         ExistingUsersGroups.Clear();

         using (ServerTasksClient proxy = ServerTaskClientExt.GetServerTaskClient())
         {
            try
            {
               foreach (AldenoUser user in proxy.UserGetList(GetUserOptions.IgnoreDefaultUser, false))
               {
                  ExistingUsersGroups.Add(new AldenoUserModel(user));
               }
            }
            catch (EndpointNotFoundException ex1)
            {
               DebugLogger.WriteException(ex1);
            }
            catch (FaultException<AldenoServerError> ex2)
            {
               AldenoUtil.RunServerErrorHandler(ex2.Detail);
            }
            finally
            {
               // Close runs before the using block disposes the proxy.
               if (proxy != null)
                  proxy.Close();
            }
         }

         SetWaitDialogStatus(string.Empty);
      }
      #endregion

      #region Private Methods
      /// <summary>
      /// Only the domain name is required; an empty server, user or password is passed on as is. On
      /// failure it shows the message and moves keyboard focus to the domain box.
      /// </summary>
      bool IsInfoValid()
      {
         SetError(string.Empty);

         GetDomainVariables();
         if (string.IsNullOrEmpty(domainName))
         {
            SetError(StringExt.GetStringFromResource("ImportActiveDirectoryErrorDomainRequired"));
            Keyboard.Focus(txtDomain);
            return false;
         }

         return true;
      }

      void GetDomainVariables()
      {
         domainName = txtDomain.Text;
         serverName = txtServerName.Text;
         domainUser = txtDomainUserName.Text;
         domainPassword = pwdDomainPassword.Password;
         // All spaces are removed from the LDAP arguments, so "a, b" becomes "a,b".
         ldapArgs = txtLdapArgs.Text.ReplaceMultipleWhiteSpace().Replace(" ", "");
      }

      /// <summary>
      /// Empty text clears and collapses the error line. Safe to call from any thread because it
      /// goes through the Dispatcher.
      /// </summary>
      void SetError(string errorText)
      {
         Dispatcher.BeginInvoke(new Action(() =>
         {
            txtError.Text = errorText;
            txtError.Visibility = (string.IsNullOrEmpty(errorText) ? Visibility.Collapsed : Visibility.Visible);
         }));
      }

      /// <summary>
      /// Both counts must be zero or more for the line to show. SetResults(12, 3) shows the
      /// formatted text with 12 users and 3 groups, while SetResults(-1, -1) hides it.
      /// </summary>
      void SetResults(int userCount, int groupCount)
      {
         Dispatcher.BeginInvoke(new Action(() =>
         {
            txtResults.Text = string.Format(StringExt.GetStringFromResource("ImportActiveDirectoryResults"), userCount, groupCount);
            txtResults.Visibility = (userCount > -1 && groupCount > -1 ? Visibility.Visible : Visibility.Collapsed);
         }));
      }

      /// <summary>
      /// The visibility test is made on the calling thread, and the UI update is queued. It also
      /// disables the connection panel while work is shown, which blocks a second query from being
      /// started.
      /// </summary>
      void SetWaitDialogStatus(string statusText)
      {
         bool show = !string.IsNullOrEmpty(statusText);

         Dispatcher.BeginInvoke(new Action(() =>
         {
            // Keeps at most one animated bar as the second child: it is added only when one child
            // is present and removed from index 1 when hiding.
            if (show && spnlWaitContent.Children.Count < 2)
               spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/melvaLia;component/GUI/Client/Resource/wait_bar.gif")));
            else if (!show && spnlWaitContent.Children.Count > 1)
               spnlWaitContent.Children.RemoveAt(1);

            waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            txtWaitStatus.Text = statusText;

            pnlConnectDomain.IsEnabled = !show;
            if (show)
            {
               if (WorkStarted != null)
                  WorkStarted();
            }
            else
            {
               if (WorkEnded != null)
                  WorkEnded();
            }
         }));
      }

      /// <summary>
      /// Restores domain, server and user from a pipe-separated setting written by SaveLastDomain;
      /// the password is never stored.
      /// </summary>
      void LoadLastDomain()
      {
         string lastDomains = ServerSettings.Instance.LastUsedImportDomain;
         if (!string.IsNullOrEmpty(lastDomains))
         {
            string[] domains = lastDomains.Split('|');
            txtDomain.Text = domains[0];
            txtServerName.Text = domains[1];
            txtDomainUserName.Text = domains[2];
         }
      }

      void SaveLastDomain()
      {
         // For example, domain "corp", server "dc1" and user "admin" are stored as
         // "corp|dc1|admin".
         ServerSettings.Instance.LastUsedImportDomain = string.Join("|", new[] { domainName, serverName, domainUser });
         ServerSettings.Instance.SaveSettingsToServer(true);
      }

      /// <summary>
      /// Runs on a worker task from the Loaded handler and suggests domains; any failure is
      /// ignored, since these suggestions are optional. The computer's domain fills the box only if
      /// it is still empty. Its callback is queued until the Loaded handler finishes, so a domain
      /// restored by LoadLastDomain takes precedence.
      /// </summary>
      void FindAvailableDomains()
      {
         //Current Computer Domain
         try
         {
            Domain domain = Domain.GetComputerDomain();
            if (domain != null)
            {
               Dispatcher.BeginInvoke(new Action(() =>
               {
                  if (string.IsNullOrEmpty(txtDomain.Text))
                  {
                     txtDomain.Text = domain.Name;
                  }
               }));
            }
         }
         catch (Exception)
         {
         }

         //Server Forrest Domains
         try
         {
            var forest = Forest.GetCurrentForest();
            var currentSchema = ActiveDirectorySchema.GetCurrentSchema();

            var domains = forest.Domains;
            if (domains != null)
            {
               // Each forest domain is listed with its first domain controller as the server. A
               // domain whose controllers cannot be read throws inside the per-item try and is
               // skipped.
               this.Dispatcher.BeginInvoke(new Action(() =>
               {
                  foreach (Domain d in domains)
                  {
                     try
                     {
                        DomainServerInfo _domain = new DomainServerInfo()
                        {
                           DomainName = d.Name,
                           ServerName = d.DomainControllers[0].Name
                        };
                        txtDomain.Items.Add(_domain);
                     }
                     catch
                     {
                     }
                  }
               }));
            }
         }
         catch (Exception)
         {
         }
      }

      void SetUserSelection(bool selected)
      {
         if (selected)
            xamDataGridUsers.SelectAll();
         else
            xamDataGridUsers.SelectNone();
      }

      void SetGroupSelection(bool selected)
      {
         if (selected)
            xamDataGridGroups.SelectAll();
         else
            xamDataGridGroups.SelectNone();
      }

      /// <summary>
      /// Reads the selection on the UI thread and shows the wait status. It drops items already
      /// imported and saves the rest on a worker task. If every selected group was already
      /// imported, the task runs with an empty list and saves nothing.
      /// </summary>
      void AddGroups()
      {
         var groupsToAdd = GetSelectedGroups(); //Only add groups that does not already exists
         if (groupsToAdd.Count > 0)
         {
            SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusAddGroups"));

            groupsToAdd.RemoveAll(g => g.IsImported);

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
               PerformAddGroups(groupsToAdd);
               SetWaitDialogStatus(string.Empty);
            }
            );
         }
         else
         {
            MessageBox.Show(StringExt.GetStringFromResource("ImportActiveDirectoryErrorNoGroupsSelected"),
                            StringExt.GetStringFromResource("ImportActiveDirectoryErrorNoItemsSelected"),
                            MessageBoxButton.OK, MessageBoxImage.Information);
         }
      }

      /// <summary>
      /// ConvertAll keeps order, so index i refers to the same group in both lists. A failed save
      /// is logged and skipped: that row stays not imported, and later groups are still tried.
      /// Saved groups join ExistingUsersGroups, so PerformAddUsers can then link users to them.
      /// </summary>
      void PerformAddGroups(List<AldenoActiveDirectoryModel> selectedGroups)
      {
         List<AldenoUserModel> groupsToAdd = selectedGroups.ConvertAll(g => new AldenoUserModel(new AldenoUser()
         {
            IsGroup = true,
            Name = g.Name,
            ActiveDirectoryGuid = g.GroupGuid.ToString(),
         }));
         for (int i = 0; i < groupsToAdd.Count; i++)
         {
            AldenoUserModel group = groupsToAdd[i];
            try
            {
               group.SaveToServer();

               selectedGroups[i].IsImported = true;

               ExistingUsersGroups.Add(group);
            }
            catch (Exception ex)
            {
               DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to add group from active directory: {0}", group.Name));
            }
         }
      }

      /// <summary>
      /// Only rows whose data item is a group model are returned; other selected records are
      /// ignored.
      /// </summary>
      List<AldenoActiveDirectoryModel> GetSelectedGroups()
      {
         List<AldenoActiveDirectoryModel> selectedGroups = new List<AldenoActiveDirectoryModel>();

         foreach (ISelectableItem item in xamDataGridGroups.SelectedItems)
         {
            var r = item as DataRecord;
            AldenoActiveDirectoryModel group = r.DataItem as AldenoActiveDirectoryModel;
            if (group != null)
               selectedGroups.Add(group);
         }

         return selectedGroups;
      }

      /// <summary>
      /// Same flow as AddGroups, with the users grid and PerformAddUsers.
      /// </summary>
      void AddUsers()
      {
         var usersToAdd = GetSelectedUsers(); //Only add users that does not already exists
         if (usersToAdd.Count > 0)
         {
            SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusAddUsers"));

            usersToAdd.RemoveAll(g => g.IsImported);

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
               PerformAddUsers(usersToAdd);
               SetWaitDialogStatus(string.Empty);
            }
            );
         }
         else
         {
            MessageBox.Show(StringExt.GetStringFromResource("ImportActiveDirectoryErrorNoUsersSelected"),
                            StringExt.GetStringFromResource("ImportActiveDirectoryErrorNoItemsSelected"),
                            MessageBoxButton.OK, MessageBoxImage.Information);
         }
      }

      /// <summary>
      /// Runs on a worker task. First it gathers every membership group of the selected users that
      /// is not yet on the server. It asks the user which of them to add, saves those, and then
      /// saves each user linked to the groups that now exist.
      /// </summary>
      void PerformAddUsers(List<AldenoActiveDirectoryUserModel> selectedUsers)
      {
         List<AldenoUserModel> usersToAdd = new List<AldenoUserModel>();

         //Assemble a list of efcuser with their memberships lined up
         List<AldenoActiveDirectoryModel> groupsToAdd = new List<AldenoActiveDirectoryModel>();
         selectedUsers.ForEach(u =>
         {
            foreach (AldenoActiveDirectoryGroup group in u.User.Memberships)
            {
               //Do we have this groups already set up?
               if (ExistingUsersGroups.Find(g => g.IsGroup && string.Compare(g.User.ActiveDirectoryGuid, group.GroupGuid.ToString(), true) == 0) == null)
               {
                  //Does it not otherwise already exists within our group list?
                  groupsToAdd.AddIfUnique(new AldenoActiveDirectoryModel(group), (g1, g2) => g1.GroupGuid == g2.GroupGuid);
               }
            }
         });

         //Add missing groups 
         if (groupsToAdd.Count > 0)
         {
            bool result = true;
            // Invoke, not BeginInvoke, so the worker waits for the modal dialog's answer before
            // continuing.
            Dispatcher.Invoke(new Action(() =>
            {
               WindowModalDialog groupDialog = new WindowModalDialog(new UserControlActiveDirectoryImportSelectGroups(groupsToAdd));
               groupDialog.ResizeMode = ResizeMode.CanResize;
               groupDialog.SizeToContent = SizeToContent.Manual;
               groupDialog.Width =
                  groupDialog.MinWidth = 400;
               groupDialog.Height =
                  groupDialog.MinHeight = 400;

               result = groupDialog.ShowDialog().GetValueOrDefault();
            }));

            // Cancelling the group dialog aborts the whole import, so no users are saved either.
            if (!result) //Canceled 
               return;

            //Add selected users to groups
            if (groupsToAdd.Exists(g => g.ShouldAdd))
            {
               SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusAddGroups"));
               // Only groups the dialog marked ShouldAdd are saved; PerformAddGroups adds them to
               // ExistingUsersGroups, and the membership lookup below relies on that.
               PerformAddGroups(groupsToAdd.FindAll(g => g.ShouldAdd));
               SetWaitDialogStatus(StringExt.GetStringFromResource("ImportActiveDirectoryStatusAddUsers"));
            }
         }

         //Prepare users to save
         selectedUsers.ForEach(u =>
         {
            // A user is saved under its logon name with an empty password hash and its directory
            // GUID as a string.
            AldenoUserModel user = new AldenoUserModel(new AldenoUser()
            {
               IsGroup = false,
               Name = u.LogonName,
               PasswordHash = string.Empty,
               ActiveDirectoryGuid = u.UserGuid.ToString()
            });

            //Add to groups
            foreach (AldenoActiveDirectoryGroup group in u.User.Memberships)
            {
               // Memberships in groups the user chose not to add, or that failed to save, are left
               // out silently.
               AldenoUserModel eGroup = ExistingUsersGroups.Find(g => g.IsGroup && string.Compare(g.User.ActiveDirectoryGuid, group.GroupGuid.ToString(), true) == 0);
               if (eGroup != null)
               {
                  user.User.Groups.Add(eGroup.User);
               }
            }

            usersToAdd.Add(user);
         });

         //Save to server
         for (int i = 0; i < usersToAdd.Count; i++)
         {
            AldenoUserModel user = usersToAdd[i];
            try
            {
               user.SaveToServer();

               selectedUsers[i].IsImported = true;
            }
            catch (Exception ex)
            {
               DebugLogger.WriteExceptionWithComments(ex, string.Format("Attempting to add user from active directory: {0}", user.Name));
            }
         }
      }

      /// <summary>
      /// Mirrors GetSelectedGroups for the users grid.
      /// </summary>
      List<AldenoActiveDirectoryUserModel> GetSelectedUsers()
      {
         List<AldenoActiveDirectoryUserModel> selectedUsers = new List<AldenoActiveDirectoryUserModel>();

         foreach (ISelectableItem item in xamDataGridUsers.SelectedItems)
         {
            var r = item as DataRecord;
            AldenoActiveDirectoryUserModel user = r.DataItem as AldenoActiveDirectoryUserModel;
            if (user != null)
               selectedUsers.Add(user);
         }

         return selectedUsers;
      }
      #endregion

      #region Events
      /// <summary>
      /// The domain search starts in the background while the saved domain is restored on the UI
      /// thread. Existing users are loaded when none were supplied, or always if
      /// AlwaysRefreshExistingUsersOnLoad is set.
      /// </summary>
      void UserControl_Loaded(object sender, RoutedEventArgs e)
      {
         System.Threading.Tasks.Task.Factory.StartNew(() => FindAvailableDomains());

         LoadLastDomain();

         if (ExistingUsersGroups == null || AlwaysRefreshExistingUsersOnLoad)
         {
            this.OnRefreshExistingUsers();
         }
      }

      private void btnGetUsersAndGroups_Click(object sender, RoutedEventArgs e)
      {
         OnRefreshUsers();
      }

      /// <summary>
      /// The selected tab decides whether users or groups are added.
      /// </summary>
      private void btnAddToSybeLix_Click(object sender, RoutedEventArgs e)
      {
         if (tabUsers.IsSelected)
            AddUsers();
         else
            AddGroups();
      }

      /// <summary>
      /// Pressing Enter in a domain field starts the same query as the button.
      /// </summary>
      private void DomainBox_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.Key == Key.Return || e.Key == Key.Enter)
         {
            OnRefreshUsers();
         }
      }

      /// <summary>
      /// Fills the connection fields from a domain picked in the list; typed text does not trigger
      /// this, because SelectedItem is then not a DomainServerInfo.
      /// </summary>
      private void txtDomain_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         DomainServerInfo selected = txtDomain.SelectedItem as DomainServerInfo;
         if (selected != null)
         {
            txtServerName.Text = selected.ServerName;
            txtDomainUserName.Text = selected.UserName;
            pwdDomainPassword.Password = selected.UserPassword;
         }
      }

      /// <summary>
      /// Select All and Select None act only on the grid of the visible tab.
      /// </summary>
      private void btnSelectAll_Click(object sender, RoutedEventArgs e)
      {
         if (tabUsers.IsSelected)
            SetUserSelection(true);
         else
            SetGroupSelection(true);
      }

      private void btnSelectNone_Click(object sender, RoutedEventArgs e)
      {
         if (tabUsers.IsSelected)
            SetUserSelection(false);
         else
            SetGroupSelection(false);
      }

      private void OK_Click(object sender, RoutedEventArgs e)
      {
         CallClosing(true);
      }
      #endregion

      #region IClosableInPageControl
      public event Action<bool> CloseOutAction;
      public delegate void DialogClosingDelegate();
      public event DialogClosingDelegate DialogClosing;

      /// <summary>
      /// DialogClosing is raised before CloseOutAction, and either may have no subscribers.
      /// OK_Click always passes true.
      /// </summary>
      void CallClosing(bool result)
      {
         if (DialogClosing != null)
         {
            DialogClosing();
         }
         if (CloseOutAction != null)
         {
            CloseOutAction(result);
         }
      }
      #endregion

      #region IDialogControl
      public Window CurentWindow { get; set; }
      public string Title
      {
         // The title always comes from the resource string; assignments are ignored.
         get { return StringExt.GetStringFromResource("ActiveDirectoryImportUsers"); }
         set { }
      }
      #endregion

      #region INotifyPropertyChanged
      public event PropertyChangedEventHandler PropertyChanged;
      /// <summary>
      /// Raises PropertyChanged for the given name if anyone is subscribed.
      /// </summary>
      protected virtual void Changed(string propertyName)
      {
         if (PropertyChanged != null)
         {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
         }
      }
      #endregion

   }
}
