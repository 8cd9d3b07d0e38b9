/*
 * Carries one share request: which nodes, a destination directory, which users and group roles,
 * the read, write and delete rights, an optional expiry, notification switches and a message. No
 * JSON keys are set, so a serializer uses the property names as written.
 */
using weldeRel.Classes.Util.MelreRa.Utopia;
using System;
using System.Collections.Generic;

namespace weldeRel.Classes.Data.Utopia
{
    public class UtopiaShareInfo
    {
        #region GET/SET
        public List<long> NodeIds { get; set; }
        public long DestinationDirectoryId { get; set; }
        public List<int> UserIds { get; set; }
        public List<int> GroupRoleIds { get; set; }
        public bool Read { get; set; }
        public bool Write { get; set; }
        public bool Delete { get; set; }
        public bool CanExpire { get; set; }
        /// <summary>
        /// Nullable, so a share can be built with no expiry date at all.
        /// </summary>
        public DateTime? AccessExpiresOn { get; set; }
        public bool UploadingNotifications { get; set; }
        public bool DownloadingNotifications { get; set; }
        public bool DeletionNotification { get; set; }
        public string Message { get; set; }
        #endregion
    }
}
