/*
 * A serializable system message with an id, a type, a text value and a user id. Only Value can go
 * to and from a small XML form: ToXML writes it, and FromXML (also run by the string constructor)
 * reads it back. Equality compares MessageID alone.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Xml.Linq;
using weldeRel.Commands;
using weldeRel.Ext;

namespace weldeRel.Classes
{
    [DataContract(Name = "AldenoDirectory", Namespace = "ServerTasks")]
    public class AldenoSystemMessage
    {
        [DataMember]
        public Int64 MessageID { get; set; }
        [DataMember]
        public SystemMessageType MessageType { get; set; }
        [DataMember]
        public string Value { get; set; }
        [DataMember]
        public Int64 UserId { get; set; }

        #region Initializers

        public AldenoSystemMessage()
        {
            MessageID = -1;
            MessageType = SystemMessageType.None;
            Value = string.Empty;
            UserId = -1;
        }

        /// <summary>
        /// this() sets the defaults first, so every field except Value keeps its default after
        /// parsing.
        /// </summary>
        public AldenoSystemMessage(string xml) : this()
        {
            FromXML(xml);
        }

        #endregion Initializers

        #region Public Methods

        /// <summary>
        /// Only Value is written, so the id, type and user id are lost in a ToXML and FromXML round
        /// trip.
        /// </summary>
        public string ToXML()
        {
            return new XElement("AldenoSystemMessage",
                                new XElement("Value", Value)
                                ).ToString();
        }
        public void FromXML(string xml)
        {
            // A null or empty string leaves the current Value unchanged. Text that is not
            // well-formed XML makes XElement.Parse throw.
            if (!string.IsNullOrEmpty(xml))
            {
                XElement xel = XElement.Parse(xml);
                this.Value = xel.ElementOrDummy("Value").Value;
            }
        }

        /// <summary>
        /// Two messages with the same MessageID are equal even if their other fields differ. Two
        /// unsaved messages, both at -1, compare equal.
        /// </summary>
        public override bool Equals(object obj)
		{
			if (!(obj is AldenoSystemMessage))
				return false;
			return (obj as AldenoSystemMessage).MessageID == this.MessageID;
		}

        #endregion Public Methods
    }
}
