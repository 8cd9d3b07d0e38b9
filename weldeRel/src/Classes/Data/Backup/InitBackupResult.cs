using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Data.Backup
{
    [Serializable]
    [DataContract(Namespace = "ServerTasks")]
    public class InitBackupResult
    {
        [DataMember]
        public Boolean InitializeSuccess { get; set; }
        [DataMember]
        public Boolean ClearPreviousBackupsSuccess { get; set; }
    }
}
