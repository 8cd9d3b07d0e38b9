namespace DocuSignAPI.Models
{
    /// <summary>
    /// One document of a DocuSign envelope, as plain strings for the callers.
    /// </summary>
    public class EnvelopeDocumentDTO
    {
        public string DocumentId { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Uri { get; set; }
        public string Order { get; set; }
        public string Pages { get; set; }
        public string ContainsPdfFormFields { get; set; }
    }
}
