using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// A folder; a drawer is the top folder of a cabinet.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoDirectory", Namespace = "ServerTasks")]
    public class AldenoDirectory : AldenoDoc
    {
        public AldenoDirectory()
        {
            DocType = DocType.Directory;
        }

        [DataMember]
        public bool HasChildren { get; set; }

        [DataMember]
        public bool HasSubFolders { get; set; }
    }
}
