using System.Collections.Generic;
using System.Runtime.Serialization;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// Progress of an import from a Windows folder that runs on the server. The server keeps the
    /// running import's status in _instance and hands it out with GetServerImportStatus.
    /// </summary>
    [DataContract(Name = "ServerImportStatus", Namespace = "ServerTasks")]
    public class ServerImportStatus
    {
        public static ServerImportStatus _instance = new ServerImportStatus();

        public ServerImportStatus()
        {
            ErrorMessages = new List<string>();
        }

        [DataMember]
        public bool CurrentlyPerformingImport { get; set; }

        [DataMember]
        public long DrawersImported { get; set; }

        [DataMember]
        public long DrawerTotal { get; set; }

        [DataMember]
        public long FilesImported { get; set; }

        [DataMember]
        public List<string> ErrorMessages { get; set; }
    }
}
