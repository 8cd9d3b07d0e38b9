using System;
using System.Runtime.Serialization;
using System.Runtime.Versioning;

namespace weldeRel.Classes
{
    [DataContract(Name = "AldenoWatchedImport", Namespace = "ServerTasks")]
    public class AldenoWatchedImport
    {
        [DataMember]
        public Int64 Id { get; set; }
        [DataMember]
        public string WindowsDirPath { get; set; } //The path in the windows file system that should be watched
        [DataMember]
        public Int64 DestinationDocId { get; set; }
        [DataMember]
        public bool DeleteOriginal { get; set; } //If true the original file will be deleted from the windows file system
        [DataMember]
        public bool ImportExisting { get; set; } //If true when the watched folder is saved the files will be imported

        /// <summary>
        /// Ids start at -1, and neither deleting originals nor importing existing files happens
        /// unless set.
        /// </summary>
        public AldenoWatchedImport()
        {
            Id = -1;
            WindowsDirPath = string.Empty;
            DestinationDocId = -1;
            DeleteOriginal = false;
            ImportExisting = false;
        }
        public AldenoWatchedImport(Int64 id, string windowsDir, Int64 destinationDocId, bool deleteOriginal, bool importExisting) : this()
        {
            Id = id;
            WindowsDirPath = windowsDir;
            DestinationDocId = destinationDocId;
            DeleteOriginal = deleteOriginal;
            ImportExisting = importExisting;
        }
    }
}
