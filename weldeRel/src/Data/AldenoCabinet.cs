using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.Commands;

namespace weldeRel.Data
{
    /// <summary>
    /// A cabinet: the top of a tree of drawers, folders and files. CabinetID -1 is a cabinet not
    /// yet saved (or none chosen); 0 stands for all cabinets.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoCabinet", Namespace = "ServerTasks")]
    public class AldenoCabinet
    {
        public AldenoCabinet()
        {
            CabinetID = -1;
            Name = string.Empty;
        }

        public AldenoCabinet(long cabinetID, string name)
        {
            CabinetID = cabinetID;
            Name = name;
        }

        /// <summary>
        /// Reads a cabinet written by toXml. Text that is not such XML gives a cabinet with
        /// CabinetID -1.
        /// </summary>
        public AldenoCabinet(string xml)
            : this()
        {
            try
            {
                XElement el = XElement.Parse(xml);
                XElement id = el.Element("CabinetID");
                XElement name = el.Element("Name");
                if (id != null)
                {
                    CabinetID = long.Parse(id.Value);
                }
                if (name != null)
                {
                    Name = name.Value;
                }
            }
            catch (Exception)
            {
                CabinetID = -1;
            }
        }

        [DataMember]
        public long CabinetID { get; set; }

        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// The server folder holding the cabinet's files.
        /// </summary>
        [DataMember]
        public string Path { get; set; }

        [DataMember]
        public bool HasChildren { get; set; }

        /// <summary>
        /// Whether files stored in this cabinet are queued for OCR.
        /// </summary>
        [DataMember]
        public bool OCRFiles { get; set; }

        /// <summary>
        /// The permissions of the current user on this cabinet.
        /// </summary>
        [DataMember]
        public AldenoCabinetPermissions Permissions { get; set; }

        [DataMember]
        public DateTime DateDeleted { get; set; }

        [DataMember]
        public long DeletedByUserID { get; set; }

        [DataMember]
        public int RetentionDateYears { get; set; }

        [DataMember]
        public int RetentionDateMonths { get; set; }

        [DataMember]
        public int RetentionDateDays { get; set; }

        [DataMember]
        public SuggestedRetentionAction RetentionSuggestedAction { get; set; }

        [DataMember]
        public bool RetentionProtectDelete { get; set; }

        [DataMember]
        public bool RetentionProtectModify { get; set; }

        /// <summary>
        /// Users with only the open right may still edit the profiles of the cabinet's items.
        /// </summary>
        [DataMember]
        public bool OpenCanEditProfiles { get; set; }

        /// <summary>
        /// The cabinet as the XML the user settings keep (CabinetID and Name).
        /// </summary>
        public string toXml()
        {
            return new XElement("Cabinet",
                new XElement("CabinetID", CabinetID),
                new XElement("Name", Name ?? string.Empty)).ToString(SaveOptions.DisableFormatting);
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
