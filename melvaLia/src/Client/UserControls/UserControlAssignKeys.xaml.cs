/*
 * Lets an administrator assign users to one of three special license key types (QuickBooks
 * integration, zonal, automated workflow), up to a per-type count read from
 * ServerSettings.Instance. On load it fetches the user list from the server on a background task.
 * It then binds the users to the left grid on the UI thread and selects the first key type, which
 * fills the assigned grid and the limit text. Each add or remove edits AssignedUsers, writes its
 * user IDs back into the matching settings list and sends the whole settings XML to the most
 * recent server. Automated workflow changes also update the changed user's own record. The combo
 * box index is cast straight to SpecialKeyType, so its item order must match that enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

using weldeRel;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Commands;
using weldeRel.Util;
using System.ServiceModel;
using weldeRel.Settings;
using Infragistics.Windows.DataPresenter;
using System.Threading.Tasks;
using weldeRel.Ext;


namespace melvaLia.GUI.Client.UserControls
{
/// <summary>
/// Interaction logic for UserControlAssignKeys.xaml
/// </summary>
public partial class UserControlAssignKeys : UserControl, IClosableInPageControl
   {
   /// <summary>
   /// Replaced as a whole by LoadUsers; holds every user the server returned except user ID 1,
   /// deleted ones included.
   /// </summary>
   private List<AldenoUserModel> AllUsers = new List<AldenoUserModel>();
   /// <summary>
   /// Always built from objects in AllUsers, so reference equality in Contains and Remove matches
   /// rows of the left grid.
   /// </summary>
   private List<AldenoUserModel> AssignedUsers = new List<AldenoUserModel>();
   private AldenoUserModel Administrator;

   /// <summary>
   /// Set by UpdateLimit for the selected key type; adding stops once AssignedUsers.Count reaches
   /// it.
   /// </summary>
   private int CurrentKeyLimit;

   /// <summary>
   /// In dialog mode the control gets a close button and a fixed 500x300 size; NaN width and height
   /// let it size to its host instead.
   /// </summary>
   private void SetControlAppearance(bool isDialogWindow)
      {
      if (isDialogWindow)
         {
         btnClose.Visibility = Visibility.Visible;
         Width = 500;
         Height = 300;
         }
      else
         {
         btnClose.Visibility = Visibility.Collapsed;
         Width = Double.NaN;
         Height = Double.NaN;
         }
      }

   public UserControlAssignKeys() : this(false)
      {
      }

   public UserControlAssignKeys(bool isDialogWindow)
      {
      InitializeComponent();
      SetControlAppearance(isDialogWindow);
      // User loading waits for Loaded, so the grids and combo box exist before they are filled.
      this.Loaded += UserControlAssignKeys_Loaded;
      }

   private void AssignUserToSelectedKeyType()
      {
      AldenoUserModel selectedUser = GetSelectedAllUsers();
      if (selectedUser != null)
         {
         // Contains works here because both grids hold the same AldenoUserModel objects taken
         // from AllUsers.
         if (!AssignedUsers.Contains(selectedUser))
            {
            // With a limit of 2 and two users already assigned, 2 < 2 fails, so the message box
            // shows and nothing is saved.
            if (AssignedUsers.Count < CurrentKeyLimit)
               {
               AssignedUsers.Add(selectedUser);
               // Every add is saved at once, one server round trip per click.
               SaveAssignedUsers(selectedUser);
               // A plain List raises no change events, so the source is cleared and set again to
               // make the grid rebind.
               xamDataGridAssignedUsers.DataSource = null;
               xamDataGridAssignedUsers.DataSource = AssignedUsers;
               }
            else
               {
               MessageBox.Show(Window.GetWindow(this), "UserControlAssignKeysLimitReachedMessage".GetStringFromResource(), 
                  "UserControlAssignKeysLimitReachedMessageCaption".GetStringFromResource(), MessageBoxButton.OK, 
                  MessageBoxImage.Asterisk);
               }
            }
         }
      }

   /// <summary>
   /// No limit check here; removing always lowers the count and is saved right away like an add.
   /// </summary>
   private void RemoveAssignedUserFromSelectedKeyType()
      {
      AldenoUserModel selectedUser = GetSelectedAssignedUsers();
      if (selectedUser != null)
         {
         AssignedUsers.Remove(selectedUser);
         // The removed user is passed on so an automated workflow license can be recomputed for
         // that user.
         SaveAssignedUsers(selectedUser);
         xamDataGridAssignedUsers.DataSource = null;
         xamDataGridAssignedUsers.DataSource = AssignedUsers;
         }
      }

   private void SelectKeyType()
      {
      // An index of -1 or beyond the enum matches no case, so nothing is shown and the limit is
      // left unchanged.
      SpecialKeyType typeToShow = (SpecialKeyType)cmbSpecialKeyTypes.SelectedIndex;
      switch(typeToShow)
         {
         case SpecialKeyType.QBIntegration:
            {
            ShowQuickbooksUsers();
            UpdateLimit(ServerSettings.Instance.QuickBooksLicensesCount);
            break;
            }
         case SpecialKeyType.ZonalLicenses:
            {
            ShowZonalUsers();
            UpdateLimit(ServerSettings.Instance.ZonalLicenses);
            break;
            }
         case SpecialKeyType.AutomatedWorkflow:
            {
            ShowAutomatedWorkflowUsers();
            UpdateLimit(ServerSettings.Instance.AutomatedWorkflowLicensesCount);
            break;
            }
         }

      }

   private void SaveAssignedUsers(AldenoUserModel changedUser)
      {
      // The current combo selection decides which ID list is overwritten, so the selection must
      // not change between editing AssignedUsers and saving.
      SpecialKeyType saveType = (SpecialKeyType)cmbSpecialKeyTypes.SelectedIndex;

      switch(saveType)
         {
         case SpecialKeyType.QBIntegration:
            {
            ServerSettings.Instance.QuickBooksUserIds = AssignedUsers.ConvertAll(u => u.User.UserID);
            // A new client is made and disposed for each save; the settings are sent as
            // ServerOnly.
            using (ServerTasksClient sc = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port))
               sc.ServerSaveSettings(ServerSettings.Instance.ToXML(), AldenoServerSettingsType.ServerOnly, false);
            break;
            }
         case SpecialKeyType.ZonalLicenses:
            {
            ServerSettings.Instance.ZonalUserIds = AssignedUsers.ConvertAll(u => u.User.UserID);
            using (ServerTasksClient sc = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port))
               sc.ServerSaveSettings(ServerSettings.Instance.ToXML(), AldenoServerSettingsType.ServerOnly, false);
            break;
            }
         case SpecialKeyType.AutomatedWorkflow:
            {
            ServerSettings.Instance.AutomatedWorkflowUserIds = AssignedUsers.ConvertAll(u => u.User.UserID);
            using (ServerTasksClient sc = ServerTasksClient.CreateClient(UserSettings.Instance.MostRecentServer.Address, UserSettings.Instance.MostRecentServer.Port))
               sc.ServerSaveSettings(ServerSettings.Instance.ToXML(), AldenoServerSettingsType.ServerOnly, false);
            UpdateAutomatedWorkflowLicensesInUserDB(changedUser);
            break;
            }
         }
      }

   private void ShowZonalUsers()
      {
      // Stored IDs with no match in AllUsers, such as user ID 1, are dropped here, and the next
      // save writes back only the matched IDs.
      AssignedUsers = GetUsersFromListOfIds(ServerSettings.Instance.ZonalUserIds);
      xamDataGridAssignedUsers.DataSource = AssignedUsers;
      UpdateLimit(ServerSettings.Instance.ZonalLicenses);
      }

   private void ShowQuickbooksUsers()
      {
      AssignedUsers = GetUsersFromListOfIds(ServerSettings.Instance.QuickBooksUserIds);
      xamDataGridAssignedUsers.DataSource = AssignedUsers;
      UpdateLimit(ServerSettings.Instance.QuickBooksLicensesCount);
      }

   private void ShowAutomatedWorkflowUsers()
      {
      AssignedUsers = GetUsersFromListOfIds(ServerSettings.Instance.AutomatedWorkflowUserIds);
      xamDataGridAssignedUsers.DataSource = AssignedUsers;
      UpdateLimit(ServerSettings.Instance.AutomatedWorkflowLicensesCount);
      }

   /// <summary>
   /// Keeps the order of userIds, and a repeated ID yields the same object twice. A null list
   /// throws in foreach, which is logged, and an empty list is returned.
   /// </summary>
   private List<AldenoUserModel> GetUsersFromListOfIds(List<long> userIds)
      {
      List<AldenoUserModel> users = new List<AldenoUserModel>();
      try
         {
         foreach(long userId in userIds)
            {
            AldenoUserModel foundUser = AllUsers.Find(u => u.User.UserID == userId);
            if (foundUser != null)
               {
               users.Add(foundUser);
               }
            }
         return users;
         }
      catch(Exception e)
         {
         DebugLogger.WriteException(e);
         users = new List<AldenoUserModel>();
         return users;
         }
      }

   private AldenoUserModel GetSelectedAllUsers()
      {
      // Only the first selected record is used, even when several are selected.
      var selectedItems = xamDataGridAllUsers.SelectedItems.Records;
      if ((selectedItems != null) && (selectedItems.Count > 0))
         {
         return (selectedItems[0] as DataRecord).DataItem as AldenoUserModel;
         }
      return null;
      }

   private AldenoUserModel GetSelectedAssignedUsers()
      {
      var selectedItems = xamDataGridAssignedUsers.SelectedItems.Records;
      if ((selectedItems != null) && (selectedItems.Count > 0))
         {
         return (selectedItems[0] as DataRecord).DataItem as AldenoUserModel;
         }
      return null;
      }

   private void UpdateLimit(int limit)
      {
      CurrentKeyLimit = limit;
      // The limit is put into a localized format string.
      txtLimit.Text = String.Format("UserControlAssignKeysLimit".GetStringFromResource(), limit);
      }

   private void UpdateAllUsers()
      {
      // LoadUsers runs on the thread pool; the continuation runs whether it succeeded or not.
      Task task = Task.Factory.StartNew(LoadUsers);
      task.ContinueWith(
         t =>
         {
         // Grid and combo box may only be touched on the UI thread, hence the dispatcher.
         this.Dispatcher.BeginInvoke(new Action(() =>
            {
            // Shows only users whose DeletedByUserID is below 1, e.g. 0.
            xamDataGridAllUsers.DataSource = AllUsers.FindAll(u => u.User.DeletedByUserID < 1);
            // The handler is attached only after users are loaded, so SelectKeyType never works on
            // an empty AllUsers; setting index 0 then raises it.
            cmbSpecialKeyTypes.SelectionChanged+= cmbSpecialKeyTypes_SelectionChanged;
            cmbSpecialKeyTypes.SelectedIndex = 0;
            }
            ));
         }
      );
      }

   private void LoadUsers()
      {
      using (ServerTasksClient sc = ServerTaskClientExt.GetServerTaskClient())
         {
         try
            {
            // On an endpoint or server fault, AllUsers keeps its earlier contents, an empty list
            // at first.
            AldenoUser[] user = sc.UserGetList(GetUserOptions.ListForServerUsers, true);

            if (user != null)
               {
               AllUsers = new List<AldenoUserModel>();
               user.ForEach(u => AllUsers.Add(new AldenoUserModel(u)));
               // User ID 1 is kept apart in Administrator before being taken out of AllUsers.
               Administrator = AllUsers.FirstOrDefault(u => u.User.UserID == 1);
               AllUsers.Remove(u => u.User.UserID == 1); // don't bother with admin 
               }
            }
         catch(EndpointNotFoundException e)
            {
            DebugLogger.WriteLine("UserControlEditDocPermissions", "Failed to talk to server in LoadUsersFromServer");
            DebugLogger.WriteException(e);
            }
         catch (FaultException<AldenoServerError> fe)
            {
            AldenoUtil.RunServerErrorHandler(fe.Detail);
            }
         finally
            {
            if (sc != null)
               sc.Close();
            }
         }
      }

   /// <summary>
   /// The license flag is true for user ID 1, or else whatever the updated settings report for that
   /// user. It is then saved with the user record, apart from the settings save.
   /// </summary>
   private void UpdateAutomatedWorkflowLicensesInUserDB(AldenoUserModel user)
      {
      //hack fix: admin always can have an Automated Users license
      user.SaveAutomatedWorkflowLicense(user.User.UserID == 1 || ServerSettings.Instance.AutomatedWorkflowAvailable(user.User.UserID));
      user.SaveToServer();
      }
//*********************************************
//*********** Event Handlers ******************
//*********************************************
   private void UserControlAssignKeys_Loaded(object sender, RoutedEventArgs e)
      {
      UpdateAllUsers();
      }

   private void cmbSpecialKeyTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {
      SelectKeyType();
      }

   private void btnClose_Click(object sender, RoutedEventArgs e)
      {
      CloseOutAction(true);
      }

   private void btnAddUser_Click(object sender, RoutedEventArgs e)
      {
      AssignUserToSelectedKeyType();
      }

   private void btnRemoveUser_Click(object sender, RoutedEventArgs e)
      {

      RemoveAssignedUserFromSelectedKeyType();
      }

   private void xamDataGridAllUsers_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
      }

//*********************************************
//*********** IClosableInPageControl Implementation*
//*********************************************
   #region IClosableInPageControl implementation

   public event Action<bool> CloseOutAction;

    public Window CurentWindow { get; set; }

   /// <summary>
   /// The getter always returns the localized title, and the setter ignores its value.
   /// </summary>
   public string Title
      {
      get
         {
         return "AssignKeysTitle".GetStringFromResource();
         }
      set
         {

         }
      }

   #endregion



   }
}
