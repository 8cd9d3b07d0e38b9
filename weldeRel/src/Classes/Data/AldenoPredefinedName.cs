/*
 * Data contract pairing a Name string with an Int64 ProfileID, serialized under the ServerTasks
 * namespace.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Data
{
    [DataContract(
        Name = "AldenoPredefinedName",
        Namespace = "ServerTasks")]
    public class AldenoPredefinedName
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Int64 ProfileID { get; set; }
    }
}
