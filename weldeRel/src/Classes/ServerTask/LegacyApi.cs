using System.Runtime.Serialization;
using e4Classes;
using weldeRel.Data;

namespace weldeRel.Classes.ServerTask
{
    /// <summary>
    /// A legacy client API "open drawer" command sent to the server to be resolved to a drawer.
    /// </summary>
    [DataContract(Name = "LegacyApiRequest", Namespace = "ServerTasks")]
    public class LegacyApiRequest
    {
        [DataMember]
        public long CurrentUserId { get; set; }

        [DataMember]
        public OpenDrawerCommand OpenDrawer { get; set; }
    }

    /// <summary>
    /// The server's answer: the command with the ids it resolved, the drawer found or created, or
    /// an error text.
    /// </summary>
    [DataContract(Name = "LegacyApiResponse", Namespace = "ServerTasks")]
    public class LegacyApiResponse
    {
        [DataMember]
        public OpenDrawerCommand OpenDrawer { get; set; }

        [DataMember]
        public AldenoDrawer Drawer { get; set; }

        [DataMember]
        public string ErrorMessage { get; set; }
    }
}
