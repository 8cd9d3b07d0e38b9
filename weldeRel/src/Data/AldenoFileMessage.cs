using System;
using System.ServiceModel;

namespace weldeRel.Data
{
    /// <summary>
    /// A file without its contents: what DocStoreFile answers and what DocGetFile asks for.
    /// </summary>
    [MessageContract(WrapperName = "AldenoFileMessage", WrapperNamespace = "ServerTasks", IsWrapped = true)]
    public class AldenoFileMessage
    {
        public AldenoFileMessage()
        {
        }

        public AldenoFileMessage(int instancePort, AldenoFile file, long userID)
        {
            InstancePort = instancePort;
            File = file;
            UserID = userID;
        }

        /// <summary>
        /// The port of the server instance the message is for; not sent.
        /// </summary>
        public int InstancePort { get; set; }

        [MessageBodyMember(Order = 1, Namespace = "ServerTasks")]
        public AldenoFile File { get; set; }

        [MessageBodyMember(Order = 2, Namespace = "ServerTasks")]
        public long UserID { get; set; }
    }
}
