/*
 * Describes one stored file with its ids, display name, size, upload time and password fields, as
 * a ServerTasks data contract that is also marked Serializable.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [Serializable]
    [DataContract(Name = "AldenoMelreRaFile", Namespace = "ServerTasks")]
    public class AldenoMelreRaFile
    {
        /// <summary>
        /// Starts both link ids at -1 and the date at DateTime.MinValue, and never sets Password,
        /// so that is the one member still null on a new instance.
        /// </summary>
        public AldenoMelreRaFile()
        {
            FileId = 0;
            DisplayName = string.Empty;
            MelreRaID = -1;
            ALDENODrawerID = -1;
            SizeInBytes = 0;
            UploadedDate = DateTime.MinValue;
            PasswordHash = string.Empty;
        }

        [DataMember]
        public int FileId { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public int MelreRaID { get; set; }

        [DataMember]
        public int ALDENODrawerID { get; set; }

        [DataMember]
        public long SizeInBytes { get; set; }

        [DataMember]
        public DateTime UploadedDate { get; set; }

        [DataMember]
        public string PasswordHash { get; set; }

        [DataMember]
        public string Password { get; set; }
    }
}
