using System;
using System.Xml.Linq;
using System.Runtime.Serialization;
using weldeRel.Ext;

namespace weldeRel.Classes.Data
{
    [DataContract(Namespace = "ServerTasks")]
    public class AldenoRecognitionFieldExpression
    {
        [DataMember]
        public String RegularExpression { get; set; }
        public AldenoRecognitionFieldExpression()
        {
            RegularExpression = String.Empty;
        }

        public AldenoRecognitionFieldExpression(String xml)
            : this()
        {
            FromXML(xml);
        }

        public AldenoRecognitionFieldExpression(XElement xml)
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
            XElement retVal = new XElement("AldenoRecognitionFieldExpression",
                new XElement("RegularExpression", new XCData(RegularExpression))
                );
            return retVal;
        }
        public void FromXML(String xml)
        {
            FromXML(XElement.Parse(xml));
        }
        public void FromXML(XElement xml)
        {
            XCData xm = xml.ElementOrDummy("RegularExpression").FirstNode as XCData;
            if (xm != null)
                RegularExpression = xm.Value;
        }
    }
}
