/*
 * Keeps an archive entry's metadata as strings and writes it to, or reads it from, a meta XML
 * document in which only OcrText is base64 encoded.
 */
using System.Xml.Linq;
using weldeRel.Ext;

namespace weldeRel.Data
{
    public class aldenoArchiveMeta
    {
        public string ServerID { get; set; }
        public string Name { get; set; }
        public string LastWriteTime { get; set; }
        public string Length { get; set; }
        public string OcrText { get; set; }

        /// <summary>
        /// OcrText starts empty rather than null, since ToXml always passes it to ConvertToBase64.
        /// </summary>
        public aldenoArchiveMeta() 
        {  
            OcrText = string.Empty; 
        }

        /// <summary>
        /// Expects all five children under the root, as ToXml writes them. OcrText is decoded back
        /// from base64, while the other values are copied as text, so Length and LastWriteTime stay
        /// unparsed strings.
        /// </summary>
        public aldenoArchiveMeta(string MetaXml)
        {
            XDocument doc = XDocument.Parse(MetaXml);
            ServerID = doc.Root.Element("ServerID").Value;
            Name = doc.Root.Element("Name").Value;
            LastWriteTime = doc.Root.Element("LastWriteTime").Value;
            Length = doc.Root.Element("Length").Value;
            OcrText = doc.Root.Element("OcrText").Value.ConvertFromBase64();
        }

        public string ToXml()
        {
            return new XDocument(new XElement("meta",
                        new XElement("ServerID", ServerID),
                        new XElement("Name", Name),
                        new XElement("LastWriteTime", LastWriteTime),
                        new XElement("Length", Length),
                        new XElement("OcrText", OcrText.ConvertToBase64())
                   )).ToString();
        }
    }


}
