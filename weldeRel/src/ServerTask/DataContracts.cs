/*
 * WCF contracts for a server-tasks service: a data contract that reports server, license and
 * version state, and message contracts for an update request, its streamed reply and a success
 * flag. The update reply keeps its scalar values in headers, with the Stream as its only body
 * member, as WCF streaming requires.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.IO;


namespace weldeRel.ServerTask
{
    /// <summary>
    /// Serialized under the name ServerInfoResponse in the namespace ServerTasks, so peers match on
    /// those names and not on the class name.
    /// </summary>
    [DataContract(Name = "ServerInfoResponse", Namespace = "ServerTasks")]
    public class ServerAdminInfoResponse
    {
        [DataMember]
        public int port;
        [DataMember]
        public string version;
        [DataMember]
        private bool isUpdateAvailable;
        [DataMember]
        public int usersLoggedIn;
        [DataMember]
        public int totalClientLicenses;
        [DataMember]
        public List<string> ipAddress = new List<string>();
        [DataMember]
        public bool quickBooksKeyEnabled;
        [DataMember]
        public int quickBooksLicenses;
        [DataMember]
        public bool licenseValid;
        [DataMember]
        public string latestVersion;
        [DataMember]
        public bool newVersionAvailable;
    }

    [MessageContract]
    public class SelnoToUpdateRequest
    {
        public SelnoToUpdateRequest()
        {
        }

        public SelnoToUpdateRequest(string clientVersion, string language, int instancePort)
            : this()
        {
            ClientVersion = clientVersion;
            Language = language;
            InstancePort = instancePort;
        }

        [MessageHeader]
        public string ClientVersion { get; set; }

        [MessageHeader]
        public string Language { get; set; }

        [MessageHeader]
        public int InstancePort { get; set; }
    }

    [MessageContract]
    public class SelnoToUpdateResponse
    {
        [MessageHeader]
        public bool IsUpdateAvailable { get; set; }

        [MessageHeader]
        public string NewVersion { get; set; }

        [MessageHeader]
        public long UpdateSizeInBytes { get; set; }

        [MessageBodyMember]
        public Stream UpdateData { get; set; }
    }

    [MessageContract]
    public class MessageResult
    {
        public MessageResult()
        {
            // An object made with the parameterless constructor reports failure until Worked is
            // set.
            Worked = false;
        }

        public MessageResult(bool worked)
            : this()
        {
            Worked = worked;
        }

        [MessageHeader]
        public bool Worked { get; set; }
    }
}
