using System;
using weldeRel.Classes;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// A file waiting in the OCR queue, as a grid row.
    /// </summary>
    public class AldenoOcrQueueItemModel : ModelBase
    {
        public AldenoOcrQueueItemModel(AldenoFileModel fileDoc, AldenoOcrQueueItem item)
        {
            FileDoc = fileDoc;
            Item = item;
        }

        public AldenoFileModel FileDoc { get; private set; }

        public AldenoOcrQueueItem Item { get; private set; }

        public string DisplayName => FileDoc.DisplayName;

        public DateTime TimeQueued => Item.TimeQueued;

        public string ErrorMessage => Item.ErrorMessage;

        public int ErrorCount => Item.ErrorCount;
    }
}
