using System;
using System.IO;
using System.ServiceModel;
using weldeRel.Commands;

namespace weldeRel.Data
{
    /// <summary>
    /// A file and its contents on the wire (DocStoreFile in, DocGetFile out). The contents are the
    /// streamed body; the file, user and action travel as headers.
    /// </summary>
    [MessageContract(WrapperName = "AldenoFileStream", WrapperNamespace = "ServerTasks", IsWrapped = true)]
    public class AldenoFileStream : IDisposable
    {
        public AldenoFileStream()
        {
        }

        /// <summary>
        /// For the server instance listening on instancePort.
        /// </summary>
        public AldenoFileStream(int instancePort)
        {
            InstancePort = instancePort;
        }

        /// <summary>
        /// The port of the server instance the stream is for; not sent.
        /// </summary>
        public int InstancePort { get; set; }

        [MessageHeader(MustUnderstand = true, Namespace = "ServerTasks")]
        public AldenoFile File { get; set; }

        [MessageHeader(MustUnderstand = true, Namespace = "ServerTasks")]
        public long UserID { get; set; }

        [MessageHeader(MustUnderstand = true, Namespace = "ServerTasks")]
        public ActionToExisting Action { get; set; }

        [MessageBodyMember(Order = 1, Namespace = "ServerTasks")]
        public Stream Stream { get; set; }

        public void Dispose()
        {
            if (Stream != null)
            {
                Stream.Close();
                Stream = null;
            }
        }
    }
}
