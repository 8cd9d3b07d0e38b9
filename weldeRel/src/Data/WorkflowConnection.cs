/*
 * Joins two workflow actions as a directed link from FromActionId to ToActionId.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowConnection", Namespace = "ServerTasks")]
    public class WorkflowConnection
    {
        [DataMember]
        public long ToActionId { get; set; }
        [DataMember]
        public long FromActionId { get; set; }
    }
}
