/*
 * Supplies icons and sort order for document-tree items that wrap an AldenoDoc. ImageUri is
 * recomputed from Doc on every read and assignments are discarded, so the icon follows the
 * document's current type, its child state and the user's gray-folder setting. Files get an icon
 * by extension, directories and drawers get a folder or drawer icon with a gray variant, and
 * sorting places directories ahead of everything else.
 */
using System;
using System.IO;
using weldeRel.Data;
using weldeRel.Settings;

namespace weldeRel.GUI
{
    public class ImageNameDoc : ImageName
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
    
        public ImageNameDoc(AldenoDoc doc)
        {
            this.Doc = doc;
            this.Name = doc.DisplayName;
        }

        /// <summary>
        /// Looks up the extension exactly as given; unlike GenerateDocImageUri it returns null
        /// instead of a generic page icon when the extension is unknown, so ".PDF" or "pdf" both
        /// miss.
        /// </summary>
        public static string GetDocImageUrl(string fileExtension)
        {
            String MediumPath = "/weldeRel;component/GUI/Client/Resource/";

            if (FileTypeImages.ContainsKey(fileExtension))
            {
                return MediumPath + FileTypeImages[fileExtension];
            }
            else
            {
                return null;
            }
        }

        public static string GenerateDocImageUri(AldenoDoc doc)
        {
            String MediumPath = "/weldeRel;component/GUI/Client/Resource/";

            switch (doc.DocType)
            {
                case DocType.File:
                    // Lowercasing lets "Report.PDF" match the ".pdf" key; a name without an
                    // extension yields "", which is not in the table and falls through to
                    // page_white.png.
                    String extension = Path.GetExtension(doc.DisplayName).ToLower();
                    if (FileTypeImages.ContainsKey(extension))
                    {
                        return MediumPath + FileTypeImages[extension];
                    }
                    else
                    {
                        return MediumPath + "page_white.png";
                    }
                case DocType.Directory:
                    // The gray icon appears only when the folder has no children and the user
                    // setting asks for it; if either condition is false, the normal folder icon is
                    // used.
                    if (!((AldenoDirectory)doc).HasChildren && UserSettings.Instance.ShowGrayFolders)
                    {
                        return MediumPath + "folder_gray.png";
                    }
                    return MediumPath + "folder.png";
                case DocType.Drawer:
                    // Drawers are also cast to AldenoDirectory, so a drawer doc that is not one
                    // throws here.
                    if (!((AldenoDirectory)doc).HasChildren && UserSettings.Instance.ShowGrayFolders)
                    {
                        return MediumPath + "drawer_gray.png";
                    }
                    return MediumPath + "drawer.png";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Directories sort before all other docs, including drawers and files, and each group
        /// orders by Name; e.g. [b.txt, Zeta dir, a.pdf] sorts to [Zeta dir, a.pdf, b.txt].
        /// Non-ImageNameDoc arguments give -1.
        /// </summary>
        public override int CompareTo(object obj)
        {
            ImageNameDoc that = obj as ImageNameDoc;
            if (that == null)
            {
                return -1;
            }

            if (this.Doc.DocType == DocType.Directory)
            {
                if (that.Doc.DocType == DocType.Directory)
                {
                    return this.Name.CompareTo(that.Name);
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                if (that.Doc.DocType == DocType.Directory)
                {
                    return 1;
                }
                else
                {
                    return this.Name.CompareTo(that.Name);
                }
            }
        }
    }
}
