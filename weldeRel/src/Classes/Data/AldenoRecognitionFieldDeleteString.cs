using System;
using System.Xml.Linq;
using System.Runtime.Serialization;
using weldeRel.Ext;

namespace weldeRel.Classes.Data
{
    [DataContract(Namespace = "ServerTasks")]
    public class AldenoRecognitionFieldDeleteString
    {
        [DataMember]
        public String DeleteString { get; set; }
        [DataMember]
        public Int32 Count { get; set; }

        public AldenoRecognitionFieldDeleteString()
        {
            DeleteString = string.Empty;
            Count = 0;
        }

        public AldenoRecognitionFieldDeleteString(String xml)
            : this()
        {
            FromXML(xml);
        }

        public AldenoRecognitionFieldDeleteString(XElement xml)
            : this()
        {
            FromXML(xml);
        }

        public String ToXML()
        {
            return ToXMLE().ToString();
        }
        public XElement ToXMLE()
        {
            XElement retVal = new XElement("AldenoRecognitionFieldDeleteString",
                new XElement("Count", Count),
                new XElement("DeleteString", new XCData(DeleteString)));
            return retVal;
        }
        public void FromXML(XElement xml)
        {
            Int32 cnt;
            Int32.TryParse(xml.ElementOrDummy("Count").Value, out cnt);
            Count = cnt;
            XCData xm = xml.ElementOrDummy("DeleteString").FirstNode as XCData;
            if (xm != null)
                DeleteString = xm.Value;
        }
        public void FromXML(String xml)
        {
            FromXML(XElement.Parse(xml));
        }
    }
}
