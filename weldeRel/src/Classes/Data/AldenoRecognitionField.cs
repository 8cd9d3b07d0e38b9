/*
 * Data contract for one recognition field, with an XML form that mirrors AldenoRecognition. It
 * holds a display name, Int64 ids for its recognition and two attributes, and lists of expressions
 * and delete strings. Constructors set every id to -1, DisplayName to empty and both lists to
 * empty before any FromXML call. ToXMLE writes DisplayName and wraps each child's own ToXMLE under
 * RegularExpressions and DeleteStrings. FromXML reads the same three elements back, handing each
 * child element to the matching type's XElement constructor.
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
    #region AldenoRecognitionField

    [DataContract(
        Name = "AldenoRecognitionField",
        Namespace = "ServerTasks")]
    public class AldenoRecognitionField
    {
        [DataMember]
        public Int64 Id { get; set; }

        [DataMember]
        public string DisplayName { get; set; }

        [DataMember]
        public Int64 RecognitionId { get; set; }

        [DataMember]
        public Int64 AttributeIdDrawer { get; set; }

        [DataMember]
        public Int64 AttributeIdFile { get; set; }

        [DataMember]
        public List<AldenoRecognitionFieldExpression> RegularExpressions { get; set; }

        [DataMember]
        public List<AldenoRecognitionFieldDeleteString> DeleteStrings { get; set; }

        public AldenoRecognitionField()
        {
            this.Id = -1;
            this.DisplayName = String.Empty;
            this.RecognitionId = -1;
            this.AttributeIdDrawer = -1;
            this.AttributeIdFile = -1;
            this.RegularExpressions = new List<AldenoRecognitionFieldExpression>();
            this.DeleteStrings = new List<AldenoRecognitionFieldDeleteString>();
        }

        public AldenoRecognitionField(string xml)
            : this()
        {
            this.FromXML(xml);
        }

        public AldenoRecognitionField(XElement xml)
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
            // Id, RecognitionId and the two attribute ids are not written, so FromXML cannot
            // restore them and they stay at -1 on a freshly built object.
            XElement xml = new XElement("AldenoRecognitionField",
                new XElement("DisplayName", this.DisplayName));

            // Both container elements are written even when their lists are empty, so the output
            // always has RegularExpressions and DeleteStrings children.
            XElement xRecognitionFieldExpressions = new XElement("RegularExpressions");
            foreach (AldenoRecognitionFieldExpression expression in this.RegularExpressions)
                xRecognitionFieldExpressions.Add(expression.ToXMLE());
            xml.Add(xRecognitionFieldExpressions);

            XElement xRecognitionFieldDeleteStrings = new XElement("DeleteStrings");
            foreach (AldenoRecognitionFieldDeleteString deleteString in this.DeleteStrings)
                xRecognitionFieldDeleteStrings.Add(deleteString.ToXMLE());
            xml.Add(xRecognitionFieldDeleteStrings);

            return xml;
        }

        public void FromXML(string xml)
        {
            this.FromXML(XElement.Parse(xml));
        }

        /// <summary>
        /// Unlike AldenoRecognition.FromXML, each lookup goes through ElementOrDummy rather than
        /// Element, so a missing element is not dereferenced directly. Loaded items are appended to
        /// any existing entries.
        /// </summary>
        public void FromXML(XElement xml)
        {
            this.DisplayName = xml.ElementOrDummy("DisplayName").Value;

            // Elements() takes every child regardless of its name, so each child of
            // RegularExpressions is parsed as an expression, in document order.
            foreach (XElement expression in xml.ElementOrDummy("RegularExpressions").Elements())
                this.RegularExpressions.Add(new AldenoRecognitionFieldExpression(expression));

            // Same pattern as the expressions: any child element of DeleteStrings becomes an
            // AldenoRecognitionFieldDeleteString, kept in document order.
            foreach (XElement deleteString in xml.ElementOrDummy("DeleteStrings").Elements())
                this.DeleteStrings.Add(new AldenoRecognitionFieldDeleteString(deleteString));
        }
    }
    #endregion
}
