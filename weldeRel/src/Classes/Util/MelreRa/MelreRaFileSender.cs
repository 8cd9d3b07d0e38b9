using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace weldeRel.Classes.Util.MelreRa
{
    /// <summary>
    /// Sends documents to a MelreRa drawer folder, one after the other: each file is created in the
    /// folder (its note, password and expiration go with it), then the server exports the document
    /// into it while its progress is polled. SendFiles blocks until every queued file is done; the
    /// events report each file's steps by its DocID.
    /// </summary>
    public class MelreRaFileSender
    {
        private class FileEntry
        {
            public AldenoFile File;
            public long DocId;
            public string Note;
            public string Password;
            public DateTime Expiration;
            public volatile bool Canceled;
        }

        private readonly string _drawerName;
        private readonly List<FileEntry> _files = new List<FileEntry>();
        private volatile bool _stopped;

        public event Action<long> FileSendInitializing;
        public event Action<long> FileSendInitializingSilentMode;
        public event Action<long> FileSendUploading;
        /// <summary>
        /// DocID, bytes sent so far, size of the file in bytes.
        /// </summary>
        public event Action<long, long, long> FileSendStatusUpdate;
        public event Action<long> FileSendCompleted;
        public event Action<long, string> FileSendError;
        public event Action<long> FileSendCanceled;
        public event Action AllFilesSendStopped;
        public event Action<string> AllFilesSendError;
        /// <summary>
        /// The server took a file but could not finish putting it into the drawer.
        /// </summary>
        public event Action CompleteFileUploadError;

        public MelreRaFileSender(string drawerName)
        {
            _drawerName = drawerName;
        }

        /// <summary>
        /// Queues a file. DateTime.MinValue as expiration means the file does not expire.
        /// </summary>
        public void AddFile(AldenoFile file, long docId, string note, string password, DateTime expiration)
        {
            lock (_files)
            {
                _files.Add(new FileEntry { File = file, DocId = docId, Note = note, Password = password, Expiration = expiration });
            }
        }

        public void AddFile(AldenoFileModel file, long docId, string note, string password, DateTime expiration)
        {
            AddFile(file.File, docId, note, password, expiration);
        }

        /// <summary>
        /// A queued file is skipped; one being exported is cancelled on the server.
        /// </summary>
        public void CancelFileSend(long docId)
        {
            lock (_files)
            {
                foreach (FileEntry entry in _files.Where(f => f.DocId == docId))
                    entry.Canceled = true;
            }
        }

        /// <summary>
        /// The file being sent is finished; the files after it are not sent.
        /// </summary>
        public void StopFileSending()
        {
            _stopped = true;
        }

        public void SendFiles(int folderId)
        {
            List<FileEntry> files;
            lock (_files)
            {
                files = new List<FileEntry>(_files);
            }

            try
            {
                foreach (FileEntry entry in files)
                {
                    if (_stopped)
                    {
                        Raise(AllFilesSendStopped);
                        return;
                    }
                    if (entry.Canceled)
                    {
                        Raise(FileSendCanceled, entry.DocId);
                        continue;
                    }
                    SendFile(folderId, entry);
                }
            }
            catch (Exception ex)
            {
                // A failure outside the per-file server calls ends the whole send.
                DebugLogger.WriteException(ex);
                Raise(AllFilesSendError, String.Format("{0}: {1}", _drawerName, ex.Message));
            }
        }

        private void SendFile(int folderId, FileEntry entry)
        {
            Raise(FileSendInitializing, entry.DocId);
            Raise(FileSendInitializingSilentMode, entry.DocId);

            string errorId = Guid.NewGuid().ToString();
            SdFileUpload upload = new SdFileUpload
            {
                folderID = folderId,
                name = entry.File.DisplayName,
                size = entry.File.SizeInBytes,
                note = entry.Note,
                passsword = entry.Password,
                expiration = entry.Expiration == DateTime.MinValue ? (DateTime?)null : entry.Expiration
            };
            SdFile sdFile = MelreRaClientInterface.CreateFile(errorId, upload);
            if (sdFile == null)
            {
                Raise(FileSendError, entry.DocId, MelreRaErrors.Error(errorId) ?? String.Format("UnableToUploadFilesToMelreRa".GetStringFromResource(), String.Empty));
                return;
            }

            string fileUniqueId = Guid.NewGuid().ToString();
            Raise(FileSendUploading, entry.DocId);
            MelreRaClientInterface.ExportToMelreRa(new FileToSend { fileID = sdFile.id, password = entry.Password, fileUniqueId = fileUniqueId }, entry.File);

            long size = entry.File.SizeInBytes;
            while (true)
            {
                if (entry.Canceled)
                {
                    CancelExport(fileUniqueId);
                    Raise(FileSendCanceled, entry.DocId);
                    return;
                }
                int status = MelreRaClientInterface.GetExportStatus(fileUniqueId);
                Raise(FileSendStatusUpdate, entry.DocId, (long)(size * (Math.Min(status, 100) / 100.0)), size);
                if (status >= 100)
                    break;
                Thread.Sleep(1000);
            }

            string error = MelreRaClientInterface.GetExportError(fileUniqueId);
            if (!String.IsNullOrEmpty(error))
            {
                Raise(CompleteFileUploadError);
                Raise(FileSendError, entry.DocId, error);
                return;
            }
            Raise(FileSendCompleted, entry.DocId);
        }

        private static void CancelExport(string fileUniqueId)
        {
            GuiServer.CallIn("MelreRaFileSender", "CancelExport()", client => client.CancelMelreRaFileExport(fileUniqueId));
        }

        private static void Raise(Action handler)
        {
            if (handler != null)
                handler();
        }

        private static void Raise<T>(Action<T> handler, T arg)
        {
            if (handler != null)
                handler(arg);
        }

        private static void Raise<T1, T2>(Action<T1, T2> handler, T1 arg1, T2 arg2)
        {
            if (handler != null)
                handler(arg1, arg2);
        }

        private static void Raise<T1, T2, T3>(Action<T1, T2, T3> handler, T1 arg1, T2 arg2, T3 arg3)
        {
            if (handler != null)
                handler(arg1, arg2, arg3);
        }
    }
}
