using System;
using System.Collections.Generic;
using System.Runtime.Serialization;



namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// Relevant account data for the melrera web sevice.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoMelreRaAccountData", Namespace = "ServerTasks")]
    public class AldenoMelreRaAccountData
    {
        /// <summary>
        /// Starts empty so a fresh instance holds no login; ClearSettings relies on this to reset
        /// the current user's drawer data.
        /// </summary>
        public AldenoMelreRaAccountData()
        {
            LoginId = 0;
            AuthToken = null;
            AllGuestUsers = false;
            AllDrawers = false;
            // Lists start empty rather than null so callers can enumerate them without a null
            // check.
            AccessableDrawers = new List<SdFolder>();
            FolderPermissions = new List<SdFolderPermission>();
            AccountPermissions = new SdFolderPermission();
        }

        [DataMember]
        public int LoginId { get; set; }
        [DataMember]
        public string AuthToken { get; set; }
        [DataMember]
        public bool AllGuestUsers { get; set; }
        [DataMember]
        public bool AllDrawers { get; set; }
        [DataMember]
        public List<SdFolder> AccessableDrawers { get; set; }
        [DataMember]
        public List<SdFolderPermission> FolderPermissions { get; set; }
        /// <summary>
        /// The rights (write, delete, notify) the account gives a new guest user by default.
        /// </summary>
        [DataMember]
        public SdFolderPermission AccountPermissions { get; set; }
    }
}
