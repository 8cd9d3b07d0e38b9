/*
 * Data contract for one backup queue entry: an Int64 ID, the document's name and Int64 id, the
 * requested backup action and a status, the last two as free strings.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Data
{
    #region BackupQueueItem

    [DataContract(
         Name = "BackupQueueItem",
         Namespace = "ServerTasks")]
    public class BackupQueueItem
    {
        [DataMember]
        public Int64 ID { get; set; }

        [DataMember]
        public string DocName { get; set; }

        [DataMember]
        public Int64 docID { get; set; }

        [DataMember]
        public string SpecifiedBackupAction { get; set; }

        [DataMember]
        public string Status { get; set; }
    }

    #endregion

}
