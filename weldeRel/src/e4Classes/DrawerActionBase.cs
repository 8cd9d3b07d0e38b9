using System.Runtime.Serialization;
using System.Xml.Linq;

namespace e4Classes
{
    /// <summary>
    /// What the client API commands that act on one drawer share: the cabinet and drawer they
    /// name, the ids those resolve to, and their XML form.
    /// </summary>
    [DataContract(Name = "DrawerActionBase", Namespace = "ServerTasks")]
    public abstract class DrawerActionBase
    {
        /// <summary>
        /// Cabinet id.
        /// </summary>
        [DataMember]
        public long CUID { get; set; }

        /// <summary>
        /// Drawer id.
        /// </summary>
        [DataMember]
        public long DUID { get; set; }

        [DataMember]
        public string CabinetName { get; set; }

        [DataMember]
        public string DrawerName { get; set; }

        /// <summary>
        /// The command as the XML element the client API files carry.
        /// </summary>
        public abstract XElement ToXMLE();
    }
}
