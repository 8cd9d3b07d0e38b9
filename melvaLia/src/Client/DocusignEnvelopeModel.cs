using DocuSignAPI.Models;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// A DocuSign folder item (an envelope) as a row of the envelope list; IsSelected is the row's
    /// check box.
    /// </summary>
    public class DocusignEnvelopeModel
    {
        public DocusignEnvelopeModel(FolderItemV2DTO envelope)
        {
            Envelope = envelope;
        }

        public FolderItemV2DTO Envelope { get; private set; }

        public bool IsSelected { get; set; }

        public string Subject
        {
            get { return Envelope.Subject; }
        }

        public string Status
        {
            get { return Envelope.Status; }
        }

        public string SenderName
        {
            get { return Envelope.SenderName; }
        }

        public string SentDateTime
        {
            get { return Envelope.SentDateTime; }
        }
    }
}
