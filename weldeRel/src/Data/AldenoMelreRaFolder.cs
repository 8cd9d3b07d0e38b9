/*
 * Links a folder record to a mapped folder id and name and to mapped drawer and account uid
 * strings. The record is known by its own ID plus drawer and cabinet ids and is sent as a
 * ServerTasks data contract.
 */
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "AldenoMelreRaFolder", Namespace = "ServerTasks")]
    public class AldenoMelreRaFolder
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public long ALDENODrawerID { get; set; }

        [DataMember]
        public long ALDENOCabinetID { get; set; }

        [DataMember]
        public long MappedFolderId { get; set; }

        [DataMember]
        public string MappedFolderName { get; set; }

        [DataMember]
        public string MappedDrawerUid { get; set; }

        [DataMember]
        public string MappedAccountUid { get; set; }

        /// <summary>
        /// Zeroes every id and empties every string, so a new instance serializes with no null
        /// members.
        /// </summary>
        public AldenoMelreRaFolder()
        {
            ID = 0;
            ALDENODrawerID = 0;
            ALDENOCabinetID = 0;
            MappedFolderId = 0;
            MappedFolderName = string.Empty;
            MappedDrawerUid = string.Empty;
            MappedAccountUid = string.Empty;
        }
    }
}
