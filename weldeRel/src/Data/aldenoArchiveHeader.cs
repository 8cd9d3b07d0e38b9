/*
 * Converts an archive header's key version and hash to and from a small XML document rooted at
 * header.
 */
using System;
using System.Xml.Linq;

namespace weldeRel.Data
{
    public class aldenoArchiveHeader
    {
        public int KeyVersion { get; set; }
        public string CryptHash { get; set; }

        public aldenoArchiveHeader(int kver)
        {
            KeyVersion = kver;
        }
        public aldenoArchiveHeader()
        {
        }
        /// <summary>
        /// Reads the two child elements under whatever root the XML has. A missing element, or a
        /// KeyVersion that is not an int, makes this constructor throw.
        /// </summary>
        public aldenoArchiveHeader(string theXml)
        {
            XDocument doc = XDocument.Parse(theXml);
            KeyVersion = Int32.Parse(doc.Root.Element("KeyVersion").Value);
            CryptHash = doc.Root.Element("CryptHash").Value;
        }
        public string ToXml()
        {
            return new XDocument(new XElement("header", 
                        new XElement("KeyVersion", KeyVersion),
                        new XElement("CryptHash", CryptHash)
                   )).ToString();
        }
    }

}
