namespace weldeRel.GUI
{
    using System;

    using Classes;

    using Classes.Data;

    using Ext;

    /// <summary>
    /// A document waiting in the full-text index queue, as a grid row.
    /// </summary>
    public class AldenoFtsQueueItemModel : ModelBase
    {
        public AldenoFtsQueueItemModel(AldenoDocModel doc, AldenoFtsQueueItem item)
        {
            Doc = doc;
            Item = item;
        }

        public AldenoDocModel Doc { get; private set; }

        public AldenoFtsQueueItem Item { get; private set; }

        public string DisplayName => Doc.DisplayName;

        public DateTime TimeQueued => Item.TimeQueued;

        public string ErrorMessage => Item.ErrorMessage;

        public int ErrorCount => Item.ErrorCount;
    }

    /// <summary>
    /// A stored folder the server watches and imports new files from.
    /// </summary>
    public class AldenoWatchedImportModel : ModelBase
    {
        public AldenoWatchedImportModel(AldenoWatchedImport import)
        {
            Import = import;
        }

        public AldenoWatchedImport Import { get; private set; }

        public string WindowsDirPath
        {
            get { return Import.WindowsDirPath; }
            set { Import.WindowsDirPath = value; Changed("WindowsDirPath"); }
        }

        /// <summary>
        /// Stores the watched folder; a new one gets its id from the server.
        /// </summary>
        public void Save()
        {
            AldenoWatchedImport saved = GuiServer.Call("AldenoWatchedImportModel", c => c.DocSaveWatchedImport(Import), null);
            if (saved != null)
                Import = saved;
        }

        public void Delete()
        {
            GuiServer.Call("AldenoWatchedImportModel", c => c.DocDeleteWatchedImport(Import.Id));
        }
    }

    /// <summary>
    /// A zonal recognition definition (which fields of a scanned form to read).
    /// </summary>
    public class AldenoRecognitionModel : ModelBase
    {
        public AldenoRecognitionModel()
            : this(new AldenoRecognition())
        {
        }

        public AldenoRecognitionModel(AldenoRecognition recognition)
        {
            Recognition = recognition;
        }

        public AldenoRecognition Recognition { get; private set; }

        public void Save()
        {
            AldenoRecognition saved = GuiServer.Call("AldenoRecognitionModel", c => c.DocSaveRecognition(Recognition), null);
            if (saved != null)
                Recognition = saved;
        }

        public void Delete()
        {
            GuiServer.Call("AldenoRecognitionModel", c => c.DocDeleteRecognition(Recognition.Id));
        }
    }

    /// <summary>
    /// How many drawers, folders and files a cabinet holds, as a grid row.
    /// </summary>
    public class AldenoCabinetStatisticsModel : ModelBase
    {
        public AldenoCabinetStatisticsModel(AldenoCabinetStatistics statistics)
        {
            Statistics = statistics;
        }

        public AldenoCabinetStatistics Statistics { get; private set; }

        public string CabinetName => Statistics.CabinetName;

        public long Drawers => Statistics.Drawers;

        public long DrawersDeleted => Statistics.DrawersDeleted;

        public long Folders => Statistics.Folders;

        public long FoldersDeleted => Statistics.FoldersDeleted;

        public long Files => Statistics.Files;

        public long FilesDeleted => Statistics.FilesDeleted;

        public string DiskSpace => Statistics.FilesDiskSpaceBytes.ToFileSize();
    }
}
