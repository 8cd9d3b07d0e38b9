/*
 * Describes a workflow definition as a ServerTasks data contract: its id, its name, the id of the
 * action it starts at and a properties XML string.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "Workflow", Namespace = "ServerTasks")]
    public class Workflow
    {
        [DataMember]
        public long Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public long StartingActionId { get; set; }
        [DataMember]
        public string PropertiesXml { get; set; }

        public Workflow() 
        { 
            Id = -1; 
            Name = String.Empty;
            StartingActionId = 0;
            PropertiesXml = String.Empty;
        }
    }
}
