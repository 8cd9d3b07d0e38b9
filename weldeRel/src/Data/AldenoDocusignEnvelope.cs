using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// An envelope of the signed-in DocuSign account as the server lists it (DocusignGetEnvelopes)
    /// and downloads it into a folder (DownloadEnvelopeDocs). IsSelected is the list's check box
    /// and is not sent. The contract name AldenoDocusignEnvelope is already the one AldenoDocusignUser
    /// carries, so this one goes by its own.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoDocusignEnvelopeItem", Namespace = "ServerTasks")]
    public class AldenoDocusignEnvelope
    {
        [DataMember]
        public string EnvelopeId { get; set; }

        [DataMember]
        public string Subject { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string SenderName { get; set; }

        [DataMember]
        public string SentDateTime { get; set; }

        public bool IsSelected { get; set; }
    }

    /// <summary>
    /// A document to fetch from an e-signature service into the repository.
    /// </summary>
    public class FileDownloadInfo
    {
    }
}
