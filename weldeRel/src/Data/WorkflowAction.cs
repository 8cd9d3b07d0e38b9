/*
 * Describes one workflow action, linked by WorkflowId, with a name, properties XML and a type.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowAction", Namespace = "ServerTasks")]
    public class WorkflowAction
    {

        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public long WorkflowId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string PropertiesXml { get; set; }

        /// <summary>
        /// No constructor sets this, so a new action has Type 0, which is
        /// WorkflowActionType.Nothing.
        /// </summary>
        [DataMember]
        public WorkflowActionType Type { get; set; }

    }
}
