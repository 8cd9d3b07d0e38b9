/*
 * Describes one attribute value with its display settings, serialised as a data contract in the
 * ServerTasks namespace.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Data.Profiling
{
    [DataContract(Name = "AldenoAttribute", Namespace = "ServerTasks")]
    public class AldenoAttribute
    {
        [DataMember]
        public string DisplayName { get; set; }
        [DataMember]
        public long AttributeID { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public bool Required { get; set; }
        [DataMember]
        public string MaxDecimal { get; set; }
        [DataMember]
        public int Constraint { get; set; }
        [DataMember]
        public bool ShowHiddenText { get; set; }
        [DataMember]
        public string IsCurrency { get; set; }
        [DataMember]
        public string IsPercentage { get; set; }
        [DataMember]
        public AldenoAttributeType Type { get; set; }
        [DataMember]
        public int OrderValue { get; set; }
        [DataMember]
        public string Data { get; set; }
        [DataMember]
        public string Language { get; set; }

        /// <summary>
        /// Integer view of Type that isn't a data member; the setter casts without checking, so a
        /// number matching no AldenoAttributeType member is stored as is.
        /// </summary>
        public int TypeInt
        {
            get
            {
                return (int)Type;
            }
            set
            {
                Type = (AldenoAttributeType)value;
            }
        }

        /// <summary>
        /// Defaults: AttributeID -1, Type Text, Language en-US, and empty strings rather than null
        /// for the text fields.
        /// </summary>
        public AldenoAttribute()
        {
            DisplayName = string.Empty;
            AttributeID = -1;
            Required = false;
            Value = string.Empty;
            Type = AldenoAttributeType.Text;
            OrderValue = 0;
            Data = string.Empty;
            ShowHiddenText = false;
            MaxDecimal = "";
            Constraint = 0;
            IsCurrency = "";
            IsPercentage = "";
            Language = "en-US";
        }

        /// <summary>
        /// Runs the default constructor first, then overrides only the ID and value.
        /// </summary>
        public AldenoAttribute(long attribID, string value)
            : this()
        {
            AttributeID = attribID;
            Value = value;
        }

        /// <summary>
        /// Example: DisplayName "Amount" with Type Text gives "Amount (Text)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} ({1})", DisplayName, Type.ToString());
        }
    }
}
