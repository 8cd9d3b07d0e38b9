using System;
using System.Collections.Generic;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data.Profiling;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// A profile (a named set of index attributes with default retention) as a list row or an
    /// editor's subject. Attributes mirror the profile's attribute list.
    /// </summary>
    public class AldenoProfileModel : ModelBase, IDocumentRetention
    {
        public AldenoProfileModel(AldenoProfile profile)
        {
            Profile = profile;
        }

        public AldenoProfile Profile
        {
            get { return _profile; }
            set
            {
                _profile = value;
                if (_profile.Attributes == null)
                    _profile.Attributes = new List<AldenoAttribute>();
                Attributes = _profile.Attributes.ConvertAll(a => new AldenoAttributeModel(a));
                Changed("Profile");
                Changed("Attributes");
            }
        }

        private AldenoProfile _profile;

        public List<AldenoAttributeModel> Attributes { get; private set; }

        public string Name
        {
            get { return Profile.DisplayName; }
            set
            {
                if (Profile.DisplayName != value)
                {
                    Profile.DisplayName = value;
                    Changed("Name");
                }
            }
        }

        public int RetentionDateYears
        {
            get { return Profile.RetentionDateYears; }
            set { Profile.RetentionDateYears = value; Changed("RetentionDateYears"); }
        }

        public int RetentionDateMonths
        {
            get { return Profile.RetentionDateMonths; }
            set { Profile.RetentionDateMonths = value; Changed("RetentionDateMonths"); }
        }

        public int RetentionDateDays
        {
            get { return Profile.RetentionDateDays; }
            set { Profile.RetentionDateDays = value; Changed("RetentionDateDays"); }
        }

        public SuggestedRetentionAction RetentionSuggestedAction
        {
            get { return Profile.RetentionSuggestedAction; }
            set { Profile.RetentionSuggestedAction = value; Changed("RetentionSuggestedAction"); }
        }

        public bool RetentionProtectDelete
        {
            get { return Profile.RetentionProtectDelete; }
            set { Profile.RetentionProtectDelete = value; Changed("RetentionProtectDelete"); }
        }

        public bool RetentionProtectModify
        {
            get { return Profile.RetentionProtectModify; }
            set { Profile.RetentionProtectModify = value; Changed("RetentionProtectModify"); }
        }

        /// <summary>
        /// A profile keeps a retention period for the items given it, not a date; this one is not
        /// stored.
        /// </summary>
        public DateTime RetentionDate { get; set; }

        public string RetentionDateString
        {
            get { return RetentionText.Date(RetentionDate); }
        }

        public string SuggestedActionString
        {
            get { return RetentionText.Action(RetentionSuggestedAction); }
        }

        public string ProtectDeleteString
        {
            get { return RetentionText.Flag(RetentionProtectDelete); }
        }

        public string ProtectModifyString
        {
            get { return RetentionText.Flag(RetentionProtectModify); }
        }

        /// <summary>
        /// The profile as export XML (its data contract); null when it cannot be written.
        /// </summary>
        public string ToXML()
        {
            try
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(AldenoProfile));
                using (var writer = new System.IO.StringWriter())
                {
                    using (var xml = System.Xml.XmlWriter.Create(writer, new System.Xml.XmlWriterSettings { Indent = true }))
                    {
                        serializer.WriteObject(xml, Profile);
                    }
                    return writer.ToString();
                }
            }
            catch (Exception ex)
            {
                weldeRel.Util.DebugLogger.WriteExceptionWithComments(ex, "Exporting a profile");
                return null;
            }
        }

        /// <summary>
        /// Reads a profile exported by ToXML as a new profile (not yet stored); returns
        /// string.Empty, or the reason the XML could not be read.
        /// </summary>
        public string ImportFromXML(string xml)
        {
            try
            {
                var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(AldenoProfile));
                using (var reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml)))
                {
                    var imported = (AldenoProfile)serializer.ReadObject(reader);
                    imported.ProfileID = -1;
                    Profile = imported;
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Deletes the profile on the server.
        /// </summary>
        public bool DeleteProfile()
        {
            return GuiServer.Call("AldenoProfileModel", c => c.DocDeleteProfile(Profile.ProfileID), false);
        }

        /// <summary>
        /// How many stored items use the profile.
        /// </summary>
        public long GetItemsWithProfileCount()
        {
            return GuiServer.Call("AldenoProfileModel", c => c.DocGetItemsWithProfileCount(Profile.ProfileID), 0L);
        }

        /// <summary>
        /// Adds the attribute once (by AttributeID).
        /// </summary>
        public void AddAttribute(AldenoAttributeModel attribute)
        {
            if (attribute == null || Attributes.Exists(a => a.AttributeID == attribute.AttributeID))
                return;
            Attributes.Add(attribute);
            Profile.Attributes.Add(attribute.Attribute);
            Changed("Attributes");
        }

        public void RemoveAttribute(AldenoAttributeModel attribute)
        {
            Attributes.RemoveAll(a => a.AttributeID == attribute.AttributeID);
            Profile.Attributes.RemoveAll(a => a.AttributeID == attribute.AttributeID);
            Changed("Attributes");
        }

        public void ClearAttributes()
        {
            Attributes.Clear();
            Profile.Attributes.Clear();
            Changed("Attributes");
        }

        /// <summary>
        /// Stores the profile; the server's copy (with its ProfileID for a new one) replaces it.
        /// False when it could not be stored.
        /// </summary>
        public bool SaveToServer()
        {
            AldenoProfile saved = GuiServer.Call("AldenoProfileModel", c => c.DocSaveProfile(Profile), null);
            if (saved == null)
                return false;
            Profile = saved;
            return true;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
