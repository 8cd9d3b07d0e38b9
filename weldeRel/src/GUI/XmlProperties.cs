using System;
using System.Xml.Linq;

namespace weldeRel.GUI
{
    /// <summary>
    /// The settings a workflow item keeps in its PropertiesXml: one child element per value under
    /// a root element. Missing or unreadable values read as the given default.
    /// </summary>
    internal class XmlProperties
    {
        private XElement _root;

        public XmlProperties(string xml, string rootName)
        {
            try
            {
                _root = string.IsNullOrWhiteSpace(xml) ? new XElement(rootName) : XElement.Parse(xml);
            }
            catch (Exception)
            {
                _root = new XElement(rootName);
            }
        }

        public string Get(string name, string def)
        {
            XElement e = _root.Element(name);
            return e != null ? e.Value : def;
        }

        public long GetLong(string name, long def)
        {
            long v;
            return long.TryParse(Get(name, null), out v) ? v : def;
        }

        public int GetInt(string name, int def)
        {
            int v;
            return int.TryParse(Get(name, null), out v) ? v : def;
        }

        public double GetDouble(string name, double def)
        {
            double v;
            return double.TryParse(Get(name, null), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) ? v : def;
        }

        public bool GetBool(string name, bool def)
        {
            bool v;
            return bool.TryParse(Get(name, null), out v) ? v : def;
        }

        public DateTime GetDate(string name, DateTime def)
        {
            DateTime v;
            return DateTime.TryParse(Get(name, null), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out v) ? v : def;
        }

        public T GetEnum<T>(string name, T def) where T : struct
        {
            T v;
            return Enum.TryParse(Get(name, null), out v) ? v : def;
        }

        public XElement GetElement(string name)
        {
            XElement e = _root.Element(name);
            if (e == null)
            {
                e = new XElement(name);
                _root.Add(e);
            }
            return e;
        }

        public void Set(string name, object value)
        {
            string text;
            if (value is DateTime)
                text = ((DateTime)value).ToString("o");
            else if (value is double)
                text = ((double)value).ToString(System.Globalization.CultureInfo.InvariantCulture);
            else
                text = value == null ? string.Empty : value.ToString();
            _root.SetElementValue(name, text);
        }

        public void SetElement(string name, XElement content)
        {
            XElement e = GetElement(name);
            e.RemoveAll();
            if (content != null)
                e.Add(content.Nodes());
        }

        public override string ToString()
        {
            return _root.ToString(SaveOptions.DisableFormatting);
        }
    }
}
