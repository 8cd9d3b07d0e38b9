/*
 * Sort key for status icons: equal URIs compare as 0; otherwise this image sorts after one whose
 * URI contains "out" and before any other, and non-StatusImage arguments give -1.
 */
using System;

namespace weldeRel.GUI
{
    public class StatusImage : IComparable
    {
        public string ImageUri { get; set; }
        public string ToolTip { get; set; }

        public StatusImage() { }

        public int CompareTo(object obj)
        {
            if (obj is StatusImage)
            {
                StatusImage that = obj as StatusImage;
                if (that.ImageUri == this.ImageUri)
                {
                    return 0;
                }
                if (that.ImageUri.Contains("out"))
                {
                    return 1;
                }
                return -1;
            }
            return -1;
        }
    }
}
