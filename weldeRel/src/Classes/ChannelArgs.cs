/*
 * Plain argument holders passed between parts of the client. StoreItemsArgs carries item strings
 * together with the DocModelBase parent they belong under. UpdateFileStatusArgs carries the
 * progress of one file transfer.
 */
using System.Collections.Generic;
using weldeRel.Data;
using System.Windows.Controls;
using weldeRel.GUI;


namespace weldeRel.Classes
{
    public class StoreItemsArgs
    {
        public List<string> Items { get; set; }
        public DocModelBase TargetParent { get; set; }

        /// <summary>
        /// The list reference is stored as given, so later changes the caller makes to that list
        /// show through Items.
        /// </summary>
        public StoreItemsArgs(List<string> items, DocModelBase targetParent)
        {
            Items = items;
            TargetParent = targetParent;
        }
    }

    /// <summary>
    /// Progress of one file transfer. BytesMoved counts up toward FileSizeBytes, so 512 of 2048
    /// means 25 percent. MelreRa defaults to false.
    /// </summary>
    public class UpdateFileStatusArgs
    {
        public string FileName { get; set; }
        public long FileSizeBytes { get; set; }
        public long BytesMoved { get; set; }
        public bool IsDownload { get; set; }
        public long DocId { get; set; }
        public string FileMoveHash { get; set; }

        public bool MelreRa { get; set; }

        public UpdateFileStatusArgs(long docId, string fileName, long fileTotalSizeBytes, long bytesMoved, bool isDownload, string fileMoveHash, bool melreRa = false)
        {
            DocId = docId;
            FileName = fileName;
            FileSizeBytes = fileTotalSizeBytes;
            BytesMoved = bytesMoved;
            IsDownload = isDownload;
            FileMoveHash = fileMoveHash;
            MelreRa = melreRa;
        }
    }
}
