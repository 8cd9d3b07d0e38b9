/*
 * A queue entry for OCR work: the document, when it was queued, its priority, and the last error
 * with a count of errors. DocID, Priority and FilePath have no DataMember attribute, so only Doc,
 * TimeQueued, ErrorMessage and ErrorCount are serialized. The second constructor sets the id and
 * path on top of the defaults.
 */
using weldeRel.Data;
using System;
using System.Runtime.Serialization;

namespace weldeRel.Classes
{
    [DataContract(Name = "AldenoOcrQueueItem", Namespace = "ServerTasks")]
    public class AldenoOcrQueueItem
    {
        #region Simple
        public Int64 DocID { get; set; }
        #endregion

        #region DataMembers
        [DataMember]
        public AldenoDoc Doc { get; set; }
        [DataMember]
        public DateTime TimeQueued { get; set; }

        /// <summary>
        /// Not in the data contract, so a serialized copy does not carry the priority.
        /// </summary>
        public AldenoQueuePriority Priority { get; set; }
        [DataMember]
        public string ErrorMessage { get; set; }
        [DataMember]
        public int ErrorCount { get; set; }
        #endregion DataMembers

        #region Simple
        public string FilePath { get; set; }
        #endregion

        #region Initializers
        public AldenoOcrQueueItem()
        {
            // The local time at construction becomes the queue time.
            TimeQueued = DateTime.Now;
            Priority = AldenoQueuePriority.NormalPriority;
            ErrorCount = 0;
            ErrorMessage = string.Empty;
        }
        /// <summary>
        /// this() runs first, so the queue time, normal priority and cleared error fields are set
        /// before the id and path.
        /// </summary>
        public AldenoOcrQueueItem(Int64 docID, string filePath) : this()
        {
            DocID = docID;
            FilePath = filePath;
        }
        #endregion Initializers
    }
}
