/*
 * A request to process files, carrying their paths, where they came from, and a delete flag that
 * is true unless a caller sets it.
 */
using System.Collections.Generic;
using ZonalOCR.Constants;

namespace ZonalOCR.Peripherals
{
    public class PeripheralsCommand
    {
        public List<string> Filenames { get; set; }
        public SourceType SourceType { get; set; }
        private bool isDelete = true;
        public bool IsDelete { get { return isDelete; } set { isDelete = value; } }

        public PeripheralsCommand()
        {
            // Starts with an empty list, so callers can add paths without creating one.
            Filenames = new List<string>();
        }
    }
}
