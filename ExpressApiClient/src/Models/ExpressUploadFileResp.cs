/*
 * Upload reply carrying the node id, an upload identifier, a name, sizeInBytes and uploadedBytes.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressUploadFileResp
    {
        [DataMember]
        public Int64 nodeID { get; set; }

        [DataMember]
        public String uploadIdentifier { get; set; }

        [DataMember]
        public Int64 sizeInBytes { get; set; }

        [DataMember]
        public Int64 uploadedBytes { get; set; }

        [DataMember]
        public String name { get; set; }
    }
}
