/*
 * Describes a guest user for a drawer, with contact details, four permission and notification
 * flags and an attached AldenoProfile, as a ServerTasks data contract.
 */
using System.Runtime.Serialization;
using weldeRel.Data.Profiling;

namespace weldeRel.Data
{
    [DataContract(Name = "AldenoMelreRaGuestUser", Namespace = "ServerTasks")]
    public class AldenoMelreRaGuestUser
    {
        [DataMember]
        public long DrawerID { get; set; }
        [DataMember]
        public string DrawerName { get; set; }
        [DataMember]
        public string LoginEmail { get; set; }
        [DataMember]
        public string FullName { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public string PhoneNumber { get; set; }
        [DataMember]
        public bool Notify { get; set; }
        [DataMember]
        public bool Write { get; set; }
        [DataMember]
        public bool Delete { get; set; }
        [DataMember]
        public bool SendEmail { get; set; }
        [DataMember]
        public AldenoProfile Profile { get; set; }

        /// <summary>
        /// A new guest gets DrawerID -1, empty text fields and all four flags true, so every
        /// permission is granted unless a caller clears it. Profile is left unset and stays null.
        /// </summary>
        public AldenoMelreRaGuestUser() 
        {
            DrawerID = -1;
            DrawerName = string.Empty;
            LoginEmail = string.Empty;
            FullName = string.Empty;
            Company = string.Empty;
            PhoneNumber = string.Empty;
            Notify = true;
            Write = true;
            Delete = true;
            SendEmail = true;
        }
    }
}
