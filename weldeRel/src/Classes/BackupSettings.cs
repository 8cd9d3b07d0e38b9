/*
 * A serializable holder for backup settings: target path, start time, period, an enabled flag and
 * hours. No constructor sets defaults, so BackupPath starts null and the numbers start at zero.
 */
using System.Runtime.Serialization;
using System;
using System.Runtime.Versioning;

namespace weldeRel.Classes
{
    [DataContract(Name = "BackupSettings", Namespace = "ServerTasks")]
    public class BackupSettings
    {
        [DataMember]
        public string BackupPath { get; set; }
        [DataMember]
        public DateTime BackupStartTime { get; set; }
        [DataMember]
        public int BackupPeriod { get; set; }
        [DataMember]
        public bool BackupEnabled { get; set; }
        [DataMember]
        public int BackupHours { get; set; }
    }
}
