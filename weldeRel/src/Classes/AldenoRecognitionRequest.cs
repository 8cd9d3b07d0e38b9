/*
 * A WCF message contract for a recognition call. The user id, recognition id and instance port
 * travel as message headers. The file stream is the only body member, which WCF requires for
 * streamed transfer.
 */
using System;
using System.Runtime.Versioning;
using System.IO;
using System.ServiceModel;

namespace weldeRel.Classes
{
    [MessageContract]
    public class AldenoRecognitionRequest
    {
        [MessageHeader]
        public Int64 CurrentUserId { get; set; }
        [MessageHeader]
        public Int64 RecognitionId { get; set; }
        [MessageBodyMember]
        public Stream FileData { get; set; }
        [MessageHeader]
        public int InstancePort { get; set; }

        /// <summary>
        /// CurrentUserId and InstancePort stay 0 unless they are set later.
        /// </summary>
        public AldenoRecognitionRequest()
        {
            RecognitionId = -1;
            FileData = null;
        }

        /// <summary>
        /// this() sets the defaults first. CurrentUserId is not set here and must be assigned
        /// separately.
        /// </summary>
        public AldenoRecognitionRequest(Int64 recognitionId, Stream fileData, int instancePort) : this()
        {
            RecognitionId = recognitionId;
            FileData = fileData;
            InstancePort = instancePort;
        }
    }
}
