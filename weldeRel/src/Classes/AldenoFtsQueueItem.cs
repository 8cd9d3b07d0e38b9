/*
 * Holds one entry of a document queue: the document, when it was queued, its priority and its
 * error history. Only Doc, TimeQueued, ErrorMessage and ErrorCount are data members, so DocID,
 * Priority and FilePath are not carried when the item is serialized through its contract.
 */
using System;
using System.Runtime.Serialization;
using weldeRel.Util;
using weldeRel.Data;

namespace weldeRel.Classes
{
    [DataContract(Name = "AldenoFtsQueueItem", Namespace = "ServerTasks")]
    public class AldenoFtsQueueItem
    {
        public long DocID { get; set; }

        [DataMember]
        public AldenoDoc Doc { get; set; }

        [DataMember]
        public DateTime TimeQueued { get; set; }

        public AldenoQueuePriority Priority { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }

        [DataMember]
        public int ErrorCount { get; set; }

        public string FilePath { get; set; }

        public AldenoFtsQueueItem()
        {
            // Queue time is local time, taken at construction rather than when the item is
            // actually enqueued.
            TimeQueued = DateTime.Now;
            Priority = AldenoQueuePriority.NormalPriority;
            ErrorMessage = String.Empty;
            ErrorCount = 0;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the id and path are added on top of
        /// the same defaults.
        /// </summary>
        public AldenoFtsQueueItem(long docID, String filePath)
            : this()
        {
            DocID = docID;
            FilePath = filePath;
        }

    }
}
