using System.Collections.Generic;
using System.IO;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// The files of one folder to import: the folder's own meta file, the data files, and the
    /// meta files that go with data files.
    /// </summary>
    public class DirectoryFiles
    {
        public DirectoryFiles()
        {
            DataFiles = new List<FileInfo>();
            MetaFiles = new List<FileInfo>();
        }

        public FileInfo DirectoryMetaFile { get; set; }

        public List<FileInfo> DataFiles { get; set; }

        public List<FileInfo> MetaFiles { get; set; }
    }
}
