/*
 * Hosts a visual editor for a WorkflowModel: actions are placed on canvasMain, dragged around,
 * linked by connection lines, then validated and saved to the server. Once the control has loaded,
 * saved actions and their ToActions links are drawn at positions stored as fractions of the canvas
 * size. Mouse handlers drive a small state machine of flags (_isMouseDown, _isDragging,
 * _isEditing, _newConnector) that decides whether a press starts a drag, completes a connection or
 * is ignored. Context menu commands act on _lastClickedAction, which is recorded on right-button
 * down. SaveWorkflow does no validation of its own; it rebuilds the connection list from the lines
 * on the canvas and sends deletions, the workflow and then its connections, in that order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Data;
using weldeRel.Settings;
using weldeRel;
using System.Windows.Media.Effects;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlEditWorkflow.xaml
    /// </summary>
    public partial class UserControlEditWorkflow : UserControl, INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Backing field for Workflow. The setter raises PropertyChanged only when a different
        /// instance is assigned.
        /// </summary>
        private WorkflowModel _workflow;
        public WorkflowModel Workflow
        {
            get { return _workflow; }
            set
            {
                if (_workflow != value)
                {
                    _workflow = value;
                    Changed("Workflow");
                }
            }
        }

        /// <summary>
        /// True while the action edit dialog is open. It blocks validation, drag starts, opening
        /// another dialog and every context menu command.
        /// </summary>
        private bool _isEditing;
        /// <summary>
        /// Set when the left button goes down on an action or a palette border, and cleared on
        /// release. Mouse moves only try to drag while it is set.
        /// </summary>
        private bool _isMouseDown;
        private bool _isCanvasMouseDown;
        /// <summary>
        /// True from DragStarted until DragFinished, which begins once the pointer has moved past
        /// the system drag threshold.
        /// </summary>
        private bool _isDragging;
        /// <summary>
        /// Press position in grdMain coordinates. Later moves are compared with it to decide when a
        /// drag begins.
        /// </summary>
        private Point _startPoint;
        /// <summary>
        /// Cursor offset inside the dragged control. It is subtracted from the mouse position so
        /// the control keeps its grip point instead of jumping its top-left corner to the cursor.
        /// </summary>
        private double _offsetLeft;
        private double _offsetTop;

        /// <summary>
        /// Rebuilt from the canvas by CompileConnections on each save and then sent to the server;
        /// nothing is drawn from it.
        /// </summary>
        private List<WorkflowConnectionModel> _connections = new List<WorkflowConnectionModel>();
        /// <summary>
        /// Actions that already existed on the server (Id above zero) and were deleted in the
        /// designer. SaveWorkflow sends their ids for deletion.
        /// </summary>
        private List<WorkflowActionModel> _doomedActions = new List<WorkflowActionModel>();

        /// <summary>
        /// Grip offset used when a new action is dragged out of the palette, so the cursor sits 24
        /// units in from the control's top-left corner on both axes.
        /// </summary>
        private const double DefaultOffset = 24;

        /// <summary>
        /// Palette border pressed last. Its Tag holds the WorkflowActionType to create when a drag
        /// starts, and it is null when the press was on an existing action.
        /// </summary>
        private FrameworkElement _originalElement;
        private UserControlWorkflowAction _actionBeingDragged;
        /// <summary>
        /// Action under the last right-button press; the context menu commands operate on it.
        /// </summary>
        private UserControlWorkflowAction _lastClickedAction;
        /// <summary>
        /// Connection line that has a source but no target yet. It follows the mouse until the next
        /// left press either completes it or discards it.
        /// </summary>
        private UserControlWorkflowConnection _newConnector;

        #endregion

        #region Startup

        public UserControlEditWorkflow()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control itself, for example its Workflow
            // property.
            DataContext = this;

            PreviewMouseLeftButtonUp += UserControlEditWorkflow_PreviewMouseLeftButtonUp;
            PreviewMouseMove += UserControlEditWorkflow_PreviewMouseMove;
            PreviewMouseLeftButtonDown += UserControlEditWorkflow_PreviewMouseLeftButtonDown;
            // Canvas population waits for Loaded because placement multiplies stored fractions by
            // canvasMain's ActualWidth and ActualHeight.
            Loaded += UserControlEditWorkflow_Loaded;
        }

        public UserControlEditWorkflow(WorkflowModel workflow)
            : this()
        {
            // Assigned through the property so PropertyChanged fires. This happens before Loaded,
            // which is when the actions get drawn.
            Workflow = workflow;
        }

        #endregion

        #region Saving

        /// <summary>
        /// Runs checks in a fixed order and stops at the first failure after showing a message. The
        /// ending-action and store-action checks read the connection lines on the canvas, not the
        /// models' ToActions.
        /// </summary>
        public bool IsInfoValid()
        {
            if (_isEditing)
            {
                this.ShowValidationMessage("Please finish editing the current action.");
                return false;
            }

            if (string.IsNullOrWhiteSpace(Workflow.Name))
            {
                this.ShowValidationMessage("Please enter a name for the workflow.");
                SetTextInputToControl(txtWorkflowName);
                return false;
            }

            // Uniqueness is case-insensitive and skips the workflow with the same Id, so renaming
            // "Intake" to "intake" on the same workflow passes.
            if (WorkflowModel.AllWorkflows.Exists(w => string.Compare(w.Name, Workflow.Name, true) == 0 && w.Id != Workflow.Id))
            {
                this.ShowValidationMessage("Another workflow exists with the same name. Please provide a unique name for this workflow.");
                SetTextInputToControl(txtWorkflowName);
                return false;
            }

            if (Workflow.Actions.Count < 1)
            {
                this.ShowValidationMessage("You must add at least one action to this workflow.");
                return false;
            }

            if (Workflow.Actions.Find(a => a.IsStartingAction) == null)
            {
                this.ShowValidationMessage("Please select an action to be the start of the workflow.");
                return false;
            }

            if (!DoesEndingActionExist())
            {
                this.ShowValidationMessage("There are currently no actions that allow this workflow to finish. Please create an action that does not direct to any other actions.");
                return false;
            }

            if (DoesNotStartingStoreActionExist())
            {
                this.ShowValidationMessage("You may not connect to a store action. They may only be used as a starting point for a workflow. Please correct this to continue.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Order of steps: prepare the starting id and the connection list, delete dropped actions,
        /// write the audit entry, save the workflow, then save the connections. The client is
        /// closed in finally whatever the outcome.
        /// </summary>
        public void SaveWorkflow()
        {
            using (ServerTasksClient serverClient = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    PrepareWorkflowForSave();

                    // Delete actions that are no longer needed
                    if (_doomedActions.Count > 0)
                    {
                        // Deletions are sent by id only, and before the workflow itself is saved.
                        serverClient.DeleteWorkflowActions(_doomedActions.ConvertAll<long>(a => a.Id));
                    }

                    // An Id of -1 marks a workflow not yet stored, so it is logged as an insert;
                    // any other id is logged as a modify. The log entry is written before the save
                    // runs.
                    if (Workflow.Id != -1)
                    {
                        serverClient.AuditAddLog(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.aldenoModify, "");
                    }
                    else
                    {
                        serverClient.AuditAddLog(AldenoAuditLogItem.Workflow, AldenoAuditLogAction.aldenoInsert, "");
                    }
                    // Save model to server
                    Workflow.SaveToServer(serverClient);

                    // Save connections
                    // - Ensure connection actions have the correct ids
                    foreach (WorkflowConnectionModel connection in _connections)
                    {
                        // The ids are copied from the action models after Workflow.SaveToServer,
                        // so each connection row carries whatever ids its actions hold once that
                        // save has run.
                        connection.FromActionId = connection.FromAction.Id;
                        connection.ToActionId = connection.ToAction.Id;
                    }

                    serverClient.SaveWorkflowConnections(_connections.ConvertAll<WorkflowConnection>(c => c.ConnectionData));
                }
                catch (System.ServiceModel.EndpointNotFoundException eex)
                {
                    // When the server is unreachable the exception is logged and rethrown, so the
                    // caller sees the failure.
                    DebugLogger.WriteException(eex);
                    throw;
                }
                catch (System.ServiceModel.FaultException<weldeRel.Commands.AldenoServerError> fex)
                {
                    // A server-side fault goes to the shared error handler and is not rethrown, so
                    // SaveWorkflow returns normally in that case.
                    AldenoUtil.RunServerErrorHandler(fex.Detail);
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }
            }
        }

        #endregion

        #region Loading

        private void PopulateWorkflowUiElements()
        {
            // Order matters: connections are matched against the action controls that this call
            // adds to the canvas.
            PlaceActionsOnCanvas();
            PlaceConnectionsOnCanvas();
            LoadWorkflowCanvasScale();
        }

        /// <summary>
        /// Stored fractions are multiplied by the canvas size. Example: on a 1000 by 800 canvas, a
        /// saved left of 0.25 and top of 0.5 place the action at (250, 400). Actions with no saved
        /// position cascade diagonally from 0.1 in steps of 0.05, so the first lands at (100, 80)
        /// and the second at (150, 120).
        /// </summary>
        private void PlaceActionsOnCanvas()
        {
            double step = 0.05;
            double nextTop = 0.1;
            double nextLeft = 0.1;
            double actualWidth = canvasMain.ActualWidth;
            double actualHeight = canvasMain.ActualHeight;

            foreach (WorkflowActionModel action in Workflow.Actions)
            {
                double topPercent;
                double leftPercent;

                UserControlWorkflowAction actionControl = CreateWorkflowActionControl(action);
                // CreateWorkflowActionControl marks every control new. Loaded actions are reset
                // here so that closing their edit dialog without saving does not delete them.
                actionControl.IsNew = false;

                // Both fractions must be positive. A control left at exactly 0 on either axis is
                // cascaded on the next load.
                if (action.DesignerLeftPercent > 0 && action.DesignerTopPercent > 0)
                {
                    topPercent = action.DesignerTopPercent;
                    leftPercent = action.DesignerLeftPercent;
                }
                else
                {
                    // No saved position, so cascade the action
                    topPercent = nextTop;
                    leftPercent = nextLeft;
                    nextLeft += step;
                    nextTop += step;
                }

                Canvas.SetTop(actionControl, topPercent * actualHeight);
                Canvas.SetLeft(actionControl, leftPercent * actualWidth);
                SetActionCenterPoint(actionControl);
            }
        }

        private void PlaceConnectionsOnCanvas()
        {
            // Draws one line for each entry in each action's ToActions, finding the target by
            // model reference among the action controls already on the canvas.
            List<UserControlWorkflowAction> actionControls = canvasMain.Children.OfType<UserControlWorkflowAction>().ToList();

            foreach (UserControlWorkflowAction actionControl in actionControls)
            {
                foreach (WorkflowActionModel toAction in actionControl.Action.ToActions)
                {
                    UserControlWorkflowAction toActionControl = actionControls.Find(a => a.Action == toAction);
                    AddExistingConnectionToDesigner(actionControl, toActionControl);
                }
            }
        }

        private void LoadWorkflowCanvasScale()
        {
            // The same factor is applied on both axes, so the aspect ratio is preserved.
            canvasScaleTransform.ScaleX = Workflow.DesignerScale;
            canvasScaleTransform.ScaleY = Workflow.DesignerScale;
        }

        private void SetKeyEnabledActions()
        {
            // Each palette border is shown only when its server setting flag is true. Collapsed
            // borders take no layout space.
            borderProfileRouting.Visibility = ServerSettings.Instance.KeyEnabledAWorkflow ? Visibility.Visible : Visibility.Collapsed;
            borderSetPermissions.Visibility = ServerSettings.Instance.KeyEnabledRBSecurity ? Visibility.Visible : Visibility.Collapsed;
            borderSetRetention.Visibility = ServerSettings.Instance.KeyEnabledRetention ? Visibility.Visible : Visibility.Collapsed;
            borderSetAlerts.Visibility = ServerSettings.Instance.KeyEnabledAlerts ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Validation Helpers

        // An ending action is one that does not connect to any other action
        private bool DoesEndingActionExist()
        {
            // Returns true as soon as any action control has no connection whose source is that
            // control. An empty canvas returns false.
            foreach (UserControlWorkflowAction ucAction in canvasMain.Children.OfType<UserControlWorkflowAction>())
            {
                if (!ucAction.Connections.Exists(c => c.ActionControlFrom == ucAction))
                {
                    return true;
                }
            }

            return false;
        }

        // Store actions may only start a workflow, so nothing may connect to them
        private bool DoesNotStartingStoreActionExist()
        {
            // Returns true at the first Store action that has any connection whose target is that
            // action.
            foreach (UserControlWorkflowAction ucAction in canvasMain.Children.OfType<UserControlWorkflowAction>())
            {
                if ((ucAction.Action.Type == WorkflowActionType.Store) && ucAction.Connections.Exists(c => c.ActionControlTo == ucAction))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Drag/Drop

        /// <summary>
        /// For a palette drag, the Tag is cast to an action type and a new model and control are
        /// created right now, so the action joins Workflow.Actions as soon as the threshold is
        /// crossed. For an existing action, _originalElement is null and _actionBeingDragged was
        /// already set on press.
        /// </summary>
        private void DragStarted()
        {
            if ((_originalElement != null) && (_originalElement.Tag != null))
            {
                WorkflowActionType type = (WorkflowActionType)_originalElement.Tag;
                _actionBeingDragged = CreateWorkflowActionControl(type);
            }

            if (_actionBeingDragged != null)
            {
                _isDragging = true;
                SetDraggingItemZIndex(_actionBeingDragged);
            }
        }

        /// <summary>
        /// Places the control at the mouse position minus the grip offset. Example: mouse at (300,
        /// 200) with a (24, 24) grip gives left 276 and top 176. The center and attached lines are
        /// refreshed on every move so the lines follow the control.
        /// </summary>
        private void DragMoved()
        {
            if (_actionBeingDragged != null)
            {
                Point position = Mouse.GetPosition(canvasMain);

                Canvas.SetLeft(_actionBeingDragged, position.X - _offsetLeft);
                Canvas.SetTop(_actionBeingDragged, position.Y - _offsetTop);

                // Recalc center point
                SetActionCenterPoint(_actionBeingDragged);

                _actionBeingDragged.Connections.ForEach(c => c.UpdatePosition());
            }
        }

        /// <summary>
        /// Stores the final position as fractions of the canvas size. A newly created action opens
        /// its edit dialog at once, and that dialog deletes it again if closed without saving.
        /// </summary>
        private void DragFinished()
        {
            if (_isDragging)
            {
                if (_actionBeingDragged != null)
                {
                    SetActionCenterPoint(_actionBeingDragged);
                    SetActionCoordinates(_actionBeingDragged);
                }

                _isDragging = false;

                // New action has just been dropped onto the canvas
                if (_actionBeingDragged.IsNew)
                {
                    ShowEditDialogForAction(_actionBeingDragged);
                }

                // Clear dragged item
                _actionBeingDragged = null;
            }
        }

        // Make sure we don't start a drag while editing or creating another connector
        private bool CanStartDrag()
        {
            // Both an open edit dialog and a pending connector block any new drag.
            return !_isEditing && (_newConnector == null);
        }

        #endregion

        #region Action/Connector Management

        /// <summary>
        /// Brings the dragged control to the top. It takes the highest ZIndex found among action
        /// controls, and every other action control drops one level but not below 1. Example:
        /// ZIndexes 3, 5 and 7 with the 3 being dragged become 4, 6 and 7 for the dragged one.
        /// Connection lines keep their own ZIndex.
        /// </summary>
        private void SetDraggingItemZIndex(UserControlWorkflowAction actionControl)
        {
            int maxZIndex = 0;

            foreach (UserControl child in canvasMain.Children)
            {
                if (child is UserControlWorkflowAction)
                {
                    int zIndex = Panel.GetZIndex(child);
                    maxZIndex = zIndex > maxZIndex ? zIndex : maxZIndex;

                    if (child != actionControl)
                    {
                        Panel.SetZIndex(child, Math.Max(zIndex - 1, 1));
                    }
                }
            }

            Panel.SetZIndex(actionControl, maxZIndex);
        }

        private void SetActionCenterPoint(UserControlWorkflowAction actionControl)
        {
            // Uses Width and Height rather than the rendered size. Example: left 100 with Width
            // 120 gives a center X of 160.
            Point centerPoint = new Point(Canvas.GetLeft(actionControl) + (actionControl.Width / 2), Canvas.GetTop(actionControl) + (actionControl.Height / 2));

            actionControl.CenterPosition = centerPoint;
        }

        /// <summary>
        /// This is the inverse of placement. Example: left 250 on a canvas 1000 wide stores 0.25.
        /// </summary>
        private void SetActionCoordinates(UserControlWorkflowAction actionControl)
        {
            double actualWidth = canvasMain.ActualWidth;
            double actualHeight = canvasMain.ActualHeight;
            actionControl.Action.DesignerLeftPercent = Canvas.GetLeft(actionControl) / actualWidth;
            actionControl.Action.DesignerTopPercent = Canvas.GetTop(actionControl) / actualHeight;
        }

        private UserControlWorkflowAction CreateWorkflowActionControl(WorkflowActionType type)
        {
            return CreateWorkflowActionControl(CreateNewAction(type));
        }

        /// <summary>
        /// Every control created here starts with IsNew true. It is added to the canvas with a
        /// ZIndex equal to the child count after adding, so the fourth child gets 4.
        /// </summary>
        private UserControlWorkflowAction CreateWorkflowActionControl(WorkflowActionModel action)
        {
            UserControlWorkflowAction actionControl = new UserControlWorkflowAction(action);

            // It's new if we're creating it
            actionControl.IsNew = true;

            // Context menu
            actionControl.ContextMenu = this.FindResource("ActionMenu") as ContextMenu;

            // Set up down events so we can handle drag/drop
            actionControl.PreviewMouseLeftButtonDown += Action_PreviewMouseLeftButtonDown;
            // The right-button press records which action the context menu will act on.
            actionControl.PreviewMouseRightButtonDown += Action_PreviewMouseRightButtonDown;

            canvasMain.Children.Add(actionControl);

            // Make sure new action comes to top
            Panel.SetZIndex(actionControl, canvasMain.Children.Count);

            return actionControl;
        }

        /// <summary>
        /// The first action added to an empty workflow becomes the starting action automatically.
        /// The model joins Workflow.Actions immediately, before any edit dialog is shown.
        /// </summary>
        private WorkflowActionModel CreateNewAction(WorkflowActionType type)
        {
            WorkflowActionModel action = new WorkflowActionModel(type);
            action.Workflow = this.Workflow;

            // Starting action if this is the first action in a new workflow
            action.IsStartingAction = Workflow.Actions.Count < 1;

            // Add to workflow collection
            Workflow.Actions.Add(action);

            return action;
        }

        /// <summary>
        /// Removes lines in both directions and bypasses the profile-routing check. A persisted
        /// action is recorded for server deletion, then the action is removed from the model and
        /// the canvas. Unsaved actions (Id 0 or less) simply disappear.
        /// </summary>
        private void DeleteAction(UserControlWorkflowAction actionControl)
        {
            if ((actionControl != null) && CanDeleteAction(actionControl))
            {
                ClearConnections(actionControl, true, true);

                // Add this action to the doomed actions collection if the id is valid
                if (actionControl.Action.Id > 0)
                {
                    _doomedActions.Add(actionControl.Action);
                }

                // Remove from workflow collection
                Workflow.Actions.Remove(actionControl.Action);

                // Remove from canvas
                canvasMain.Children.Remove(actionControl);
            }
        }

        /// <summary>
        /// Refuses deletion while another ProfileRouting action has a line to this one, and opens
        /// that router's dialog so its routes can be removed. Lines whose source is this action
        /// itself are excluded from the check.
        /// </summary>
        private bool CanDeleteAction(UserControlWorkflowAction actionControl)
        {
            // Verify that no other profile route actions route to this action
            // If so, make them delete these or clean them up. We don't want orphan routes.
            UserControlWorkflowConnection sourceAction = actionControl.Connections.Find(c => (c.ActionControlFrom.Action.Type == WorkflowActionType.ProfileRouting) && (c.ActionControlFrom.Action != actionControl.Action));
            if (sourceAction != null)
            {
                ShowValidationMessage(string.Format("This action is routed to from {0}. Please remove all routes to this action and then delete it.", sourceAction.ActionControlFrom.Action.Name));
                ShowEditDialogForAction(sourceAction.ActionControlFrom);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only one dialog can be open at a time. The dialog is hosted in pnlEditDialog and shown
        /// by making grdEditDialog visible.
        /// </summary>
        private void ShowEditDialogForAction(UserControlWorkflowAction actionControl)
        {
            if (!_isEditing && (actionControl != null))
            {
                _isEditing = true;

                UserControlEditWorkflowAction editActionControl = new UserControlEditWorkflowAction(actionControl.Action);
                // The callback clears and hides the dialog host, then either deletes a new action
                // closed with b false or clears its IsNew flag. For a ProfileRouting action closed
                // with b true, its lines are rebuilt from the routes the dialog holds.
                editActionControl.CloseOutAction += b =>
                {
                    // Set up flag for removing empty new actions
                    _isEditing = false;
                    pnlEditDialog.Children.Clear();
                    grdEditDialog.Visibility = Visibility.Hidden;

                    // Remove the new action if the user bails before saving
                    if (actionControl.IsNew && !b)
                    {
                        DeleteAction(actionControl);
                    }
                    // Otherwise, mark as 'not new'
                    else
                    {
                        actionControl.IsNew = false;
                    }

                    if (b && (actionControl.Action.Type == WorkflowActionType.ProfileRouting))
                    {
                        EnsureProfileRoutedConnections(actionControl, editActionControl.ProfileRoutes);
                    }
                };

                pnlEditDialog.Children.Add(editActionControl);
                grdEditDialog.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Starts a pending connector from the given action. ProfileRouting sources are rejected
        /// unless validation is skipped. The line is added to the canvas but to no action's
        /// Connections list until ConnectNewConnection accepts a target.
        /// </summary>
        private void CreateNewConnection(UserControlWorkflowAction actionControl, bool skipActionTypeValidation = false)
        {
            if (actionControl != null)
            {
                // Make sure creating connections is desired
                if (!skipActionTypeValidation && !ValidateActionTypeSupportsManualConnections(actionControl))
                {
                    return;
                }

                _newConnector = new UserControlWorkflowConnection(actionControl);
                canvasMain.Children.Add(_newConnector);
            }
        }

        private void AddExistingConnectionToDesigner(UserControlWorkflowAction actionControl, UserControlWorkflowAction toActionControl)
        {
            // The connection model holds only the two action ids.
            UserControlWorkflowConnection newExisting = new UserControlWorkflowConnection(new WorkflowConnectionModel(new WorkflowConnection() { FromActionId = actionControl.Action.Id, ToActionId = toActionControl.Action.Id }), actionControl, toActionControl);

            // Registered on both endpoints, so clearing or dragging either end finds the line.
            actionControl.Connections.Add(newExisting);
            toActionControl.Connections.Add(newExisting);
            canvasMain.Children.Add(newExisting);
            // Called once now so the line is placed before either endpoint moves.
            newExisting.UpdatePosition();
        }

        /// <summary>
        /// The context menu version validates the action type and removes only lines not pointing
        /// into the action, that is, its outgoing ones.
        /// </summary>
        private void ClearConnections(UserControlWorkflowAction actionControl)
        {
            ClearConnections(actionControl, false, false);
        }

        private void ClearConnections(UserControlWorkflowAction actionControl, bool skipActionTypeValidation, bool clearBothToAndFromConnections)
        {
            if (actionControl != null)
            {
                // Make sure clearing connections is desired
                if (!skipActionTypeValidation && !ValidateActionTypeSupportsManualConnections(actionControl))
                {
                    return;
                }

                // Make sure we can iterate and still modify existing connections collection
                foreach (UserControlWorkflowConnection connection in new List<UserControlWorkflowConnection>(actionControl.Connections))
                {
                    // A number of situations may call this method
                    // Sometimes we need to destroy all connections
                    // Other times we are only allowed to destroy connections from a given action
                    // In that situation, the 'ActionControlTo' property would equal the one passed in, so we exclude it
                    // The option 'clearBothToAndFromConnections' is an override/switch 
                    if (clearBothToAndFromConnections || (connection.ActionControlTo != actionControl))
                    {
                        // Removing the line from both endpoints' lists and from the canvas keeps
                        // all three in step. Example: with A→B and C→A on A and
                        // clearBothToAndFromConnections false, A→B is removed and C→A is kept.
                        connection.ActionControlFrom.Connections.Remove(connection);
                        connection.ActionControlTo.Connections.Remove(connection);
                        canvasMain.Children.Remove(connection);
                    }
                }
            }
        }

        private bool ValidateActionTypeSupportsManualConnections(UserControlWorkflowAction actionControl)
        {
            // A ProfileRouting action gets its lines only from its routes, so a manual edit is
            // refused and its dialog is opened instead.
            if (actionControl.Action.Type == WorkflowActionType.ProfileRouting)
            {
                this.ShowValidationMessage("Connections for this action are determined by the routing defined in it. Please modify them there.");
                ShowEditDialogForAction(actionControl);
                return false;
            }

            return true;
        }

        private void SetStartingAction(UserControlWorkflowAction actionControl)
        {
            if (actionControl != null)
            {
                // Clears the flag on every drawn action before setting it, so this path leaves
                // exactly one starting action among the drawn actions.
                foreach (UserControlWorkflowAction control in canvasMain.Children.OfType<UserControlWorkflowAction>())
                {
                    control.Action.IsStartingAction = false;
                }

                actionControl.Action.IsStartingAction = true;
            }
        }

        /// <summary>
        /// Runs on every left press on this control. The nearest UserControlWorkflowAction ancestor
        /// of the clicked element is the candidate target. If ConnectTo accepts it, the connector
        /// is recorded on both endpoints; otherwise the line is removed. Either way _newConnector
        /// is cleared, so a pending connector never outlives one click.
        /// </summary>
        private void ConnectNewConnection(MouseButtonEventArgs e)
        {
            bool remove = true;

            if (_newConnector != null)
            {
                UserControlWorkflowAction actionControl = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(UserControlWorkflowAction), true) as UserControlWorkflowAction;

                if ((actionControl != null) && _newConnector.ConnectTo(actionControl))
                {
                    actionControl.Connections.Add(_newConnector);
                    _newConnector.ActionControlFrom.Connections.Add(_newConnector);
                    remove = false;
                }

                // Get rid of the temp, unconnected pointer line
                if (remove)
                {
                    canvasMain.Children.Remove(_newConnector);
                }
            }

            _newConnector = null;
        }
        #endregion

        #region Data Preparation

        private void PrepareWorkflowForSave()
        {
            // Set up starting action id before sending to server
            SetWorkflowStartingAction();

            CompileConnections();
        }

        private void SetWorkflowStartingAction()
        {
            // StartingActionId is left unchanged when no action is flagged as starting.
            WorkflowActionModel action = Workflow.Actions.Find(a => a.IsStartingAction);
            if (action != null)
            {
                Workflow.StartingActionId = action.Id;
            }
        }

        /// <summary>
        /// Clears and rebuilds the list. Dispatcher.Invoke runs the scan synchronously on the
        /// control's UI thread, where the canvas children are read. Pairs are deduplicated by model
        /// reference, so two lines A→B become one entry.
        /// </summary>
        private void CompileConnections()
        {
            _connections.Clear();

            Dispatcher.Invoke(new Action(() =>
            {
                // Loop through all existing connections on the current designer surface
                // Create a list of WorkflowConnectionModels based on them
                foreach (UserControlWorkflowConnection existingConnection in canvasMain.Children.OfType<UserControlWorkflowConnection>())
                {
                    WorkflowActionModel fromAction = existingConnection.ActionControlFrom.Action;
                    WorkflowActionModel toAction = existingConnection.ActionControlTo.Action;

                    // Make sure the connection isn't a duplicate
                    if (!_connections.Exists(c => (c.FromAction == fromAction) && (c.ToAction == toAction)))
                    {
                        _connections.Add(new WorkflowConnectionModel()
                        {
                            FromAction = fromAction,
                            ToAction = toAction
                        });
                    }
                }
            }));
        }

        private void EnsureProfileRoutedConnections(UserControlWorkflowAction actionControl)
        {
            // With null routes, the routes are parsed from the action's stored XML.
            EnsureProfileRoutedConnections(actionControl, null);
        }

        // Updates or add connection based on profile routes
        // If 'routes' is null, it will be populated with the existing profile routes for the action provided
        // Otherwise, if routes are provided, those will be checked to ensure proper connections
        private void EnsureProfileRoutedConnections(UserControlWorkflowAction actionControl, List<WorkflowProfileRoutingModel> routes)
        {
            // Clear any connections - profile routing action takes care of this
            ClearConnections(actionControl, true, false);

            // Routes come from the dialog when supplied, and are otherwise parsed from the
            // action's XML. The clear above removed only this action's outgoing lines.
            if (routes == null)
            {
                routes = GetRoutes(actionControl.Action);
            }

            // Ensure all actions have a connection from the current action
            foreach (WorkflowProfileRoutingModel route in routes)
            {
                // Adds one line per routed target that has a control on the canvas. Targets
                // without a control are skipped, and the Find avoids adding a second line to the
                // same target.
                if (actionControl.Connections.Find(c => c.ActionControlTo.Action == route.Action) == null)
                {
                    UserControlWorkflowAction toActionControl = canvasMain.Children.OfType<UserControlWorkflowAction>().FirstOrDefault(ac => ac.Action == route.Action);
                    if (toActionControl != null)
                    {
                        AddExistingConnectionToDesigner(actionControl, toActionControl);
                    }
                }
            }

            // Add or validate the default route
            WorkflowActionModel defaultAction = new WorkflowActionModel(new WorkflowAction() { Id = actionControl.Action.DefaultRouteActionId }) { TemporaryId = actionControl.Action.DefaultRouteActionTemporaryId };
            // The default target is found through WorkflowActionModel.Equals against a throwaway
            // model that carries only DefaultRouteActionId and DefaultRouteActionTemporaryId. If
            // no control matches, no default line is added.
            if (actionControl.Connections.Find(c => c.ActionControlTo.Action.Equals(defaultAction)) == null)
            {
                UserControlWorkflowAction toActionControl = canvasMain.Children.OfType<UserControlWorkflowAction>().FirstOrDefault(ac => ac.Action.Equals(defaultAction));
                if (toActionControl != null)
                {
                    AddExistingConnectionToDesigner(actionControl, toActionControl);
                }
            }
        }

        private List<WorkflowProfileRoutingModel> GetRoutes(WorkflowActionModel action)
        {
            List<WorkflowProfileRoutingModel> routes = new List<WorkflowProfileRoutingModel>();

            // Each child element becomes one route, loaded with an empty profile list and the
            // workflow's actions. A node with no children yields an empty list.
            foreach (System.Xml.Linq.XElement node in action.ProfileRoutesRootXmlNode.Elements())
            {
                WorkflowProfileRoutingModel route = new WorkflowProfileRoutingModel();
                route.LoadFromXml(node, new List<AldenoProfileModel>(), Workflow.Actions);
                routes.Add(route);
            }

            return routes;
        }

        #endregion

        #region Screen Helpers

        private void ScaleMainCanvas(int changed)
        {
            // The wheel delta is scaled by 0.0002 and the result is clamped to the range 0.6 to 1.
            // Example: 0.9 plus a 120 delta gives 0.924, while 0.99 plus 0.024 gives 1.014, which
            // is clamped to 1. The value is kept on Workflow.DesignerScale, so it is saved with
            // the workflow.
            double change = changed * .0002;

            double newScale = Workflow.DesignerScale + change;
            newScale = newScale < .6 ? .6 : newScale > 1 ? 1 : newScale;
            this.Workflow.DesignerScale = newScale;

            this.canvasScaleTransform.ScaleX = newScale;
            this.canvasScaleTransform.ScaleY = newScale;
        }

        private void UpdateNewConnectionArrowPosition(MouseEventArgs e)
        {
            if (_newConnector != null)
            {
                // The position is taken relative to this control and then divided by the current
                // scale before it is applied to the pending line.
                Point clientPoint = e.GetPosition(this);

                double mouseX = clientPoint.X;
                double mouseY = clientPoint.Y;

                // Mouse position must be calculated based on canvas' current scale
                Point adjustedPosition = new Point(CalculatePositionValueAccountingForCanvasScale(mouseX), CalculatePositionValueAccountingForCanvasScale(mouseY));

                _newConnector.SetPosition(adjustedPosition);
            }
        }

        /// <summary>
        /// The net effect is value divided by DesignerScale. Example: at scale 0.8 a value of 400
        /// gives a percentage of 100 and returns 500.
        /// </summary>
        private double CalculatePositionValueAccountingForCanvasScale(double value)
        {
            // percentage = origValue / workflow.scale
            // value with scale = origValue + percentage
            double percentage = value / Workflow.DesignerScale - value;
            double amount = value + percentage;

            return amount;
        }

        private void SetTextInputToControl(TextBox control)
        {
            // Selecting the text and focusing the box lets the user retype the name directly.
            control.SelectAll();
            Keyboard.Focus(control);
        }

        private void ShowValidationMessage(string message)
        {
            // The message box is owned by the window containing this control.
            System.Windows.MessageBox.Show(Window.GetWindow(this), message, "Workflow Invalid", MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        #endregion

        #region Event Handlers

        private void UserControlEditWorkflow_Loaded(object sender, RoutedEventArgs e)
        {
            // Set whether controls associated with key enabled actions are visible or not
            SetKeyEnabledActions();

            // Key-enabled palette items are set first, then the canvas is populated once the
            // layout has its size.
            PopulateWorkflowUiElements();
        }

        private void UserControlEditWorkflow_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only when a press on an action or palette border was recorded. It then ends any
            // drag and marks the release handled.
            if (this._isMouseDown)
            {
                this._isMouseDown = false;
                DragFinished();

                e.Handled = true;
            }
        }

        private void UserControlEditWorkflow_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Attempt to connect two actions on left mouse down. Right mouse down cancels.
            ConnectNewConnection(e);
        }

        /// <summary>
        /// A drag begins only when the pointer has moved beyond the system minimum drag distance on
        /// both axes at once, so a purely horizontal move never starts one. The pending connector
        /// follows the mouse whatever the button state.
        /// </summary>
        private void UserControlEditWorkflow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (this._isMouseDown)
            {
                Point p = e.GetPosition(this.grdMain);

                if (!this._isDragging && (Math.Abs(p.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance) && (Math.Abs(p.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    DragStarted();
                }

                if (_isDragging)
                {
                    DragMoved();
                }
            }

            UpdateNewConnectionArrowPosition(e);
        }

        private void canvasMain_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A Ctrl+left press on the canvas is marked handled, which stops the tunneling event
            // before the action controls below receive it. When a drag is allowed, it records the
            // start point and clears the drag target.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                if (this.CanStartDrag())
                {
                    this._isCanvasMouseDown = true;
                    this._startPoint = e.GetPosition(this.grdMain);
                    this._actionBeingDragged = null;
                }
                e.Handled = true;
            }
        }

        private void Action_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A press during a drag ends the drag. Otherwise it records the start point, the
            // action under the cursor and the grip offset within it. The event is always marked
            // handled.
            if (CanStartDrag())
            {
                if (this._isDragging)
                {
                    DragFinished();
                    this._isMouseDown = false;
                }
                else
                {
                    this._isMouseDown = true;
                    this._startPoint = e.GetPosition(this.grdMain);
                    this._originalElement = null;

                    this._actionBeingDragged = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(UserControlWorkflowAction), true) as UserControlWorkflowAction;

                    var point = e.GetPosition(this._actionBeingDragged);
                    this._offsetTop = point.Y;
                    this._offsetLeft = point.X;
                }
            }

            e.Handled = true;
        }

        private void Action_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _lastClickedAction = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(UserControlWorkflowAction), true) as UserControlWorkflowAction;
        }

        private void Border_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A palette press records the border to create from and the fixed grip offset. The
            // action itself is created only when the drag threshold is crossed.
            if (CanStartDrag())
            {
                this._isMouseDown = true;
                this._startPoint = e.GetPosition(this.grdMain);
                this._originalElement = Infragistics.Windows.Utilities.GetAncestorFromType(e.OriginalSource as DependencyObject, typeof(Border), true) as Border;

                // Set drag offset near center, as per design
                this._offsetTop = this._offsetLeft = DefaultOffset;
            }

            e.Handled = true;
        }

        private void grdMain_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // One standard wheel notch of 120 changes the scale by 0.024.
            ScaleMainCanvas(e.Delta);
        }

        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            // Each menu command is ignored while a dialog is open and acts on the action from the
            // last right-button press.
            if (!_isEditing)
            {
                DeleteAction(_lastClickedAction);
            }
        }

        private void miEdit_Click(object sender, RoutedEventArgs e)
        {
            if (!_isEditing)
            {
                ShowEditDialogForAction(_lastClickedAction);
            }
        }

        private void miAddConnection_Click(object sender, RoutedEventArgs e)
        {
            if (!_isEditing)
            {
                CreateNewConnection(_lastClickedAction);
            }
        }

        private void miClearConnections_Click(object sender, RoutedEventArgs e)
        {
            if (!_isEditing)
            {
                // Uses the validating overload, so only outgoing lines of non-routing actions are
                // removed.
                ClearConnections(_lastClickedAction);
            }
        }

        private void miSetStarting_Click(object sender, RoutedEventArgs e)
        {
            if (!_isEditing)
            {
                SetStartingAction(_lastClickedAction);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        protected virtual void Changed(string propertyName)
        {
            // The handler is copied to a local so the null check and the invoke use the same
            // delegate even if a handler unsubscribes in between.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public virtual event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
