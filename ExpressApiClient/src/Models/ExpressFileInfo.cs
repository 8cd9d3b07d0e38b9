/*
 * Data contract for a stored file's metadata: id, extension, size, creation time, upload flag and
 * identifier, and a checkout role. checkedOutByRoleID is the only nullable field, so it can be
 * absent.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressFileInfo
    {
        [DataMember]
        public Int64 id { get; set; }

        [DataMember]
        public string fileExtension { get; set; }

        [DataMember]
        public Int64 sizeInBytes { get; set; }

        [DataMember]
        public DateTime createdOn { get; set; }

        [DataMember]
        public Boolean uploadSuccessful { get; set; }

        [DataMember]
        public string uploadIdentifier { get; set; }

        [DataMember]
        public Int64? checkedOutByRoleID { get; set; }
    }
}
