using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;

namespace weldeRel.Util
{
    /// <summary>
    /// A file this client checked out and has not checked in yet.
    /// </summary>
    public class CheckedOutItem
    {
        public long DocID { get; set; }

        /// <summary>
        /// Where the client put the working copy.
        /// </summary>
        public string LocalFilePath { get; set; }

        public DateTime CheckedOutOn { get; set; }
    }

    /// <summary>
    /// The client's own handling of stored files: the files the user tagged, the files this client
    /// checked out (kept across sessions in the user's data folder, so a new start can offer to
    /// check them in), and sending, printing and saving several files at once.
    /// </summary>
    public class ClientFileManager
    {
        private const int BufferSize = 64 * 1024;
        private const string StateFileName = "ClientFiles.xml";

        private static ClientFileManager _instance;

        private readonly object _lock = new object();
        private readonly List<long> taggedDocIDs = new List<long>();
        private readonly List<CheckedOutItem> checkedOut = new List<CheckedOutItem>();

        public static ClientFileManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ClientFileManager();
                }
                return _instance;
            }
        }

        private ClientFileManager()
        {
            Load();
        }

        /// <summary>
        /// The printer last chosen for printing files.
        /// </summary>
        public static string SelectedPrinter { get; set; }

        #region Tagged files
        public void TagFile(long docID)
        {
            lock (_lock)
            {
                if (!taggedDocIDs.Contains(docID))
                {
                    taggedDocIDs.Add(docID);
                    Save();
                }
            }
        }

        public void UnTagFile(long docID)
        {
            lock (_lock)
            {
                if (taggedDocIDs.Remove(docID))
                {
                    Save();
                }
            }
        }

        public bool IsTagged(long docID)
        {
            lock (_lock)
            {
                return taggedDocIDs.Contains(docID);
            }
        }

        /// <summary>
        /// A copy of the tagged documents' ids, in the order they were tagged.
        /// </summary>
        public List<long> GetAllTaggedDocIDs()
        {
            lock (_lock)
            {
                return new List<long>(taggedDocIDs);
            }
        }
        #endregion

        #region Checked out files
        /// <summary>
        /// A copy of the files this client has checked out.
        /// </summary>
        public List<CheckedOutItem> CurrentlyCheckedOut
        {
            get
            {
                lock (_lock)
                {
                    return new List<CheckedOutItem>(checkedOut);
                }
            }
        }

        public void AddCheckedOutFile(long docID, string localFilePath)
        {
            lock (_lock)
            {
                checkedOut.RemoveAll(i => i.DocID == docID);
                checkedOut.Add(new CheckedOutItem { DocID = docID, LocalFilePath = localFilePath, CheckedOutOn = DateTime.Now });
                Save();
            }
        }

        public void RemoveCheckedOutFile(long docID)
        {
            lock (_lock)
            {
                if (checkedOut.RemoveAll(i => i.DocID == docID) > 0)
                {
                    Save();
                }
            }
        }

        public void ClearAllCheckedOutFiles()
        {
            lock (_lock)
            {
                checkedOut.Clear();
                Save();
            }
        }

        /// <summary>
        /// The checked-out files whose session the server no longer holds for this user (an
        /// administrator released them). They are taken off the checked-out list.
        /// </summary>
        public List<long> GetReleasedFiles()
        {
            var released = new List<long>();
            List<CheckedOutItem> items = CurrentlyCheckedOut;
            if (items.Count == 0)
            {
                return released;
            }
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    List<FileSession> sessions = client.DocGetFileSessions() ?? new List<FileSession>();
                    long userID = AldenoUser.Current.UserID;
                    foreach (CheckedOutItem item in items)
                    {
                        if (!sessions.Exists(s => s.DocID == item.DocID && s.User != null && s.User.UserID == userID))
                        {
                            released.Add(item.DocID);
                        }
                    }
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine("ClientFileManager", "Failed to talk to server in GetReleasedFiles");
                    DebugLogger.WriteException(exception);
                    return released;
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                    return released;
                }
            }
            released.ForEach(RemoveCheckedOutFile);
            return released;
        }

        /// <summary>
        /// Releases on the server every file session of the current user.
        /// </summary>
        public void ClearUserSessionFilesOnServer()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    client.DocReleaseFilesByUser(AldenoUser.Current.Name);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine("ClientFileManager", "Failed to talk to server in ClearUserSessionFilesOnServer");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
            }
        }
        #endregion

        #region Clipboard
        private List<DocModelBase> clipboardItems = new List<DocModelBase>();
        private List<AldenoMelreRaFileModel> clipboardMelreRaFiles = new List<AldenoMelreRaFileModel>();

        /// <summary>
        /// Raised when a paste has finished (on a worker thread), so the trees can be refreshed.
        /// </summary>
        public event Action OnPasteItem;

        /// <summary>
        /// Cut or copied cabinet items; each item's MoveAction says which. Replaces what the
        /// clipboard held.
        /// </summary>
        public void PutItemsOnClipboard(List<DocModelBase> items)
        {
            lock (_lock)
            {
                clipboardItems = new List<DocModelBase>(items);
                clipboardMelreRaFiles = new List<AldenoMelreRaFileModel>();
            }
        }

        /// <summary>
        /// Copied MelreRa files. Replaces what the clipboard held.
        /// </summary>
        public void PutMelreRaFilesOnClipboard(List<AldenoMelreRaFileModel> files)
        {
            lock (_lock)
            {
                clipboardMelreRaFiles = new List<AldenoMelreRaFileModel>(files);
                clipboardItems = new List<DocModelBase>();
            }
        }

        public List<DocModelBase> GetClipboardItems()
        {
            lock (_lock)
            {
                return new List<DocModelBase>(clipboardItems);
            }
        }

        public List<AldenoMelreRaFileModel> GetClipboardMelreRaFiles()
        {
            lock (_lock)
            {
                return new List<AldenoMelreRaFileModel>(clipboardMelreRaFiles);
            }
        }

        /// <summary>
        /// True when files or folders (not drawers) are on the clipboard; they paste into a drawer
        /// or folder.
        /// </summary>
        public bool DoesClipboardHaveFilesOrFolders()
        {
            return GetClipboardItems().Exists(i => i is AldenoFileModel || (i is AldenoDirectoryModel && !(i is AldenoDrawerModel)));
        }

        /// <summary>
        /// True when drawers are on the clipboard; they paste into a cabinet.
        /// </summary>
        public bool DoesClipboardHaveDrawers()
        {
            return GetClipboardItems().Exists(i => i is AldenoDrawerModel);
        }

        public bool DoesClipboardHaveAldenoFiles()
        {
            return GetClipboardItems().Exists(i => i is AldenoFileModel);
        }

        /// <summary>
        /// Moves or copies the clipboard's files and folders into parent, with the permissions a new
        /// item there gets. Drawers and the parent itself are skipped. Cut items leave the
        /// clipboard once moved.
        /// </summary>
        public void PasteItemsToParent(AldenoDirectoryModel parent)
        {
            List<DocModelBase> items = GetClipboardItems().FindAll(i => !(i is AldenoDrawerModel) && i.DocID != parent.DocID);
            Paste(items, parent.DocID, (client, item, permissions) => client.DocMoveItem(item.Doc, parent.DocID, item.MoveAction, permissions));
        }

        /// <summary>
        /// Moves or copies the clipboard's drawers into cabinet. Drawers already in it are skipped.
        /// </summary>
        public void PasteDrawersToCabinet(AldenoCabinetModel cabinet)
        {
            List<DocModelBase> items = GetClipboardItems().FindAll(i => i is AldenoDrawerModel && i.CabID != cabinet.CabID);
            Paste(items, cabinet.DocID, (client, item, permissions) => client.DocMoveDrawer(item.Doc as AldenoDrawer, cabinet.CabID, item.MoveAction, permissions));
        }

        /// <summary>
        /// Imports the clipboard's MelreRa files into parent.
        /// </summary>
        public void PasteMelreRaFilesToParent(AldenoDirectoryModel parent)
        {
            List<AldenoMelreRaFileModel> files = GetClipboardMelreRaFiles();
            System.Threading.Tasks.Task.Run(() =>
            {
                foreach (AldenoMelreRaFileModel file in files)
                {
                    file.Import(parent.DocID, false);
                }
                RaisePasted();
            });
        }

        private void Paste(List<DocModelBase> items, long targetID, Action<ServerTasksClient, DocModelBase, List<AldenoDocPermissions>> move)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        List<AldenoDocPermissions> permissions = ClientPermissionsManager
                            .GetInstance(UserSettings.Instance.MostRecentServer.Port)
                            .GetPermissionsSetForNewItem(targetID, AldenoUser.Current.UserID);
                        foreach (DocModelBase item in items)
                        {
                            move(client, item, permissions);
                            if (item.MoveAction == MoveType.Move)
                            {
                                lock (_lock)
                                {
                                    clipboardItems.Remove(item);
                                }
                            }
                        }
                    }
                    catch (EndpointNotFoundException exception)
                    {
                        DebugLogger.WriteLine("ClientFileManager", "Failed to talk to server in Paste");
                        DebugLogger.WriteException(exception);
                    }
                    catch (FaultException<AldenoServerError> exception)
                    {
                        AldenoUtil.RunServerErrorHandler(exception.Detail);
                    }
                }
                RaisePasted();
            });
        }

        private void RaisePasted()
        {
            Action handler = OnPasteItem;
            if (handler != null)
            {
                handler();
            }
        }
        #endregion

        #region Several files at once
        /// <summary>
        /// Saves copies of the files into folder; a name already there gets a number.
        /// </summary>
        public bool BatchSave(List<AldenoFileModel> files, string folder)
        {
            return DownloadAll(files, folder).Count == files.Count;
        }

        /// <summary>
        /// Sends each file to the printer through the program Windows opens it with.
        /// </summary>
        public bool BatchPrint(List<AldenoFileModel> files, PrintQueue printer)
        {
            List<string> paths = DownloadAll(files, NewWorkingFolder());
            foreach (string path in paths)
            {
                try
                {
                    var info = new ProcessStartInfo(path)
                    {
                        Verb = "printto",
                        Arguments = "\"" + printer.FullName + "\"",
                        CreateNoWindow = true,
                        WindowStyle = ProcessWindowStyle.Hidden,
                        UseShellExecute = true
                    };
                    using (Process.Start(info))
                    {
                    }
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Unable to print " + path);
                    return false;
                }
            }
            return paths.Count == files.Count;
        }

        /// <summary>
        /// Opens a new message of the user's mail program with the files attached.
        /// </summary>
        public bool BatchEmail(List<AldenoFileModel> files)
        {
            List<string> paths = DownloadAll(files, NewWorkingFolder());
            if (paths.Count != files.Count)
            {
                return false;
            }
            return SimpleMapi.SendWithAttachments(paths);
        }

        private static string NewWorkingFolder()
        {
            string folder = Path.Combine(DirectoryExt.GetWorkingTempLocation(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Downloads the files into folder and returns the paths written; a file that fails is
        /// logged and left out.
        /// </summary>
        private static List<string> DownloadAll(List<AldenoFileModel> files, string folder)
        {
            var paths = new List<string>();
            int port = UserSettings.Instance.MostRecentServer.Port;
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                foreach (AldenoFileModel model in files)
                {
                    AldenoFile file = model.File;
                    string path = FreePath(folder, file.DisplayName);
                    try
                    {
                        AldenoFileStream stream = client.DocGetFile(new AldenoFileMessage(port, file, AldenoUser.Current.UserID));
                        using (FileStream output = File.Create(path))
                        {
                            StreamFileFromServer(stream.Stream, output, file, DateTime.Now.Ticks.ToString());
                        }
                        stream.Stream.Close();
                        paths.Add(path);
                    }
                    catch (FaultException<AldenoServerError> exception)
                    {
                        AldenoUtil.RunServerErrorHandler(exception.Detail);
                    }
                    catch (Exception exception)
                    {
                        DebugLogger.WriteExceptionWithComments(exception, "Unable to download " + file.DisplayName);
                    }
                }
            }
            return paths;
        }

        private static string FreePath(string folder, string fileName)
        {
            string path = Path.Combine(folder, fileName);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, String.Format("{0} ({1}){2}", Path.GetFileNameWithoutExtension(fileName), i, Path.GetExtension(fileName)));
            }
            return path;
        }
        #endregion

        /// <summary>
        /// Copies a file the server streams into output, reporting progress to the file move bar
        /// under transferId (which tells apart several downloads of one file).
        /// </summary>
        public static void StreamFileFromServer(Stream source, Stream output, AldenoFile file, string transferId)
        {
            var buffer = new byte[BufferSize];
            long bytesMoved = 0;
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                output.Write(buffer, 0, read);
                bytesMoved += read;
                AldenoUtil.RunFileMoveStatusUpdateHandler(new UpdateFileStatusArgs(file.DocID, file.DisplayName, file.SizeInBytes, bytesMoved, true, transferId));
            }
            output.Flush();
        }

        #region State file
        private string StatePath
        {
            get { return Path.Combine(DirectoryExt.GetSybeLixUserLocation(), StateFileName); }
        }

        private void Load()
        {
            try
            {
                if (!File.Exists(StatePath))
                {
                    return;
                }
                XElement root = XElement.Load(StatePath);
                taggedDocIDs.AddRange(root.Elements("Tagged").Select(e => (long)e.Attribute("DocID")));
                checkedOut.AddRange(root.Elements("CheckedOut").Select(e => new CheckedOutItem
                {
                    DocID = (long)e.Attribute("DocID"),
                    LocalFilePath = (string)e.Attribute("LocalFilePath"),
                    CheckedOutOn = new DateTime((long)e.Attribute("CheckedOutOn"))
                }));
            }
            catch (Exception exception)
            {
                DebugLogger.WriteExceptionWithComments(exception, "Unable to read " + StatePath);
            }
        }

        private void Save()
        {
            try
            {
                new XElement("ClientFiles",
                    taggedDocIDs.Select(id => new XElement("Tagged", new XAttribute("DocID", id))),
                    checkedOut.Select(i => new XElement("CheckedOut",
                        new XAttribute("DocID", i.DocID),
                        new XAttribute("LocalFilePath", i.LocalFilePath ?? String.Empty),
                        new XAttribute("CheckedOutOn", i.CheckedOutOn.Ticks)))).Save(StatePath);
            }
            catch (Exception exception)
            {
                DebugLogger.WriteExceptionWithComments(exception, "Unable to write " + StatePath);
            }
        }
        #endregion

        /// <summary>
        /// Simple MAPI: hands a new message with attachments to the user's mail program.
        /// </summary>
        private static class SimpleMapi
        {
            private const int MAPI_LOGON_UI = 0x1;
            private const int MAPI_DIALOG = 0x8;

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private class MapiMessage
            {
                public int reserved;
                public string subject;
                public string noteText;
                public string messageType;
                public string dateReceived;
                public string conversationID;
                public int flags;
                public IntPtr originator;
                public int recipCount;
                public IntPtr recips;
                public int fileCount;
                public IntPtr files;
            }

            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private class MapiFileDesc
            {
                public int reserved;
                public int flags;
                public int position = -1;
                public string path;
                public string name;
                public IntPtr type;
            }

            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

            public static bool SendWithAttachments(List<string> paths)
            {
                int size = Marshal.SizeOf(typeof(MapiFileDesc));
                IntPtr files = Marshal.AllocHGlobal(size * paths.Count);
                try
                {
                    for (int i = 0; i < paths.Count; i++)
                    {
                        var file = new MapiFileDesc { path = paths[i], name = Path.GetFileName(paths[i]) };
                        Marshal.StructureToPtr(file, new IntPtr(files.ToInt64() + i * size), false);
                    }
                    var message = new MapiMessage { fileCount = paths.Count, files = files };
                    // 0 is success; 1 means the user cancelled the message.
                    int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                    return result == 0 || result == 1;
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Unable to hand the files to the mail program");
                    return false;
                }
                finally
                {
                    for (int i = 0; i < paths.Count; i++)
                    {
                        Marshal.DestroyStructure(new IntPtr(files.ToInt64() + i * size), typeof(MapiFileDesc));
                    }
                    Marshal.FreeHGlobal(files);
                }
            }
        }
    }
}
