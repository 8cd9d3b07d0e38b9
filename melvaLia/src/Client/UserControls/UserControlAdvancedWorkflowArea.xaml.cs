/*
 * Loads the workflow instances assigned to the current user from the server, attaches each one's
 * documents, sorts them and binds them to a grid. A refresh runs the server calls on a pool thread
 * and sends every grid and status change to the UI thread through the Dispatcher. The sort method,
 * the sort attribute id and the sort order live in UserSettings.Instance. Changing one through its
 * selector stores it and starts a new refresh, unless the value is unchanged or a refresh is
 * already running, which _isRefreshing records. Double-click or the menu continues the selected
 * workflow. Delete clears its assignment, saves it and reloads. When the control loads, the
 * attribute list is fetched on a background task with a prompt entry first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Threading.Tasks;
using Infragistics.Windows.DataPresenter;

using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;


using System.ServiceModel;

namespace melvaLia.GUI.Client.UserControls
  {
  public partial class UserControlAdvancedWorkflowArea : UserControl
    {
    #region MEMBER VARIABLES
    
    /// <summary>
    /// True while RefreshWorkflowInstancesThreadMethod is running. A second refresh started
    /// meanwhile returns at once, and the sort setters skip their refresh.
    /// </summary>
    private bool _isRefreshing = false;
    
    #endregion
    
    #region PROPERTIES
    
    /// <summary>
    /// The same list object is kept for the control's lifetime. Refreshes clear and refill it in
    /// place, so the grid's DataSource is reset to null and back afterwards so that it picks up the
    /// new contents.
    /// </summary>
    public List<WorkflowInstanceModel>  WorkflowInstances  { get; set;}
    
    /// <summary>
    /// Recomputed from the grid on every read: the data item of the first selected record, or null
    /// when nothing is selected.
    /// </summary>
    public WorkflowInstanceModel SelectedWorkflowInstance
      {
      get
        {
        if (this.xamDataGridWorkflows.SelectedItems.Records.Count > 0)
          {
          return (this.xamDataGridWorkflows.SelectedItems.Records[0] as DataRecord).DataItem as WorkflowInstanceModel;
          }
        else
          return null;
        }
      }
    
    #endregion
    
    #region CONSTRUCTORS

    /// <summary>
    /// The grid is bound to the empty list at once. The first real load happens in the Loaded
    /// handler.
    /// </summary>
    public UserControlAdvancedWorkflowArea ()
      {
      InitializeComponent ();
      
      this.WorkflowInstances = new List<WorkflowInstanceModel> ();
      
      this.xamDataGridWorkflows.DataSource = WorkflowInstances;
      
      this.Loaded += UserControlAdvancedWorkflowArea_Loaded;
      }
      
    #endregion
    /// <summary>
    /// Copied from UserSettings at the start of each sort and read by every Comparison method. This
    /// keeps one sort pass consistent even if the setting changes.
    /// </summary>
    private bool _sortAscending = true;
    
    /// <summary>
    /// Sets the method for sorting the list of workflows (stored in local settings).
    /// </summary>
    private void SetSortMethod (AdvancedWorkflowSortMethod method)
      {
      // Computed before the setting is overwritten, so it compares the old and new method. On
      // Loaded the stored method is passed back in, the values match, and no extra refresh starts.
      bool shouldRefresh = UserSettings.Instance.WorkflowSortMethod != method && !_isRefreshing;
      
      UserSettings.Instance.WorkflowSortMethod = method;
      
      // The attribute picker is only relevant, and only shown, for attribute sorting.
      this.SelectAttributeToSortBy.Visibility = (method == AdvancedWorkflowSortMethod.Attribute ? Visibility.Visible : Visibility.Collapsed);
      // The enum value doubles as the combo index. Setting it can raise
      // SelectSortBy_SelectionChanged, which re-enters here with the same method. Because the
      // setting was already stored above, that nested call does not refresh again.
      this.SelectSortBy.SelectedIndex = (int)method;
      
      ShowSelectedSortField (method);
      
      if (shouldRefresh)
        {
        RefreshWorkflowInstances ();
        }
      }
    
    /// <summary>
    /// Sets the attribute to sort the list of workflows (analyzes the workflow documents)
    /// </summary>
    private void SetSortAttributeId (long attributeId)
      {
      // Also stores -1 from the prompt entry. PopulateAttributeValueForWorkflowInstances treats
      // any id of zero or below as "no attribute" and clears the values.
      bool shouldRefresh = UserSettings.Instance.WorkflowSortAttributeId != attributeId && !_isRefreshing;
      
      UserSettings.Instance.WorkflowSortAttributeId = attributeId;
      
      if (shouldRefresh)
        {
        RefreshWorkflowInstances ();
        }
      }
    
    private void SetSortOrder (bool sortAscending)
      {
      bool shouldRefresh = UserSettings.Instance.WorkflowSortAscending != sortAscending && !_isRefreshing;
      
      UserSettings.Instance.WorkflowSortAscending = sortAscending;

      // Index 0 means ascending and 1 means descending. The re-entrant SelectionChanged call finds
      // the setting already stored and does not refresh.
      this.SelectSortOrder.SelectedIndex = (sortAscending ? 0 : 1);
      
      if (shouldRefresh)
        {
        RefreshWorkflowInstances();
        }
      }
    
    public void RefreshWorkflowInstances ()
      {
      // The continuation runs whenever the task ends, including after an exception or an early
      // return because another refresh was running. So the count it publishes is whatever the list
      // holds at that moment.
      Task.Factory.StartNew (RefreshWorkflowInstancesThreadMethod).ContinueWith (t => 
        {
        this.Dispatcher.BeginInvoke (new Action(() => 
          {
          aldenoCommands.UpdateAssignedWorkflowCount.Execute(WorkflowInstances.Count, this);
          }));
        });
      }
    
    private void RefreshWorkflowInstancesThreadMethod ()
      {
      if (!_isRefreshing)
        {
        _isRefreshing = true;
        
        // Posted asynchronously, so the text can appear after the grid has been cleared below.
        SetStatusText ("Loading...");
        
        // Synchronous, so the grid is emptied on the UI thread before any server call starts.
        this.Dispatcher.Invoke (new Action(() =>
          {
          WorkflowInstances.Clear();
          this.xamDataGridWorkflows.DataSource = null;
          this.xamDataGridWorkflows.DataSource = WorkflowInstances;
          }));
        
        try
          {
          using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient ())
            {         
            try
              {
              WorkflowInstances.Clear ();
        
              // One server call lists the instances, and then each instance costs one call per
              // document.
              foreach (WorkflowInstance instanceData in client.GetWorkflowInstancesAssignedToUser (AldenoUser.Current.UserID))
                {
                // A failure on one instance logs it and skips it. The instance is never added
                // because Add is the last step of this try.
                try
                  {
                  WorkflowInstanceModel instanceModel = new WorkflowInstanceModel (instanceData);
                  
                  foreach (WorkflowDoc workflowDoc in client.GetWorkflowDocsForInstance(instanceData.Id))
                    {
                    AldenoFile file = client.DocGetAldenoFile(workflowDoc.DocID);
                    
                    if (file != null)
                      {
                      instanceModel.WorkflowDocs.Add(file);
                      }
                    else
                      {
                      // A null file keeps the instance in the list but flags it.
                      // ExecuteExistingWorkflow then refuses to continue it, and the attribute
                      // lookup skips it.
                      instanceModel.ShowFileAccessError = true;
                      }
                    }

                  WorkflowInstances.Add(instanceModel);
                  }
                catch (Exception ex)
                  {
                  DebugLogger.WriteExceptionWithComments (ex, "Attempting to get Workflow Instance from server");
                  }
                }
              
              // Only attribute sorting needs the extra per-instance server call.
              if (UserSettings.Instance.WorkflowSortMethod == AdvancedWorkflowSortMethod.Attribute)
                {
                this.PopulateAttributeValueForWorkflowInstances (client);
                }
              
              // Runs synchronously on the UI thread, so the list is sorted before the rebind below
              // is posted.
              this.SortWorkflowInstances ();
              
              this.Dispatcher.BeginInvoke (new Action(() =>
                {
                this.xamDataGridWorkflows.DataSource = null;
                this.xamDataGridWorkflows.DataSource = WorkflowInstances;
                
                // An empty string hides the status line (see SetStatusText).
                this.SetStatusText(this.WorkflowInstances.Count > 0 ? String.Empty : "There are currently no workflows assigned to you.");
                }));
              }
            catch (System.ServiceModel.EndpointNotFoundException ex)
              {
              // An unreachable server is only logged. The list stays as filled so far and is not
              // rebound here.
              DebugLogger.WriteException(ex);
              }
            catch (System.ServiceModel.FaultException<AldenoServerError> ex)
              {
              AldenoUtil.RunServerErrorHandler(ex.Detail);
              }
            finally
              {
              if (client != null)
                {
                client.Close ();
                }
              }
            }
          }
        finally
          {
          // Reset in finally, so an exception that escapes the inner catches still lets later
          // refreshes run.
          _isRefreshing = false;
          }
        }
      }
    
    private void SortWorkflowInstances ()
      {
      // Sorting happens on the UI thread. The pool thread waits here until the sort has finished.
      this.Dispatcher.Invoke (new Action(() => 
        {
        _sortAscending = UserSettings.Instance.WorkflowSortAscending;

        switch (UserSettings.Instance.WorkflowSortMethod)
          {
          case AdvancedWorkflowSortMethod.DateAssigned:  
            WorkflowInstances.Sort (this.SortByDateAssigned);
            break;
            
          case AdvancedWorkflowSortMethod.DateStarted:   
            WorkflowInstances.Sort (this.SortByDateCreated);
            break;
            
          case AdvancedWorkflowSortMethod.Attribute:  
            // The comparison is picked from the first instance that has a non-null value. If none
            // has one, the list stays in server order. After a reset every value is String.Empty
            // with NoType, so the text sort runs and all items compare equal.
            WorkflowInstanceModel modelWithValue = WorkflowInstances.FirstOrDefault (i => i.SortedAttributeValue != null);
            
            if (modelWithValue != null)
              {
              switch (modelWithValue.SortedAttributeType)
                {
                case AldenoAttributeType.Double:
                  WorkflowInstances.Sort (this.SortByAttributeNumber);
                  break;
                  
                case AldenoAttributeType.DateTime:
                  WorkflowInstances.Sort (this.SortByAttributeDateTime);
                  break;
                  
                default:
                  WorkflowInstances.Sort (this.SortByAttributeText);
                  break;
                }
              }
            
            break;
          }
        }));
      }
    
    private int SortByDateCreated (WorkflowInstanceModel first, WorkflowInstanceModel second)
      {
      if (_sortAscending)
        {
        // DateTime.CompareTo on the stored values. Descending just swaps the arguments.
        return first.DateCreated.CompareTo (second.DateCreated);
        }
      else
        {
        return second.DateCreated.CompareTo (first.DateCreated);
        }
      }
    
    private int SortByDateAssigned (WorkflowInstanceModel first, WorkflowInstanceModel second)
      {
      if (_sortAscending)
        {
        return first.DateLastAssigned.CompareTo (second.DateLastAssigned);
        }
      else
        {
        return second.DateLastAssigned.CompareTo (first.DateLastAssigned);
        }
      }
    
    private int SortByAttributeText (WorkflowInstanceModel first, WorkflowInstanceModel second)
      {
      if (_sortAscending)
        {
        // Culture-aware comparison, where null sorts before any string, so instances without a
        // value come first when ascending.
        return String.Compare (first.SortedAttributeValue, second.SortedAttributeValue);
        }
      else
        {
        return String.Compare (second.SortedAttributeValue, first.SortedAttributeValue);
        }
      }
    
    private int SortByAttributeNumber (WorkflowInstanceModel first, WorkflowInstanceModel second)
      {
      // double.TryParse sets its out value to 0 on failure, so unparsable values sort as zero.
      // Example ascending: "12", "abc", "3.5" becomes "abc"(0), "3.5", "12", whereas a text sort
      // would put "12" before "3.5".
      double n1 = 0;
      double n2 = 0;
      
      double.TryParse(first.SortedAttributeValue, out n1);
      double.TryParse(second.SortedAttributeValue, out n2);
      
      if (_sortAscending)
        {
        return n1.CompareTo (n2);
        }
      else
        {
        return n2.CompareTo (n1);
        }
      }
    
    private int SortByAttributeDateTime (WorkflowInstanceModel first, WorkflowInstanceModel second)
      {
      DateTime d1 = DateTime.Now;
      DateTime d2 = DateTime.Now;
      
      // On failure DateTime.TryParse sets the out value to DateTime.MinValue, replacing the Now
      // initialisation. Unparsable dates therefore sort as the earliest.
      DateTime.TryParse(first.SortedAttributeValue, out d1);
      DateTime.TryParse(second.SortedAttributeValue, out d2);
      
      if (_sortAscending)
        {
        return d1.CompareTo (d2);
        }
      else
        {
        return d2.CompareTo (d1);
        }
      }

    private void PopulateAttributeValueForWorkflowInstances (ServerTasksClient client)
      {
      try
        {
        // Read once per call. Attribute ids above zero come from the server list, and -1 comes
        // from the prompt entry.
        long attributeId = UserSettings.Instance.WorkflowSortAttributeId;
        
        foreach (WorkflowInstanceModel instance in WorkflowInstances)
          {
          if (attributeId > 0)
            {
            // Flagged instances and instances with no documents keep their previous values.
            if (!instance.ShowFileAccessError)
              {
              AldenoFile firstFile = instance.WorkflowDocs.FirstOrDefault();
              
              if (firstFile != null)
                {
                // Only the first document of each workflow is consulted. A null attribute leaves
                // the values unchanged.
                AldenoAttribute attribute = client.DocGetAttributeByDocID (attributeId, firstFile.DocID);
                
                if (attribute != null)
                  {
                  instance.SortedAttributeValue = attribute.Value;
                  instance.SortedAttributeType = attribute.Type;
                  }
                }
              }
            }
          else
            {
            // reset back to no attribute sorting
            instance.SortedAttributeType = AldenoAttributeType.NoType;
            instance.SortedAttributeValue = String.Empty;
            }
          }
        }
      catch (Exception ex)
        {
        // One try covers the whole loop, so an exception leaves later instances unfilled. The
        // refresh still goes on to sort with what was set.
        DebugLogger.WriteExceptionWithComments (ex, "Getting attribute values for workflow");
        }
      }
    
    private void ShowSelectedSortField (AdvancedWorkflowSortMethod method)
      {
      // Hiding all three columns first keeps exactly one visible, or none for a method not listed
      // below.
      HideAllFields();
      
      switch (method)
        {
        case AdvancedWorkflowSortMethod.DateAssigned:
          this.FieldDateAssigned.Visibility = System.Windows.Visibility.Visible;
          break;
          
        case AdvancedWorkflowSortMethod.DateStarted:
          this.FieldDateCreated.Visibility = System.Windows.Visibility.Visible;
          break;
          
        case AdvancedWorkflowSortMethod.Attribute:
          this.FieldAttributeValue.Visibility = System.Windows.Visibility.Visible;
          break;
          
        default:
          break;
        }
      }
      
    private void HideAllFields ()
      {
      this.FieldDateAssigned.Visibility = System.Windows.Visibility.Collapsed;
      this.FieldDateCreated.Visibility = System.Windows.Visibility.Collapsed;
      this.FieldAttributeValue.Visibility = System.Windows.Visibility.Collapsed;
      }
      
    public void SetStatusText (string text)
      {
      // Callable from any thread, because the change is posted to the UI thread. Null or empty
      // text collapses the status line.
      this.Dispatcher.BeginInvoke(new Action(() => {
        this.txtStatus.Text = text;
        this.txtStatus.Visibility = (String.IsNullOrEmpty (text) ? Visibility.Collapsed : Visibility.Visible);
      }));
      }
    
    
    /// <summary>
    /// Runs synchronously on the calling (UI) thread. It returns true whenever it returns normally,
    /// including after a caught endpoint or fault error.
    /// </summary>
    private bool ExecuteStopExistingWorkflow (WorkflowInstanceModel instance)
      {
      using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient ())
        {         
        try
          { 
          // An Id below 1 marks an instance not yet saved, so its creation and assignment dates
          // are stamped now.
          if (instance.Id < 1)
            {
            instance.DateCreated = DateTime.Now;
            instance.DateLastAssigned = DateTime.Now;
            }
            
          WorkflowInstance savedInstanceData = client.SaveWorkflowInstance(instance.WorkflowInstanceData);
          
          // The server's Id is copied back before the document links are built, so each
          // WorkflowDoc references the saved instance.
          instance.Id = savedInstanceData.Id;
          
          foreach (AldenoFile workflowFile in instance.WorkflowDocs)
            {
            WorkflowDoc workflowDoc = new WorkflowDoc()
              {
              DocID = workflowFile.DocID,
              InstanceId = instance.Id
              };
          
            client.SaveWorkflowDoc(workflowDoc);
            }
          }
        catch (System.ServiceModel.EndpointNotFoundException ex)
          {
          DebugLogger.WriteException(ex);
          }
        catch (System.ServiceModel.FaultException<AldenoServerError> ex)
          {
          AldenoUtil.RunServerErrorHandler(ex.Detail);
          }
        finally
          {
          client.CloseOrAbort ();
          }
        }
        
      return true;
      }
      
    #region ATTRIBUTE METHODS
    
    private void LoadAttributes ()
      {
      // Called on a background task from Loaded. The server call runs off the UI thread, and the
      // binding happens through Dispatcher.Invoke.
      List<AldenoAttributeModel> attributes = GetAttributesFromServer();
      
      AddPromptAttribute (attributes);
      
      PopulateAttributesSelector (attributes);
      }
      
    private void AddPromptAttribute (List<AldenoAttributeModel> attributes)
      {
      // The prompt has id -1. Selecting it stores -1, which switches attribute values off.
      attributes.Insert (0, new AldenoAttributeModel (new AldenoAttribute() { AttributeID = -1, DisplayName = "Select field..." }));
      }
    
    private void PopulateAttributesSelector (List<AldenoAttributeModel> attributes)
      {
      // Preselects the stored attribute by id, or nothing if no entry matches. Setting
      // SelectedItem calls SetSortAttributeId with the unchanged id, so no refresh starts.
      AldenoAttributeModel selectedAttribute = attributes.FirstOrDefault (a => a.Attribute.AttributeID == UserSettings.Instance.WorkflowSortAttributeId);
      
      this.Dispatcher.Invoke (new Action(() =>
        {
        this.SelectAttributeToSortBy.ItemsSource = attributes;
        this.SelectAttributeToSortBy.SelectedItem = selectedAttribute;
        }));
      }
    
    private List<AldenoAttributeModel> GetAttributesFromServer ()
      {
      // Returned empty on any failure, leaving the picker with only the prompt entry.
      List<AldenoAttributeModel> attributes = new List<AldenoAttributeModel> ();
      
      try
        {
        using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient ())
          {
          try
            {
            AldenoAttribute[] serverAttributesArray = client.DocGetAllAttributes();
          
            if (serverAttributesArray != null)
              {
              serverAttributesArray.ForEach(a => attributes.Add (new AldenoAttributeModel (a)));
              }
            }
          catch (System.ServiceModel.EndpointNotFoundException ex)
            {
            DebugLogger.WriteException(ex);
            }
          catch (System.ServiceModel.FaultException<AldenoServerError> ex)
            {
            AldenoUtil.RunServerErrorHandler(ex.Detail);
            }
          finally
            {
            if (client != null)
              {
              client.Close ();
              }
            }
          }
        }
      catch (Exception ex)
        {
        DebugLogger.WriteExceptionWithComments (ex, "Getting attribute list for advanced workflow area");
        }
        
      return attributes;
      }
    
    #endregion
      
    private void UserControlAdvancedWorkflowArea_Loaded (object sender, RoutedEventArgs e)
      {
      // The refresh starts first. The two setters then only sync the selectors to the stored
      // settings, because the values are unchanged and the refresh flag may already be set.
      this.RefreshWorkflowInstances();
      
      this.SetSortMethod(UserSettings.Instance.WorkflowSortMethod);
      this.SetSortOrder(UserSettings.Instance.WorkflowSortAscending);
      
      // The attribute list loads independently of the workflow refresh.
      Task.Factory.StartNew (this.LoadAttributes);
      }
      
    private void lnkRefresh_Click (object sender, RoutedEventArgs e)
      {
      this.RefreshWorkflowInstances();
      }
      
    private void xamDataGridWorkflows_MouseDoubleClick (object sender, MouseButtonEventArgs e)
      {
      // A null selection is ignored inside ExecuteExistingWorkflow.
      this.ExecuteExistingWorkflow(this.SelectedWorkflowInstance);
      }
      
    private void ExecuteExistingWorkflow (WorkflowInstanceModel instance)
      {
      if (instance != null)
        {
        if (!instance.ShowFileAccessError)
          {
          aldenoCommands.ContinueExistingWorkflow.Execute(instance, this);
          }
        else
          {
          MessageBox.Show (Window.GetWindow (this), "You do not have access to all of the documents contained in this workflow. Please speak to your system administrator.", "File Access Required", MessageBoxButton.OK, MessageBoxImage.Hand);
          }
        }
      }
      
    private void SelectSortBy_SelectionChanged (object sender, SelectionChangedEventArgs e)
      {
      // Depends on the combo items being in the same order as the enum values.
      AdvancedWorkflowSortMethod method = (AdvancedWorkflowSortMethod)this.SelectSortBy.SelectedIndex;
    
      this.SetSortMethod(method);
      }
    
    private void SelectAttributeToSortBy_SelectionChanged (object sender, SelectionChangedEventArgs e)
      {
      AldenoAttributeModel attributeModel = this.SelectAttributeToSortBy.SelectedItem as AldenoAttributeModel;
      
      if (attributeModel != null)
        {
        // A cleared selection gives null and is ignored.
        this.SetSortAttributeId(attributeModel.Attribute.AttributeID);
        }
      }
      
    private void SelectSortOrder_SelectionChanged (object sender, SelectionChangedEventArgs e)
      {
      // Index 0 means ascending, and any other index, including -1, means descending.
      this.SetSortOrder(this.SelectSortOrder.SelectedIndex == 0);
      }
      
    #region MENU EVENT HANDLERS
      
    private void mnuContinueWorkflow_Click_1 (object sender, RoutedEventArgs e)
      {
      if (this.SelectedWorkflowInstance != null)
        {
        this.ExecuteExistingWorkflow(this.SelectedWorkflowInstance);
        }
      }
    
    private void mnuDeleteWorkflow_Click_1 (object sender, RoutedEventArgs e)
      {
      if (this.SelectedWorkflowInstance != null)
        {
        if (MessageBox.Show (String.Format("Are you sure you want to remove the document from this workflow: '{0}'", this.SelectedWorkflowInstance.Name), "Remove Document", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
          {
          // Clearing the assigned user and the current action with -1 and saving is how removal is
          // sent to the server. The list is then reloaded from the server.
          this.SelectedWorkflowInstance.WorkflowInstanceData.AssignedUserId = -1;
          this.SelectedWorkflowInstance.WorkflowInstanceData.CurrentActionId = -1;
          this.ExecuteStopExistingWorkflow(this.SelectedWorkflowInstance);
          
          this.RefreshWorkflowInstances();
          }
        }
      }
    
    #endregion
      
    private void XamDataGrid_MouseRightButtonDown (object sender, MouseButtonEventArgs e)
      {
      (sender as DataRecordCellArea).IsSelected = true;
      }

    }
  }
