using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.GUI.Client;

namespace weldeRel.GUI
{
    /// <summary>
    /// A workflow: its actions and the designer's zoom. AllWorkflows holds the server's list once
    /// LoadAllWorkflows has run.
    /// </summary>
    public class WorkflowModel : ModelBase
    {
        private XmlProperties _properties;

        private List<WorkflowActionModel> _actions;

        public WorkflowModel()
            : this(new Workflow())
        {
            _actions = new List<WorkflowActionModel>();
        }

        public WorkflowModel(Workflow workflow)
        {
            WorkflowData = workflow;
            _properties = new XmlProperties(workflow.PropertiesXml, "Properties");
        }

        public static List<WorkflowModel> AllWorkflows { get; private set; } = new List<WorkflowModel>();

        /// <summary>
        /// Reads every workflow from the server into AllWorkflows.
        /// </summary>
        public static void LoadAllWorkflows()
        {
            List<Workflow> workflows = GuiServer.Call("WorkflowModel", c => c.GetAllWorkflows(), null);
            if (workflows != null)
                AllWorkflows = workflows.ConvertAll(w => new WorkflowModel(w));
        }

        /// <summary>
        /// Reads one workflow from the server; null when it cannot be read.
        /// </summary>
        public static WorkflowModel GetWorkflowFromServer(long workflowId)
        {
            Workflow workflow = GuiServer.Call("WorkflowModel", c => c.GetWorkflowById(workflowId), null);
            return workflow != null ? new WorkflowModel(workflow) : null;
        }

        public Workflow WorkflowData { get; private set; }

        public long Id => WorkflowData.Id;

        public string Name
        {
            get { return WorkflowData.Name; }
            set { WorkflowData.Name = value; Changed("Name"); }
        }

        public long StartingActionId
        {
            get { return WorkflowData.StartingActionId; }
            set { WorkflowData.StartingActionId = value; Changed("StartingActionId"); }
        }

        public double DesignerScale
        {
            get { return _properties.GetDouble("DesignerScale", 1.0); }
            set { _properties.Set("DesignerScale", value); Changed("DesignerScale"); }
        }

        /// <summary>
        /// The actions, read from the server on first use for a stored workflow, with their routes
        /// (ToActions) joined from the stored connections.
        /// </summary>
        public List<WorkflowActionModel> Actions
        {
            get
            {
                if (_actions == null)
                    _actions = LoadActions();
                return _actions;
            }
        }

        public WorkflowActionModel StartingAction => Actions.FirstOrDefault(a => a.Id == StartingActionId);

        /// <summary>
        /// True when the workflow starts with a Store action, so it is started by storing a file
        /// rather than from an existing document.
        /// </summary>
        public bool IsStoreStartingAction()
        {
            WorkflowActionModel start = StartingAction;
            return start != null && start.Type == WorkflowActionType.Store;
        }

        private List<WorkflowActionModel> LoadActions()
        {
            var ret = new List<WorkflowActionModel>();
            if (Id < 1)
                return ret;
            GuiServer.Call("WorkflowModel", c =>
            {
                List<WorkflowAction> actions = c.GetActionsForWorkflow(Id) ?? new List<WorkflowAction>();
                ret = actions.ConvertAll(a => new WorkflowActionModel(a) { Workflow = this });
                ret.ForEach(a => a.IsStartingAction = a.Id == StartingActionId);
                foreach (WorkflowConnection connection in c.GetConnectionsForWorkflow(Id) ?? new List<WorkflowConnection>())
                {
                    WorkflowActionModel from = ret.FirstOrDefault(a => a.Id == connection.FromActionId);
                    WorkflowActionModel to = ret.FirstOrDefault(a => a.Id == connection.ToActionId);
                    if (from != null && to != null)
                        from.ToActions.Add(to);
                }
            });
            return ret;
        }

        /// <summary>
        /// The workflow with its actions and routes, as written to an export file. The ids are the
        /// ones it has here; FromXml and Save give an imported copy new ones.
        /// </summary>
        public string ToXml()
        {
            var actions = Actions;
            return new XElement("Workflow",
                new XElement("Name", Name ?? string.Empty),
                new XElement("StartingActionId", StartingActionId),
                new XElement("PropertiesXml", _properties.ToString()),
                new XElement("Actions", actions.Select(a => new XElement("Action",
                    new XAttribute("Id", a.Id),
                    new XAttribute("Type", a.Type),
                    new XElement("Name", a.Name ?? string.Empty),
                    new XElement("PropertiesXml", a.ToData().PropertiesXml ?? string.Empty)))),
                new XElement("Connections", actions.SelectMany(a => a.ToActions.Select(t => new XElement("Connection",
                    new XAttribute("From", a.Id),
                    new XAttribute("To", t.Id)))))).ToString();
        }

        /// <summary>
        /// Takes name, settings, actions and routes from an export file, as a new workflow (no id
        /// yet) whose actions keep their file ids until Save.
        /// </summary>
        public void FromXml(string xml)
        {
            XElement root = XElement.Parse(xml);
            WorkflowData = new Workflow
            {
                Name = (string)root.Element("Name") ?? string.Empty,
                StartingActionId = (long?)root.Element("StartingActionId") ?? 0,
                PropertiesXml = (string)root.Element("PropertiesXml") ?? string.Empty
            };
            _properties = new XmlProperties(WorkflowData.PropertiesXml, "Properties");
            _actions = new List<WorkflowActionModel>();
            foreach (XElement a in root.Element("Actions")?.Elements("Action") ?? Enumerable.Empty<XElement>())
            {
                WorkflowActionType type;
                Enum.TryParse((string)a.Attribute("Type"), out type);
                var action = new WorkflowActionModel(new WorkflowAction
                {
                    Id = (long?)a.Attribute("Id") ?? 0,
                    Name = (string)a.Element("Name") ?? string.Empty,
                    PropertiesXml = (string)a.Element("PropertiesXml") ?? string.Empty,
                    Type = type
                }) { Workflow = this };
                action.IsStartingAction = action.Id == WorkflowData.StartingActionId;
                _actions.Add(action);
            }
            foreach (XElement c in root.Element("Connections")?.Elements("Connection") ?? Enumerable.Empty<XElement>())
            {
                long fromId = (long?)c.Attribute("From") ?? 0;
                long toId = (long?)c.Attribute("To") ?? 0;
                WorkflowActionModel from = _actions.FirstOrDefault(x => x.Id == fromId);
                WorkflowActionModel to = _actions.FirstOrDefault(x => x.Id == toId);
                if (from != null && to != null)
                    from.ToActions.Add(to);
            }
        }

        /// <summary>
        /// Stores a workflow read by FromXml as a new one: the workflow, then its actions (which
        /// get new ids), then its routes and starting action under the new ids.
        /// </summary>
        /// <summary>
        /// Deletes the workflow on the server.
        /// </summary>
        public void Delete()
        {
            GuiServer.Call("WorkflowModel", c => c.DeleteWorkflow(Id));
        }

        public void Save()
        {
            List<WorkflowActionModel> actions = Actions;
            GuiServer.Call("WorkflowModel", c =>
            {
                long startingOldId = StartingActionId;
                WorkflowData.Id = -1;
                SaveToServer(c);
                var oldIds = actions.ConvertAll(a => a.Id);
                actions.ForEach(a => a.ActionData.Id = -1);
                List<WorkflowAction> saved = c.SaveWorkflowActions(actions.ConvertAll(a => a.ToData())) ?? new List<WorkflowAction>();
                var newIds = new Dictionary<long, long>();
                for (int i = 0; i < saved.Count && i < actions.Count; i++)
                {
                    newIds[oldIds[i]] = saved[i].Id;
                    actions[i].ActionData.Id = saved[i].Id;
                }
                foreach (var a in actions)
                {
                    long route;
                    if (newIds.TryGetValue(a.DefaultRouteActionId, out route))
                        a.DefaultRouteActionId = route;
                }
                if (saved.Count > 0)
                    c.SaveWorkflowActions(actions.ConvertAll(a => a.ToData()));
                c.SaveWorkflowConnections(actions.SelectMany(a => a.ToActions.Select(t => new WorkflowConnection { FromActionId = a.Id, ToActionId = t.Id })).ToList());
                long start;
                if (newIds.TryGetValue(startingOldId, out start))
                {
                    StartingActionId = start;
                    SaveToServer(c);
                }
            });
        }

        /// <summary>
        /// Stores the workflow itself (name, starting action, designer settings) through the
        /// caller's client; a new workflow gets its Id from the server.
        /// </summary>
        public void SaveToServer(ServerTasksClient client)
        {
            WorkflowData.PropertiesXml = _properties.ToString();
            Workflow saved = client.SaveWorkflow(WorkflowData);
            if (saved != null)
            {
                WorkflowData = saved;
                Changed("Id");
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// One action of a workflow. What the action does is kept in its PropertiesXml; the routes to
    /// the next actions are ToActions. TemporaryId tells apart actions not stored yet.
    /// </summary>
    public class WorkflowActionModel : ModelBase
    {
        private XmlProperties _properties;

        private string _backup;

        public WorkflowActionModel(WorkflowAction action)
        {
            ActionData = action;
            _properties = new XmlProperties(action.PropertiesXml, "Properties");
            ToActions = new List<WorkflowActionModel>();
        }

        public WorkflowActionModel(WorkflowActionType type)
            : this(new WorkflowAction { Type = type })
        {
        }

        public WorkflowAction ActionData { get; private set; }

        public WorkflowModel Workflow { get; set; }

        public long Id => ActionData.Id;

        public long TemporaryId { get; set; }

        public string Name
        {
            get { return ActionData.Name; }
            set { ActionData.Name = value; Changed("Name"); }
        }

        public WorkflowActionType Type
        {
            get { return ActionData.Type; }
            set { ActionData.Type = value; Changed("Type"); }
        }

        public bool IsStartingAction { get; set; }

        /// <summary>
        /// Set while a user processes an item, on the action the current one suggests routing to.
        /// </summary>
        public bool IsSuggestedAction { get; set; }

        public List<WorkflowActionModel> ToActions { get; private set; }

        public long DefaultRouteActionId
        {
            get { return _properties.GetLong("DefaultRouteActionId", 0); }
            set { _properties.Set("DefaultRouteActionId", value); }
        }

        public long DefaultRouteActionTemporaryId { get; set; }

        public double DesignerLeftPercent
        {
            get { return _properties.GetDouble("DesignerLeftPercent", 0); }
            set { _properties.Set("DesignerLeftPercent", value); }
        }

        public double DesignerTopPercent
        {
            get { return _properties.GetDouble("DesignerTopPercent", 0); }
            set { _properties.Set("DesignerTopPercent", value); }
        }

        public bool AutoAssignUser
        {
            get { return _properties.GetBool("AutoAssignUser", false); }
            set { _properties.Set("AutoAssignUser", value); }
        }

        public long AutoAssignUserId
        {
            get { return _properties.GetLong("AutoAssignUserId", -1); }
            set { _properties.Set("AutoAssignUserId", value); }
        }

        public bool AllowUserToOverrideAction
        {
            get { return _properties.GetBool("AllowUserToOverrideAction", false); }
            set { _properties.Set("AllowUserToOverrideAction", value); }
        }

        public bool AllowUserToChangeProfile
        {
            get { return _properties.GetBool("AllowUserToChangeProfile", false); }
            set { _properties.Set("AllowUserToChangeProfile", value); }
        }

        public string AssignMessage
        {
            get { return _properties.Get("AssignMessage", string.Empty); }
            set { _properties.Set("AssignMessage", value); }
        }

        public string SetProfileInstructions
        {
            get { return _properties.Get("SetProfileInstructions", string.Empty); }
            set { _properties.Set("SetProfileInstructions", value); }
        }

        public string CommentText
        {
            get { return _properties.Get("CommentText", string.Empty); }
            set { _properties.Set("CommentText", value); }
        }

        public string SendMessageText
        {
            get { return _properties.Get("SendMessageText", string.Empty); }
            set { _properties.Set("SendMessageText", value); }
        }

        /// <summary>
        /// The users and groups a Send Message action writes to, kept comma separated.
        /// </summary>
        public List<long> SendMessageRecipientIds
        {
            get
            {
                var ids = new List<long>();
                foreach (string s in _properties.Get("SendMessageRecipientIds", string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    long id;
                    if (long.TryParse(s, out id))
                        ids.Add(id);
                }
                return ids;
            }
            set { _properties.Set("SendMessageRecipientIds", string.Join(",", value ?? new List<long>())); }
        }

        public long StoreLocationDocId
        {
            get { return _properties.GetLong("StoreLocationDocId", 0); }
            set { _properties.Set("StoreLocationDocId", value); }
        }

        public long StoreProfileId
        {
            get { return _properties.GetLong("StoreProfileId", 0); }
            set { _properties.Set("StoreProfileId", value); }
        }

        /// <summary>
        /// The alerts the action sets, as the alert list writes them (one Alert element each).
        /// </summary>
        public XElement AlertsXml
        {
            get { return _properties.GetElement("AlertsXml"); }
            set { _properties.SetElement("AlertsXml", value); }
        }

        public string PermissionsXml
        {
            get { return _properties.Get("PermissionsXml", "<Permissions />"); }
            set { _properties.Set("PermissionsXml", value); }
        }

        public int RetentionDateYears
        {
            get { return _properties.GetInt("RetentionDateYears", 0); }
            set { _properties.Set("RetentionDateYears", value); }
        }

        public int RetentionDateMonths
        {
            get { return _properties.GetInt("RetentionDateMonths", 0); }
            set { _properties.Set("RetentionDateMonths", value); }
        }

        public int RetentionDateDays
        {
            get { return _properties.GetInt("RetentionDateDays", 0); }
            set { _properties.Set("RetentionDateDays", value); }
        }

        public bool RetentionProtectDelete
        {
            get { return _properties.GetBool("RetentionProtectDelete", false); }
            set { _properties.Set("RetentionProtectDelete", value); }
        }

        public bool RetentionProtectModify
        {
            get { return _properties.GetBool("RetentionProtectModify", false); }
            set { _properties.Set("RetentionProtectModify", value); }
        }

        public SuggestedRetentionAction RetentionSuggestedAction
        {
            get { return _properties.GetEnum("RetentionSuggestedAction", default(SuggestedRetentionAction)); }
            set { _properties.Set("RetentionSuggestedAction", value); }
        }

        /// <summary>
        /// The profile routes of a Route On Profile action: one child element per route.
        /// </summary>
        public XElement ProfileRoutesRootXmlNode => _properties.GetElement("ProfileRoutes");

        public void SaveProfileRoutes(List<WorkflowProfileRoutingModel> routes)
        {
            _properties.SetElement("ProfileRoutes", new XElement("ProfileRoutes", routes.ConvertAll(r => r.ToXml())));
        }

        /// <summary>
        /// Keeps the settings as they are, so an edit can be undone with RestoreProperties.
        /// </summary>
        public void BackupProperties()
        {
            _backup = _properties.ToString();
        }

        public void RestoreProperties()
        {
            if (_backup != null)
                _properties = new XmlProperties(_backup, "Properties");
        }

        /// <summary>
        /// The cabinet path of the folder a Store action stores into (or of docId when one is
        /// given), as the server names it.
        /// </summary>
        public string GetStoreLocationFullPath(long docId = -1)
        {
            long id = docId > 0 ? docId : StoreLocationDocId;
            if (id < 1)
                return string.Empty;
            return GuiServer.Call("WorkflowActionModel", c => c.DocGetLogicalPath(id, true), string.Empty);
        }

        /// <summary>
        /// The data to store: the settings go back into PropertiesXml.
        /// </summary>
        public WorkflowAction ToData()
        {
            ActionData.PropertiesXml = _properties.ToString();
            if (Workflow != null)
                ActionData.WorkflowId = Workflow.Id;
            return ActionData;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A route between two actions of a workflow.
    /// </summary>
    public class WorkflowConnectionModel : ModelBase
    {
        public WorkflowConnectionModel()
            : this(new WorkflowConnection())
        {
        }

        public WorkflowConnectionModel(WorkflowConnection connection)
        {
            ConnectionData = connection;
        }

        public WorkflowConnection ConnectionData { get; private set; }

        public WorkflowActionModel FromAction { get; set; }

        public WorkflowActionModel ToAction { get; set; }

        public long FromActionId
        {
            get { return ConnectionData.FromActionId; }
            set { ConnectionData.FromActionId = value; }
        }

        public long ToActionId
        {
            get { return ConnectionData.ToActionId; }
            set { ConnectionData.ToActionId = value; }
        }
    }

    /// <summary>
    /// One route of a Route On Profile action: documents with Profile whose Attribute compares to
    /// CompareValue by CompareMethod go to Action.
    /// </summary>
    public class WorkflowProfileRoutingModel : ModelBase
    {
        private AldenoProfileModel _profile;

        private AldenoAttributeModel _attribute;

        private WorkflowActionModel _action;

        public AldenoProfileModel Profile
        {
            get { return _profile; }
            set { _profile = value; ProfileId = value != null ? value.Profile.ProfileID : 0; }
        }

        public long ProfileId { get; private set; }

        public AldenoAttributeModel Attribute
        {
            get { return _attribute; }
            set { _attribute = value; AttributeId = value != null ? value.AttributeID : 0; }
        }

        public long AttributeId { get; private set; }

        public WorkflowActionModel Action
        {
            get { return _action; }
            set { _action = value; ActionId = value != null ? value.Id : 0; }
        }

        public long ActionId { get; private set; }

        public WorkflowAttributeCompareMethod CompareMethod { get; set; }

        public string CompareValue { get; set; }

        /// <summary>
        /// Reads a route stored by ToXml, joining it to the profile, attribute and action it names
        /// when they are in the lists given.
        /// </summary>
        public void LoadFromXml(XElement node, List<AldenoProfileModel> profiles = null, List<WorkflowActionModel> actions = null)
        {
            profiles = profiles ?? new List<AldenoProfileModel>();
            actions = actions ?? new List<WorkflowActionModel>();
            var p = new XmlProperties(node.ToString(), "Route");
            ProfileId = p.GetLong("ProfileId", 0);
            AttributeId = p.GetLong("AttributeId", 0);
            ActionId = p.GetLong("ActionId", 0);
            CompareMethod = p.GetEnum("CompareMethod", WorkflowAttributeCompareMethod.Equals);
            CompareValue = p.Get("CompareValue", string.Empty);
            _profile = profiles.FirstOrDefault(m => m.Profile.ProfileID == ProfileId);
            _attribute = _profile != null ? _profile.Attributes.FirstOrDefault(a => a.AttributeID == AttributeId) : null;
            _action = actions.FirstOrDefault(a => a.Id == ActionId);
        }

        public XElement ToXml()
        {
            return new XElement("Route",
                new XElement("ProfileId", ProfileId),
                new XElement("AttributeId", AttributeId),
                new XElement("ActionId", ActionId),
                new XElement("CompareMethod", CompareMethod),
                new XElement("CompareValue", CompareValue ?? string.Empty));
        }
    }
}
