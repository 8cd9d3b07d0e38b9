using System;
using System.IO;
using System.Runtime.Serialization;
using weldeRel.Ext;

namespace weldeRel.Data
{
    [Serializable]
    [DataContract(Name = "AldenoFile", Namespace = "ServerTasks")]
    public class AldenoFile : AldenoDoc
    {
        public AldenoFile()
        {
            DocType = DocType.File;
            ExistingDocID = -1;
        }

        /// <summary>
        /// On a store: the DocID of the file this one replaces or versions, -1 for a new file.
        /// </summary>
        [DataMember]
        public long ExistingDocID { get; set; }

        [DataMember]
        public bool CheckedOutOnServer { get; set; }

        [DataMember]
        public string CheckedOutByUserName { get; set; }

        [DataMember]
        public string Command { get; set; }

        /// <summary>
        /// Where the file is in the server's backing store; empty on a copy made without it.
        /// </summary>
        [DataMember]
        public string DocPath { get; set; }

        /// <summary>
        /// Where the file's contents are on this machine once fetched; not sent.
        /// </summary>
        public string LocalPath { get; set; }

        /// <summary>
        /// The copy of the local file the preview pane shows (so the pane never holds the file
        /// itself open); empty until CreatePreviewCopy made one. Not sent.
        /// </summary>
        public string PreviewPath { get; set; }

        /// <summary>
        /// Copies the local file into the working temp folder for the preview pane and sets
        /// PreviewPath. Without a local file nothing happens.
        /// </summary>
        public void CreatePreviewCopy()
        {
            if (string.IsNullOrEmpty(LocalPath) || !File.Exists(LocalPath))
                return;

            string previewDir = Path.Combine(DirectoryExt.GetWorkingTempLocation(), "Preview");
            Directory.CreateDirectory(previewDir);
            string previewPath = Path.Combine(previewDir, string.Format("{0}_{1}", DocID, Path.GetFileName(LocalPath)));
            File.Copy(LocalPath, previewPath, true);
            PreviewPath = previewPath;
        }
    }
}
