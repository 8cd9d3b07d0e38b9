using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.Commands;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// A message from the server to the user (new version, retention, workflow, alert ...).
    /// </summary>
    public class AldenoSystemMessageModel : ModelBase
    {
        public AldenoSystemMessageModel(AldenoSystemMessage message)
        {
            Message = message;
        }

        public AldenoSystemMessage Message { get; private set; }

        public long MessageID => Message.MessageID;

        public SystemMessageType MessageType => Message.MessageType;

        public string Value => Message.Value;

        /// <summary>
        /// A message the server makes up when asked (it has no stored id), so there is nothing to
        /// delete.
        /// </summary>
        public bool IsRealtimeMessage()
        {
            return MessageID <= 0;
        }

        public bool IsRetentionMessage()
        {
            return MessageType == SystemMessageType.RetentionItems || MessageType == SystemMessageType.RetainedDocRemoved;
        }

        /// <summary>
        /// The document an alert message is about: its DocID element, or the value itself.
        /// </summary>
        public long GetAlertDocId()
        {
            long docId;
            try
            {
                XElement x = XElement.Parse(Value ?? string.Empty);
                XElement id = x.Name == "DocID" ? x : x.Element("DocID");
                if (id != null && long.TryParse(id.Value, out docId))
                    return docId;
            }
            catch (System.Xml.XmlException)
            {
            }
            return long.TryParse(Value, out docId) ? docId : -1;
        }

        public void DeleteOnServer()
        {
            if (!IsRealtimeMessage())
                GuiServer.Call("AldenoSystemMessageModel", c => c.UserDeleteSystemMessage(MessageID));
        }
    }
}
