/*
 * Describes a profile: a named set of attributes attached to a document, plus retention settings
 * kept in a small XML string. The retention properties have no fields of their own. Each getter
 * parses XmlInfo and reads one child element, and each setter parses it, adds or updates that
 * element and writes the whole XML back. XmlInfo that is null or not well-formed is treated as an
 * empty XInfo element, so reads return the defaults and the next write replaces it. Clone builds
 * new attribute objects so the copy's list can be changed on its own.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Runtime.Serialization;
using weldeRel.Ext;
using weldeRel.Commands;
using System.Windows;
using System.Windows.Controls;

namespace weldeRel.Data.Profiling
{
    /// <summary>
    /// An AldenoProfile is an extended set of attributes to be associated with a document.
    /// </summary>
    [Serializable]
    [DataContract(Name = "AldenoProfile", Namespace = "ServerTasks")]
    public class AldenoProfile
    {
        #region DataMembers

        [DataMember]
        public Int64 ProfileID { get; set; }
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public string XmlInfo { get; set; }
        [DataMember]
        public List<AldenoAttribute> Attributes
        {
            get { return _attributes; }
            set { _attributes = value; }
        }
        [DataMember]
        public Int64 DocID { get; set; }
        #endregion DataMembers

        #region XInfo Properties

        /// <summary>
        /// Every read parses XmlInfo again, so frequent access costs a parse each time.
        /// </summary>
        public int RetentionDateYears
        {
            get { return GetIntXInfo("RetentionDateYears", 0); }
            set { SetIntXInfo("RetentionDateYears", value); }
        }
        public int RetentionDateMonths
        {
            get { return GetIntXInfo("RetentionDateMonths", 0); }
            set { SetIntXInfo("RetentionDateMonths", value); }
        }
        public int RetentionDateDays
        {
            get { return GetIntXInfo("RetentionDateDays", 0); }
            set { SetIntXInfo("RetentionDateDays", value); }
        }
        public int RetentionActionInt
        {
            get { return GetIntXInfo("RetentionActionInt", 0); }
            set { SetIntXInfo("RetentionActionInt", value); }
        }
        public bool RetentionProtectDelete
        {
            get { return GetBoolXInfo("RetentionProtectDelete", false); }
            set { SetBoolXInfo("RetentionProtectDelete", value); }
        }
        public bool RetentionProtectModify
        {
            get { return GetBoolXInfo("RetentionProtectModify", false); }
            set { SetBoolXInfo("RetentionProtectModify", value); }
        }
        /// <summary>
        /// Stored as its integer value under RetentionActionInt, so an unset value reads as the
        /// enum member equal to 0.
        /// </summary>
        public SuggestedRetentionAction RetentionSuggestedAction
        {
            get { return (SuggestedRetentionAction)RetentionActionInt; }
            set { RetentionActionInt = (int)value; }
        }

        #endregion XInfo Properties

        [DataMember]
        private List<AldenoAttribute> _attributes = new List<AldenoAttribute>();

        #region Initializers

        /// <summary>
        /// XmlInfo stays null, and the retention getters still work because a failed parse falls
        /// back to an empty XInfo.
        /// </summary>
        public AldenoProfile()
        {
            ProfileID = -1;
            DisplayName = string.Empty;
        }

        #endregion Initializers

        #region Public Methods

        /// <summary>
        /// DisplayName, DocID, ProfileID and XmlInfo are copied. Each attribute is rebuilt field by
        /// field, so adding to or removing from the clone's list does not affect the original.
        /// </summary>
        public AldenoProfile Clone()
        {
            var val = new AldenoProfile()
            {
                DisplayName = this.DisplayName,
                DocID = this.DocID,
                ProfileID = this.ProfileID,
                XmlInfo = this.XmlInfo
            };
            val.Attributes = new List<AldenoAttribute>();

            foreach (AldenoAttribute att in this.Attributes)
            {
                val.Attributes.Add(new AldenoAttribute()
                {
                    AttributeID = att.AttributeID,
                    DisplayName = att.DisplayName,
                    OrderValue = att.OrderValue,
                    Required = att.Required,
                    Type = att.Type,
                    TypeInt = att.TypeInt,
                    Value = att.Value,
                    MaxDecimal = att.MaxDecimal,
                    Constraint = att.Constraint,
                    ShowHiddenText = att.ShowHiddenText,
                    IsCurrency = att.IsCurrency,
                    IsPercentage = att.IsPercentage,
                    Data = att.Data,
                    Language = att.Language
                });
            }
            return val;
        }

        public override string ToString()
        {
            return DisplayName;
        }

        #endregion Public Methods

        #region Private Methods

        private bool GetBoolXInfo(string key, bool defaultValue)
        {
            bool result = defaultValue;
            // If the key is present but its text is not a boolean, TryParse sets result to false
            // rather than to defaultValue. With the false defaults used here, both give the same
            // answer.
            bool.TryParse(GetFromXInfo(key, defaultValue.ToString()), out result);
            return result;
        }
        private void SetBoolXInfo(string key, bool value)
        {
            SaveToXInfo(key, value.ToString());
        }
        private int GetIntXInfo(string key, int defaultValue)
        {
            int result = defaultValue;
            // If the key is present but its text is not an integer, TryParse sets result to 0
            // rather than to defaultValue.
            int.TryParse(GetFromXInfo(key, defaultValue.ToString()), out result);
            return result;
        }
        private void SetIntXInfo(string key, int value)
        {
            SaveToXInfo(key, value.ToString());
        }
        private Int64 GetLongXInfo(string key, Int64 defaultValue)
        {
            Int64 result = defaultValue;
            Int64.TryParse(GetFromXInfo(key, defaultValue.ToString()), out result);
            return result;
        }
        private void SetLongXInfo(string key, Int64 value)
        {
            SaveToXInfo(key, value.ToString());
        }
        private string GetFromXInfo(string key, string defaultValue)
        {
            XElement xInfo = new XElement("XInfo");
            try
            {
                // A null XmlInfo or malformed XML throws inside the try and leaves the empty XInfo
                // in place. The root name is not checked.
                xInfo = XElement.Parse(XmlInfo);
            }
            catch (Exception)
            {
            }
            // Only direct children of the root are searched, so keys must be top-level elements.
            XElement node = xInfo.Element(key);
            if (node != null)
            {
                return node.Value;
            }
            return defaultValue;
        }
        private void SaveToXInfo(string key, string value)
        {
            XElement xInfo = new XElement("XInfo");
            try
            {
                // If XmlInfo cannot be parsed, the write starts from an empty XInfo, and any
                // earlier text in XmlInfo is replaced.
                xInfo = XElement.Parse(XmlInfo);
            }
            catch (Exception)
            {
            }
            XElement node = xInfo.Element(key);
            if (node == null)
            {
                node = new XElement(key, value);
                xInfo.Add(node);
            }
            else
            {
                node.Value = value;
            }
            // For example, with XmlInfo null, setting RetentionDateYears to 7 leaves XmlInfo as an
            // XInfo element with one child, RetentionDateYears, holding 7.
            XmlInfo = xInfo.ToString();
        }

        #endregion Private Methods
    }
}
