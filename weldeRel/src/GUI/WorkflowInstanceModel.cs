using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace weldeRel.GUI
{
    /// <summary>
    /// A document (or set of documents) on its way through a workflow: who has it, which action
    /// it is at, and the files. The rest of its state is kept in PropertiesXml.
    /// </summary>
    public class WorkflowInstanceModel : ModelBase
    {
        private readonly XmlProperties _properties;

        private WorkflowModel _workflow;

        public WorkflowInstanceModel(WorkflowInstance instance)
        {
            _instance = instance;
            _properties = new XmlProperties(instance.PropertiesXml, "Properties");
            WorkflowDocs = new List<AldenoFile>();
        }

        private readonly WorkflowInstance _instance;

        /// <summary>
        /// A new instance of workflow, started by the current user with the file at newFilePath
        /// (which the workflow's store action stores).
        /// </summary>
        public WorkflowInstanceModel(string newFilePath, WorkflowModel workflow)
            : this(new WorkflowInstance { WorkflowId = workflow.Id, Name = workflow.Name })
        {
            NewFilePath = newFilePath;
            UserIdThatStartedWorkflow = AldenoUser.Current.UserID;
            LoadWorkflow(workflow);
        }

        /// <summary>
        /// A new instance of workflow, started by the current user with a stored file.
        /// </summary>
        public WorkflowInstanceModel(AldenoFileModel file, WorkflowModel workflow)
            : this(new WorkflowInstance { WorkflowId = workflow.Id, Name = workflow.Name })
        {
            WorkflowDocs.Add(file.File);
            UserIdThatStartedWorkflow = AldenoUser.Current.UserID;
            LoadWorkflow(workflow);
        }

        /// <summary>
        /// The data to store, with the settings written back into PropertiesXml.
        /// </summary>
        public WorkflowInstance WorkflowInstanceData
        {
            get
            {
                _instance.PropertiesXml = _properties.ToString();
                return _instance;
            }
        }

        public long Id
        {
            get { return _instance.Id; }
            set { _instance.Id = value; }
        }

        public string Name
        {
            get { return _instance.Name; }
            set { _instance.Name = value; Changed("Name"); }
        }

        public long AssignedUserId
        {
            get { return _instance.AssignedUserId; }
            set { _instance.AssignedUserId = value; Changed("AssignedUserId"); }
        }

        public long WorkflowId => _instance.WorkflowId;

        /// <summary>
        /// Uses workflow (read by the caller) as this instance's workflow.
        /// </summary>
        public void LoadWorkflow(WorkflowModel workflow)
        {
            _workflow = workflow;
            Changed("Workflow");
            Changed("CurrentAction");
        }

        /// <summary>
        /// The workflow, from WorkflowModel.AllWorkflows (read from the server when still empty).
        /// </summary>
        public WorkflowModel Workflow
        {
            get
            {
                if (_workflow == null)
                {
                    if (!WorkflowModel.AllWorkflows.Any(w => w.Id == _instance.WorkflowId))
                        WorkflowModel.LoadAllWorkflows();
                    _workflow = WorkflowModel.AllWorkflows.FirstOrDefault(w => w.Id == _instance.WorkflowId);
                }
                return _workflow;
            }
        }

        public WorkflowActionModel CurrentAction
        {
            get { return Workflow != null ? Workflow.Actions.FirstOrDefault(a => a.Id == _instance.CurrentActionId) : null; }
            set
            {
                _instance.CurrentActionId = value != null ? value.Id : 0;
                Changed("CurrentAction");
            }
        }

        public List<AldenoFile> WorkflowDocs { get; private set; }

        public bool ShowFileAccessError { get; set; }

        public DateTime DateCreated
        {
            get { return _properties.GetDate("DateCreated", DateTime.MinValue); }
            set { _properties.Set("DateCreated", value); }
        }

        public DateTime DateLastAssigned
        {
            get { return _properties.GetDate("DateLastAssigned", DateTime.MinValue); }
            set { _properties.Set("DateLastAssigned", value); }
        }

        public long UserIdThatStartedWorkflow
        {
            get { return _properties.GetLong("UserIdThatStartedWorkflow", -1); }
            set { _properties.Set("UserIdThatStartedWorkflow", value); }
        }

        public string AssignedMessage
        {
            get { return _properties.Get("AssignedMessage", string.Empty); }
            set { _properties.Set("AssignedMessage", value); }
        }

        public bool WasJustAssignedToNewUser
        {
            get { return _properties.GetBool("WasJustAssignedToNewUser", false); }
            set { _properties.Set("WasJustAssignedToNewUser", value); }
        }

        /// <summary>
        /// Where the file of a Store action was picked up from, and the copy opened for viewing.
        /// </summary>
        public string NewFilePath
        {
            get { return _properties.Get("NewFilePath", string.Empty); }
            set { _properties.Set("NewFilePath", value); }
        }

        public string FileViewCopyPath { get; set; }

        /// <summary>
        /// The value of the attribute the list is sorted by, for this instance's first document.
        /// </summary>
        public string SortedAttributeValue { get; set; }

        public AldenoAttributeType SortedAttributeType { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
