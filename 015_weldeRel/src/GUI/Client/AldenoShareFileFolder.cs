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
    }
}
