using System.Runtime.Serialization;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// The link the server keeps between a drawer and a ShareFile folder.
    /// </summary>
    [DataContract(Name = "AldenoShareFileFolder", Namespace = "ServerTasks")]
    public class AldenoShareFileFolder
    {
        /// <summary>
        /// The drawer the ShareFile folder is shown as.
        /// </summary>
        [DataMember]
        public long DisplayId { get; set; }

        /// <summary>
        /// The ShareFile item id of the folder.
        /// </summary>
        [DataMember]
        public string ShareFileFolderId { get; set; }

        /// <summary>
        /// The drawer the ShareFile folder is mapped to.
        /// </summary>
        [DataMember]
        public long ALDENODrawerID { get; set; }

        /// <summary>
        /// The cabinet of that drawer.
        /// </summary>
        [DataMember]
        public long ALDENOCabinetID { get; set; }

        public AldenoShareFileFolder()
        {
        }

        /// <summary>
        /// The mapping of the chosen ShareFile folder to a drawer.
        /// </summary>
        public AldenoShareFileFolder(AldenoShareFileFolderViewModel model, long drawerDocId)
        {
            ShareFileFolderId = model.ShareFileId;
            DisplayId = model.DocId;
            ALDENODrawerID = drawerDocId;
            ALDENOCabinetID = model.CabId;
        }
    }
}
