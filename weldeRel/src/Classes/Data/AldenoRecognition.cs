/*
 * Data contract for a recognition definition: a display name, two Int64 profile ids and a list of
 * fields, plus a hand-written XML form. The default constructor sets the ids to -1, DisplayName to
 * empty and Fields to an empty list. The string and XElement constructors run it first and then
 * FromXML. ToXMLE nests each field's own ToXMLE under Fields. FromXML rebuilds the fields through
 * AldenoRecognitionField's XElement constructor.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Linq;
using weldeRel.Ext;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace weldeRel.Classes.Data
{
    #region AldenoRecognition

    [DataContract(
        Name = "AldenoRecognition",
        Namespace = "ServerTasks")]
    public class AldenoRecognition
    {
        [DataMember]
        public Int64 Id { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public Int64 ProfileIdDrawer { get; set; }

        [DataMember]
        public Int64 ProfileIdFile { get; set; }

        [DataMember]
        public List<AldenoRecognitionField> Fields { get; set; }

        public AldenoRecognition()
        {
            this.Id = -1;
            this.DisplayName = String.Empty;
            this.ProfileIdDrawer = -1;
            this.ProfileIdFile = -1;
            this.Fields = new List<AldenoRecognitionField>();
        }

        public AldenoRecognition(string xml)
            : this()
        {
            this.FromXML(xml);
        }

        public AldenoRecognition(XElement xml)
            : this()
        {
            this.FromXML(xml);
        }

        public string ToXML()
        {
            return this.ToXMLE().ToString();
        }

        public XElement ToXMLE()
        {
            // Only DisplayName and Fields go into the XML; Id and both profile ids are not
            // written, so an object rebuilt from this XML keeps the constructor's -1 values.
            XElement xml = new XElement("AldenoRecognition",
                new XElement("DisplayName", this.DisplayName));

            XElement xRecognitionFields = new XElement("Fields");
            foreach (AldenoRecognitionField field in this.Fields)
                xRecognitionFields.Add(field.ToXMLE());
            xml.Add(xRecognitionFields);

            return xml;
        }

        public void FromXML(string xml)
        {
            this.FromXML(XElement.Parse(xml));
        }

        public void FromXML(XElement xml)
        {
            // DisplayName must be present: Element returns null when it is missing, and reading
            // Value then throws.
            this.DisplayName = xml.Element("DisplayName").Value;

            XElement xRecognitionFields = xml.Element("Fields");
            // A missing Fields element leaves the list as it was; found fields are appended, so
            // calling FromXML on an already filled object keeps its earlier entries.
            if (xRecognitionFields != null)
                foreach (XElement field in xRecognitionFields.Elements())
                    this.Fields.Add(new AldenoRecognitionField(field));
        }
    }

    #endregion
}
