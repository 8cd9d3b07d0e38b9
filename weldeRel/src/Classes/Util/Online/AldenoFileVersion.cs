using System;

namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// One stored version of a file object.
    /// </summary>
    public class AldenoFileVersion
    {
        public long AldenoFileVersionId { get; set; }
        public long AldenoObjectId { get; set; }
        public int VersionNumber { get; set; }
        public long SizeInBytes { get; set; }
        public DateTime DateCreated { get; set; }
        public AldenoUser CreatedByUser { get; set; }
        public bool IsCurrent { get; set; }
    }

    /// <summary>
    /// One piece of an upload; ContentsOrderId counts from 1.
    /// </summary>
    public class FileContentsChunk
    {
        public long AldenoObjectId { get; set; }
        public int ContentsOrderId { get; set; }
        public byte[] ContentsChunk { get; set; }
    }

    /// <summary>
    /// The whole contents of a file object (AldenoObject/GetFileContents).
    /// </summary>
    public class AldenoObjectFileContents
    {
        public long AldenoObjectId { get; set; }
        public byte[] Contents { get; set; }
    }
}
