/*
 * Upload request naming the target node and a byte length.
 */
using System;
using System.Runtime.Serialization;

namespace ExpressApiClient.Models
{
    [Serializable, DataContract]
    public class ExpressUploadFileReq
    {
        [DataMember]
        public Int64 nodeID { get; set; }

        [DataMember]
        public Int64 length { get; set; }
    }
}
