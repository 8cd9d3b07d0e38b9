/*
 * Ties an action to a workflow instance by int ids, with its own properties XML, as a ServerTasks
 * data contract.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowAction", Namespace = "ServerTasks")]
    public class WorkflowActionInstances
    {

        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public int InstanceId { get; set; }

        [DataMember]
        public int ActionId { get; set; }

        [DataMember]
        public string PropertiesXml { get; set; }

    }

}
