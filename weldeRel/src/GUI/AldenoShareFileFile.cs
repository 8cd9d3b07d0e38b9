using System;

namespace weldeRel.GUI
{
    /// <summary>
    /// A file in a ShareFile folder that is linked to a drawer, as AldenoShareFileFileModel shows
    /// it.
    /// </summary>
    public class AldenoShareFileFile
    {
        public int AldenoShareFileID { get; set; }
        public int AldenoDocId { get; set; }
        public String DisplayName { get; set; }
        public Int64? SizeInBytes { get; set; }
        public DateTime UploadedDate { get; set; }
        public String Password { get; set; }
    }
}
