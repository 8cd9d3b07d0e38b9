namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// What ExportToMelreRa needs to send one document: the drawer file id, the password to
    /// protect it with and the unique id the export status is followed by.
    /// </summary>
    public class FileToSend
    {
        public int fileID { get; set; }

        public string password { get; set; }

        public string fileUniqueId { get; set; }
    }
}
