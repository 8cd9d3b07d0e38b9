/*
 * Base display item that pairs an icon URI with a name and is ordered by name through IComparable.
 * The static FileTypeImages table maps a lowercase file extension, dot included, to an icon file
 * name. Subclasses prefix that file name with a resource path to build a full URI, and fall back
 * to their own defaults when an extension is missing.
 */
using System;
using System.Collections.Generic;

namespace weldeRel.GUI
{
    public class ImageName : IComparable
    {
        /// <summary>
        /// Keys are matched with the default case-sensitive comparer, so lookups must pass a
        /// lowercased extension such as ".pdf"; several extensions share one icon.
        /// </summary>
        public static Dictionary<String, String> FileTypeImages = new Dictionary<string, string>
            {
                {".pdf", "page_white_acrobat.png"},
                {".doc", "page_white_word.png"},
                {".docx", "page_white_word.png"},
                {".xls", "page_white_excel.png"},
                {".xlsx", "page_white_excel.png"},
                {".csv", "page_white_excel.png"},
                {".ppt", "page_white_powerpoint.png"},
                {".pptx", "page_white_powerpoint.png"},
                {".msg", "page_white_outlook.png"},
                {".txt", "page_white_text.png"},
                {".jpg", "picture.png"},
                {".gif", "picture.png"},
                {".png", "picture.png"},
                {".tiff", "picture.png"},
                {".tif", "picture.png"},
                {".bmp", "picture.png"},
                {".zip", "page_white_compressed.png"},
                {".rar", "page_white_compressed.png"},
                {".ini", "page_white_gear.png"},
                {".exe", "page_white_lightning.png"},
                {".qba", "qb_icon.png"},
                {".qbb", "qb_icon.png"},
                {".qbm", "qb_icon.png"},
                {".qbw", "qb_icon.png"},
                {".qbx", "qb_icon.png"},
                {".qby", "qb_icon.png"}
            };

        public virtual string ImageUri { get; set; }
        public virtual String Name { get; set; }
        public virtual String ImageToolTip { get; set; }

        public ImageName() { }

        public ImageName(String image, String name)
        {
            this.ImageUri = image;
            this.Name = name;
        }

        /// <summary>
        /// Returns -1 for null or any non-ImageName, otherwise the culture-aware string comparison
        /// of the two names.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (!(obj is ImageName))
            {
                return -1;
            }
            ImageName that = obj as ImageName;
            return this.Name.CompareTo(that.Name);
        }
    }
}
