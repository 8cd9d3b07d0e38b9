using System;
using System.Xml.Linq;
using weldeRel.Classes;

namespace weldeRel.GUI
{
    /// <summary>
    /// An alert on a document: at Date the recipients get the message. A template alert (kept in
    /// a workflow action or folder template) has no date yet, only the time from when it is
    /// applied (DateDifferenceTicks). The title, message and workflow settings live in the
    /// alert's PropertiesXML.
    /// </summary>
    public class AldenoAlertModel : ModelBase
    {
        private readonly XmlProperties _properties;

        public AldenoAlertModel()
            : this(new AldenoAlert())
        {
        }

        public AldenoAlertModel(AldenoAlert alert)
        {
            Alert = alert;
            _properties = new XmlProperties(alert.PropertiesXML, "Properties");
        }

        public AldenoAlert Alert { get; private set; }

        public long Id => Alert.Id;

        public long DocID
        {
            get { return Alert.DocID; }
            set { Alert.DocID = value; }
        }

        public DateTime Date
        {
            get { return Alert.Date; }
            set { Alert.Date = value; Changed("Date"); }
        }

        public bool IsFinished
        {
            get { return Alert.IsFinished; }
            set { Alert.IsFinished = value; Changed("IsFinished"); }
        }

        public string Title
        {
            get { return _properties.Get("Title", string.Empty); }
            set { _properties.Set("Title", value); Changed("Title"); }
        }

        public bool IsTemplateAlert
        {
            get { return _properties.GetBool("IsTemplateAlert", false); }
            set { _properties.Set("IsTemplateAlert", value); }
        }

        public long DateDifferenceTicks
        {
            get { return _properties.GetLong("DateDifferenceTicks", 0); }
            set { _properties.Set("DateDifferenceTicks", value); }
        }

        /// <summary>
        /// The message and its recipients (Message and Recipients elements) the alert sends; null
        /// when none was set.
        /// </summary>
        public XElement MessageAndRecipientsXml
        {
            get { return _properties.Get("MessageAndRecipientsXml", null) == null ? null : _properties.GetElement("MessageAndRecipientsXml"); }
            set { _properties.SetElement("MessageAndRecipientsXml", value); }
        }

        public long WorkflowId
        {
            get { return _properties.GetLong("WorkflowId", -1); }
            set { _properties.Set("WorkflowId", value); }
        }

        public long WorkflowAssignUserId
        {
            get { return _properties.GetLong("WorkflowAssignUserId", -1); }
            set { _properties.Set("WorkflowAssignUserId", value); }
        }

        /// <summary>
        /// Stores the alert; a new one gets its Id from the server.
        /// </summary>
        public void Save()
        {
            Alert.PropertiesXML = _properties.ToString();
            AldenoAlert saved = GuiServer.Call("AldenoAlertModel", c => c.SaveAlert(Alert), null);
            if (saved != null)
            {
                Alert.Id = saved.Id;
                Changed("Id");
            }
        }

        public void Delete()
        {
            if (Id > 0)
                GuiServer.Call("AldenoAlertModel", c => c.DeleteAlert(Id));
        }

        /// <summary>
        /// The alert as kept in a template: its settings and, for a dated alert, the date.
        /// </summary>
        public XElement ToXml()
        {
            return new XElement("Alert",
                new XElement("Date", Date.ToString("o")),
                XElement.Parse(_properties.ToString()));
        }

        public static AldenoAlertModel CreateFromXml(XElement el)
        {
            var alert = new AldenoAlert();
            DateTime date;
            if (DateTime.TryParse((string)el.Element("Date"), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out date))
                alert.Date = date;
            XElement props = el.Element("Properties");
            alert.PropertiesXML = props != null ? props.ToString() : string.Empty;
            return new AldenoAlertModel(alert);
        }
    }
}
