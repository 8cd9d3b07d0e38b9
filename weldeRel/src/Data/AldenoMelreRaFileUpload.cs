/*
 * Carries the details of a file upload, namely its name, byte size, note and expiration date, as a
 * ServerTasks data contract.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "AldenoMelreRaFileUpload", Namespace = "ServerTasks")]
    public class AldenoMelreRaFileUpload
    {
        [DataMember]
        public string FileName { get; set; }
        [DataMember]
        public long FileSize { get; set; }
        [DataMember]
        public string Note { get; set; }
        [DataMember]
        public DateTime ExpirationDate { get; set; }
        
        /// <summary>
        /// Fills every member so none goes out null, and the expiration starts at DateTime.MinValue
        /// rather than any real date.
        /// </summary>
        public AldenoMelreRaFileUpload() 
        { 
            FileName = string.Empty; 
            FileSize = 0;
            Note = string.Empty;
            ExpirationDate = DateTime.MinValue;
        }
    }
}
