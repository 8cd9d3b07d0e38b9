using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    /// <summary>
    /// The children of a parent, or the hits of a search: the drawers, the folders and the files.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoDirectoriesAndFiles", Namespace = "ServerTasks")]
    public class AldenoDirectoriesAndFiles
    {
        public AldenoDirectoriesAndFiles()
        {
            Drawers = new List<AldenoDrawer>();
            Directories = new List<AldenoDirectory>();
            Files = new List<AldenoFile>();
        }

        [DataMember]
        public List<AldenoDrawer> Drawers { get; set; }

        [DataMember]
        public List<AldenoDirectory> Directories { get; set; }

        [DataMember]
        public List<AldenoFile> Files { get; set; }
    }
}
