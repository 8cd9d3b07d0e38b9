/*
 * Describes one instance of a workflow: its id, the WorkflowId it belongs to, its name, the
 * assigned user, the current action id and properties XML.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowAction", Namespace = "ServerTasks")]
    public class WorkflowInstance
    {

        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long WorkflowId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public long AssignedUserId { get; set; }

        [DataMember]
        public long CurrentActionId { get; set; }

        [DataMember]
        public string PropertiesXml { get; set; }

    }
}
