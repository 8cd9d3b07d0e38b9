/*
 * Chooses icons for melrera list rows, which are either real documents or message rows flagged by
 * a MelreRaMessageType. ImageUri is recomputed from Doc and the stored message type on each read,
 * and assignments are ignored. Unlike ImageNameDoc, no folder icons or folder-first ordering
 * apply, and rows sort by name alone.
 */
using System;
using System.IO;
using weldeRel.Data;
using weldeRel.Settings;

namespace weldeRel.GUI
{
    /// <summary>
    /// Icon choice for melrera entries, where placeholder entries carry a message type
    /// instead of being a real file.
    /// </summary>
    public class MelreRaImageNameDoc : ImageName
    {
        public AldenoDoc Doc { get; set; }

        public override string ImageUri
        {
            get
            {
                return GenerateDocImageUri(Doc);
            }
            set { }
        }

        /// <summary>
        /// Set once by the constructor; None means the row shows a normal document icon, and any
        /// other value selects a message icon.
        /// </summary>
        private MelreRaMessageType messageType;

        public MelreRaImageNameDoc(AldenoDoc doc, MelreRaMessageType messageType)
        {
            this.Doc = doc;
            this.Name = doc.DisplayName;
            this.messageType = messageType;
        }


        public string GenerateDocImageUri(AldenoDoc doc)
        {
            String MediumPath = "/weldeRel;component/GUI/Client/Resource/";
            string extension = Path.GetExtension(doc.DisplayName).ToLower();


            // Return an image for a normal doc type
            if (messageType == MelreRaMessageType.None)
            {
                if (FileTypeImages.ContainsKey(extension))
                {
                    return MediumPath + FileTypeImages[extension];
                }
                else
                {
                    return MediumPath + "page_white.png";
                }
            }
            // Return special message images for the virtual docs
            else
            {
                // Loading shows refresh.png and Warning and Error share the warning icon, while
                // Instructions and any other value return null, leaving the row without an icon.
                switch (messageType)
                {
                    case MelreRaMessageType.Loading:
                        return MediumPath + "refresh.png";
                    case MelreRaMessageType.Instructions:
                        return null;
                    case MelreRaMessageType.Warning:
                    case MelreRaMessageType.Error:
                        return MediumPath + "warning16x16.png";
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Non-MelreRaImageNameDoc arguments give -1; otherwise rows compare by Name only.
        /// </summary>
        public override int CompareTo(object obj)
        {
            MelreRaImageNameDoc that = obj as MelreRaImageNameDoc;
            if (that == null)
            {
                return -1;
            }

            return this.Name.CompareTo(that.Name);
        }
    }
}
