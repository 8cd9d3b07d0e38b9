/*
 * Pairs a workflow instance id with a document id.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowAction", Namespace = "ServerTasks")]
    public class WorkflowDoc
    {
        [DataMember]
        public long InstanceId { get; set; }
        [DataMember]
        public long DocID { get; set; }

    }
}
