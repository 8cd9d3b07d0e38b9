namespace DocuSignAPI.Models
{
    /// <summary>
    /// One envelope of a DocuSign folder listing, as plain strings for the callers.
    /// </summary>
    public class FolderItemV2DTO
    {
        public string EnvelopeId { get; set; }
        public string EnvelopeUri { get; set; }
        public string Status { get; set; }
        public string SenderUserId { get; set; }
        public string SenderName { get; set; }
        public string SenderEmail { get; set; }
        public string SenderCompany { get; set; }
        public string CreatedDateTime { get; set; }
        public string SentDateTime { get; set; }
        public string Subject { get; set; }
        public string ExpireDateTime { get; set; }
        public string FolderId { get; set; }
        public string FolderUri { get; set; }
        public string RecipientsUri { get; set; }
    }
}
