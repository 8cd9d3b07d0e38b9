/*
 * Copies documents between the server's cabinet tree and the local file system in both directions,
 * and creates or updates drawers from the rows of a CSV file. Export walks the given docs,
 * downloads each file's content and can write a profile XML file beside it, recursing into
 * directories. Import walks local folders from the top down, turning each top-level folder into a
 * drawer and deeper folders into directories, and pairs each data file with a sibling "<name>.xml"
 * in the same layout that export writes. Server calls go through short-lived task clients, and
 * failures are gathered as user-facing message strings rather than thrown. Progress goes out
 * through the static events, and two static fields carry state from a setup call to later calls:
 * the profile list loaded when a folder import starts and the cabinet's drawer names loaded when a
 * CSV import starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using System.IO;
using LumenWorks.Framework.IO.Csv;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.Util;
using System.Threading.Tasks;
using weldeRel.Cryptography;
using weldeRel.GUI;

namespace weldeRel.Classes.Util
{
    /// <summary>
    /// All members are static, so the profile list, the CSV drawer-name set and the running flag
    /// are shared by every caller in the process.
    /// </summary>
    public class AldenoImportExport
    {
        #region Delegates

        #region Internal

        /// <summary>
        /// Lower-cased names of the drawers in the cabinet a CSV import targets, used as a
        /// case-insensitive set whose int value is always 0. LoadSelectedCabinetDrawersForCSV fills
        /// it, and SaveDrawerForCSV adds each drawer it creates, so a name repeated in a later row
        /// of the same file is treated as existing.
        /// </summary>
        private static Dictionary<string, int> cabinetDrawerNamesForCSV = new Dictionary<string, int>();
        /// <summary>
        /// Profiles the server offers. ImportFromWindows loads it before any folder is read, and
        /// GetProfileFromXML reads it to check that a meta file's profile still exists and which of
        /// its attributes are valid.
        /// </summary>
        private static List<AldenoProfile> availableProfiles = new List<AldenoProfile>();

        #endregion

        #region External

        // ExportStatus
        public static event Action<long, long> UpdateExportStatus;

        // ImportStatus
        public static event Action<long, long> UpdateImportStatus;

        // ImportFilesStatus
        public static event Action<long> UpdateImportedFilesStatus;

        #endregion

        #endregion

        /// <summary>
        /// Convenience overload: it passes no progress callback, and files are written straight
        /// into exportDirectory rather than under their logical path.
        /// </summary>
        public static List<string> ExportToWindows(int instancePort, string exportDirectory, List<AldenoDoc> docs,
            bool exportMetaData, bool overwriteExisting)
        {
            return ExportToWindows(instancePort, exportDirectory, docs, exportMetaData, overwriteExisting, null, false);
        }

        /// <summary>
        /// Exports each doc in turn and returns the messages gathered on the way; an empty list
        /// means nothing was reported. Each doc sits in its own try, so a failure adds a message
        /// and the loop moves on. A directory recurses through its whole subtree, so one entry can
        /// write many files.
        /// </summary>
        public static List<string> ExportToWindows(int instancePort, string exportDirectory, List<AldenoDoc> docs,
            bool exportMetaData, bool overwriteExisting, Action<double> ProgressUpdated, bool recreatePathForFiles)
        {
            List<string> messages = new List<string>();
            int docStatus = 0;

            // Shows the file-move bar for the whole run; it is hidden again after the loop.
            AldenoUtil.RunExpandFileMoveBar(true);

            if (UpdateExportStatus != null)
            {
                // Reports 0 of N before any work, so a listener can show the total up front.
                UpdateExportStatus(docStatus, docs.Count);
            }

            foreach (var doc in docs)
            {
                try
                {
                    // A doc that is neither a directory nor a file is passed over but still
                    // counted in the progress.
                    if (doc is AldenoDirectory)
                    {
                        CreateDirectory(instancePort, exportDirectory, doc, exportMetaData, ref messages,
                            overwriteExisting);
                    }
                    else if (doc is AldenoFile)
                    {
                        var fileDocumentPath = exportDirectory;

                        // Only loose files have their logical path rebuilt; directories always
                        // build their own path from display names as they recurse.
                        if (recreatePathForFiles)
                        {
                            var aldenoDocModel = new AldenoDocModel(doc);
                            var logicalPath = aldenoDocModel.GetLogicalPath();
                            fileDocumentPath = Path.Combine(exportDirectory, logicalPath);
                            // Directory.CreateDirectory does nothing when the folder already
                            // exists, so several files that share a logical path can each call it.
                            Directory.CreateDirectory(fileDocumentPath);
                        }

                        CreateFile(instancePort, fileDocumentPath, doc as AldenoFile, exportMetaData, ref messages,
                            overwriteExisting);
                    }
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "General exception in ExportToWindows()");
                    messages.Add(string.Format("{0}:  {1}", ResourceUtility.RetrieveResource("AldenoImportExportExportToWindowsGeneralException"), exception.Message));
                }

                docStatus++;

                if (ProgressUpdated != null)
                {
                    // Percentage of docs handled so far, failures included: with 4 docs, finishing
                    // the third gives 3 / 4 * 100 = 75.
                    var progressDoneStatus = ((double)docStatus / (double)docs.Count) * 100;
                    ProgressUpdated(progressDoneStatus);
                }

                if (UpdateExportStatus != null)
                {
                    UpdateExportStatus(docStatus, docs.Count);
                }
            }

            AldenoUtil.RunExpandFileMoveBar(false);

            return messages;
        }

        /// <summary>
        /// Rebuilds one server directory and everything below it under currentDirectory, named by
        /// its display name. The children are fetched first. The local folder, audit entry and meta
        /// file are written even if that fetch failed; only the walk into the children is dropped,
        /// and a message names the directory.
        /// </summary>
        private static void CreateDirectory(int instancePort, string currentDirectory, AldenoDoc doc, bool exportMetaData, ref List<string> messages, bool overwriteExisting)
        {
            currentDirectory = Path.Combine(currentDirectory, doc.DisplayName);
            AldenoDirectoriesAndFiles childItems = null;

            // The using body is the try statement itself, so the client is closed in finally and
            // then disposed when the using ends.
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    childItems = serverClient.DocGetChildrenByParent(doc.DocID, true);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in CreateDirectory()");
                    DebugLogger.WriteException(exception);
                    messages.Add(string.Format("{0}:  {1}", ResourceUtility.RetrieveResource("ERROR_COMMUNICATION_WITH_SERVER"), exception.Message));
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    // A server fault goes to the shared error handler and adds no message here;
                    // childItems stays null, so the directory is reported below as not exported.
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            try
            {
                Directory.CreateDirectory(currentDirectory);

                // The audit check reads the settings of the most recent server, not instancePort;
                // every audit entry in this class is guarded by the same check.
                if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                {
                    CreateExportDocAuditLog(doc, currentDirectory, ref messages);
                }

                if (exportMetaData)
                {
                    // The directory's meta file goes inside the directory as "<DisplayName>.xml".
                    // SetupFilesToImport looks for exactly that name when the folder is imported
                    // again, so the two must stay in step.
                    CreateMetaFile(Path.Combine(currentDirectory, string.Format("{0}.xml", doc.DisplayName)),
                        DocProfileToXML(doc.DocID), ref messages);
                }

                // The folder and meta file above were written before this check, so a directory
                // whose children could not be fetched still appears locally, empty.
                if (childItems == null)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Unable to get directory children from parent ID");
                    messages.Add(string.Format(ResourceUtility.RetrieveResource("AldenoImportExportExportToWindowsUnableToExportDirectory"), doc.DisplayName));

                    return;
                }

                // Files are written before subdirectories are entered. Each child call catches its
                // own errors, so one bad child does not stop its siblings.
                foreach (var file in childItems.Files)
                {
                    CreateFile(instancePort, currentDirectory, file, exportMetaData, ref messages, overwriteExisting);
                }

                foreach (var directory in childItems.Directories)
                {
                    CreateDirectory(instancePort, currentDirectory, directory, exportMetaData, ref messages, overwriteExisting);
                }
            }
            catch (Exception exception)
            {
                DebugLogger.WriteExceptionWithComments(exception, "General exception in ExportToWindows()");
                messages.Add(string.Format("{0}:  {1}", ResourceUtility.RetrieveResource("AldenoImportExportExportToWindowsGeneralException"), exception.Message));
            }
        }

        /// <summary>
        /// Downloads one file into currentDirectory under its display name, switching to a
        /// versioned name when a file is already there and overwriting is off. The audit entry and
        /// the meta file both use the final path, so a versioned export "report_v1.pdf" gets the
        /// meta file "report_v1.pdf.xml".
        /// </summary>
        private static void CreateFile(int instancePort, string currentDirectory, AldenoFile file, bool exportMetaData,
            ref List<string> messages, bool overwriteExisting)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    // The request carries the instance port, the file and the current user's ID;
                    // CreateDataFile consumes the returned stream.
                    var outFileStream = serverClient.DocGetFile(new AldenoFileMessage(instancePort, file, AldenoUser.Current.UserID));

                    // The name is chosen before the stream is written, so exporting the same file
                    // again without overwrite yields "name_v1", then "name_v2", and so on.
                    var dataFilePath = GetAvailableFilePath(Path.Combine(currentDirectory, file.DisplayName), overwriteExisting);
                    CreateDataFile(dataFilePath, outFileStream, ref messages, overwriteExisting);

                    if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                    {
                        CreateExportDocAuditLog(file, dataFilePath, ref messages);
                    }

                    if (exportMetaData)
                    {
                        // The meta file sits beside the data file as "<full name>.xml", the
                        // pairing ImportDirectory looks for on import.
                        CreateMetaFile(string.Format("{0}.xml", dataFilePath),
                                DocProfileToXML(file.DocID), ref messages);
                    }
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in ExportToWindows");
                    DebugLogger.WriteException(exception);
                    messages.Add(string.Format("{0}:  {1}", ResourceUtility.RetrieveResource("ERROR_COMMUNICATION_WITH_SERVER"), exception.Message));
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "General exception in ExportToWindows()");
                    messages.Add(string.Format("{0}:  {1}", ResourceUtility.RetrieveResource("AldenoImportExportExportToWindowsGeneralException"), exception.Message));
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }
        }

        /// <summary>
        /// Returns fullPath, or the first free versioned path when overwriting is off and fullPath
        /// already exists.
        /// </summary>
        private static string GetAvailableFilePath(string fullPath, bool overwriteExisting)
        {
            // With overwriting on, the original path comes back even when a file exists there, and
            // File.Create in CreateDataFile replaces that file. Example: if "C:\out\plan.docx" is
            // taken, the search tries "C:\out\plan_v1.docx", then "plan_v2.docx", until one is
            // free.
            if (overwriteExisting || !File.Exists(fullPath)) return fullPath;

            string directory = Path.GetDirectoryName(fullPath);
            string extension = Path.GetExtension(fullPath);

            foreach (var fileName in GetNextVersionName(Path.GetFileNameWithoutExtension(fullPath)))
            {
                var path = Path.Combine(directory, fileName + extension);
                if (!File.Exists(path)) return path;
            }

            return fullPath;
        }

        /// <summary>
        /// Writes the server stream to disk; the currentDirectory parameter holds a full file path,
        /// not a folder. It runs the same versioned-name search as GetAvailableFilePath, so a path
        /// that was already chosen as free passes through unchanged. A write failure becomes a
        /// message that starts with the path.
        /// </summary>
        private static void CreateDataFile(string currentDirectory, AldenoFileStream stream, ref List<string> messages, bool overwriteExisting)
        {
            var fullPath = currentDirectory;
            // A tick count is passed to StreamFileFromServer together with the stream and the
            // file.
            var serverVerification = DateTime.Now.Ticks.ToString();

            try
            {
                if (!overwriteExisting && File.Exists(currentDirectory))
                {
                    string directory = Path.GetDirectoryName(currentDirectory);
                    string extension = Path.GetExtension(currentDirectory);

                    foreach (var fileName in GetNextVersionName(Path.GetFileNameWithoutExtension(currentDirectory)))
                    {
                        var path = Path.Combine(directory, fileName + extension);
                        if (!File.Exists(path))
                        {
                            fullPath = path;
                            break;
                        }
                    }
                }

                // File.Create truncates an existing file, which is how overwriting takes effect.
                using (FileStream outputFileStream = File.Create(fullPath))
                {
                    ClientFileManager.StreamFileFromServer(stream.Stream, outputFileStream, stream.File, serverVerification);
                    outputFileStream.Close();
                }
            }
            catch (Exception exception)
            {
                DebugLogger.WriteExceptionWithComments(exception, string.Format("File '{0}' failed to write.", fullPath));
                messages.Add(string.Format("{0}:  {1}", fullPath, exception.Message));
            }
        }

        /// <summary>
        /// Writes the profile XML to the full path held in currentDirectory. A null profileXML
        /// means DocProfileToXML failed, and it is reported with the same message as a failed
        /// write.
        /// </summary>
        private static void CreateMetaFile(string currentDirectory, string profileXML, ref List<string> messages)
        {
            if (profileXML == null)
            {
                DebugLogger.WriteLine(typeof(AldenoImportExport).Name, string.Format("File '{0}' failed to write.", currentDirectory));
                messages.Add(string.Format(ResourceUtility.RetrieveResource("UserControlExportFromWindowsFailedToCreateMetaFile"), currentDirectory));
                return;
            }

            try
            {
                File.WriteAllText(currentDirectory, profileXML);
            }
            catch (Exception exception)
            {
                DebugLogger.WriteExceptionWithComments(exception, string.Format("File '{0}' failed to write.", currentDirectory));
                messages.Add(string.Format(ResourceUtility.RetrieveResource("UserControlExportFromWindowsFailedToCreateMetaFile"), currentDirectory));
            }
        }

        /// <summary>
        /// Fetches the doc's profile and renders it as XML. It returns null when any step fails,
        /// after logging the error or running the server error handler.
        /// </summary>
        private static string DocProfileToXML(long docID)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    var profile = serverClient.DocGetProfileData(docID, -1);
                    // Layout: DocMetaData > Profile > ID, DisplayName, Attributes > Attribute (ID,
                    // DisplayName, Value, Type). GetProfileFromXML reads back Profile/ID,
                    // Profile/DisplayName and each attribute's ID and Value, so renaming any of
                    // those elements breaks re-import. Attributes with an empty value are left
                    // out, so an attribute that was never set does not appear at all.
                    var xDoc =
                        new XDocument(
                            new XElement("DocMetaData",
                                new XElement("Profile",
                                    new XElement("ID", profile.ProfileID),
                                    new XElement("DisplayName", profile.DisplayName),
                                    new XElement("Attributes",
                                        profile.Attributes.FindAll(a => a.Value != string.Empty).
                                        ConvertAll(a =>
                                            new XElement("Attribute",
                                                new XElement("ID", a.AttributeID),
                                                new XElement("DisplayName", a.DisplayName),
                                                new XElement("Value", a.Value),
                                                new XElement("Type", a.Type.ToString())))))));

                    return xDoc.ToString();
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in DocProfileToXML()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Unhandled exception in DocProfileToXML()");
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return null;
        }

        /// <summary>
        /// Records an Export audit entry for a drawer, directory or file, with the local path in
        /// the detail text. Only connection failures add a user message; server faults go to the
        /// error handler and other errors are only logged, so an audit problem never stops the
        /// export.
        /// </summary>
        private static void CreateExportDocAuditLog(AldenoDoc doc, string fullPath, ref List<string> messages)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    AldenoAuditLogItem item;

                    // Any doc type other than Drawer or Directory is logged as a file.
                    if (doc.DocType == DocType.Drawer)
                    {
                        item = AldenoAuditLogItem.Drawers;
                    }
                    else if (doc.DocType == DocType.Directory)
                    {
                        item = AldenoAuditLogItem.Folders;
                    }
                    else
                    {
                        item = AldenoAuditLogItem.Files;
                    }

                    serverClient.AuditAddDocLog(doc.DocID, doc.CabinetID, item, AldenoAuditLogAction.Export,
                        string.Format("{0}:   {1}", ResourceUtility.RetrieveResource("AldenoImportExportExportFullPath"), fullPath));
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in CreateExportDocAuditLog()");
                    DebugLogger.WriteException(exception);
                    messages.Add(string.Format("{0}:  {1}", ResourceUtility.RetrieveResource("ERROR_COMMUNICATION_WITH_SERVER"), exception.Message));
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, string.Format("Failed to create audit log for '{0}'.", fullPath));
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }
        }

        /// <summary>
        /// Endless lazy sequence "&lt;name&gt;_v1", "&lt;name&gt;_v2", and so on. Callers must stop
        /// on their own, as the path searches do by returning the first free name. Another postFix
        /// replaces "_v"; for example "-" gives "name-1".
        /// </summary>
        public static IEnumerable<String> GetNextVersionName(String originalName, String postFix = "_v")
        {
            for (int i = 1; ; i++)
            {
                // The expression to return on each iteration:
                yield return String.Format("{0}{1}{2}", originalName, postFix, i);
            }
        }

        /// <summary>
        /// Client-side entry point. It builds an ImportData whose callbacks all reach the server
        /// through this class's ClientSide* methods and marks the import as running on the client;
        /// the overload it calls clears that flag.
        /// </summary>
        public static List<string> ImportFromWindows(int instancePort, string windowsDirectory, long cabinetID,
            bool applyProfileToAll, AldenoProfile defaultProfile, bool skipDuplicateNamedDrawers, long currentUserID)
        {
            importCurrentlyRunningOnClient = true;

            var importData = new ImportData(windowsDirectory, cabinetID, applyProfileToAll, skipDuplicateNamedDrawers, currentUserID,
                ClientSideImportDrawer, ClientSideImportDirectory, ClientSideImportFile, ClientSideGetAllProfiles,
                ClientSideCreateImportDocAuditLog, ClientSideSaveDocToBackupQueue);

            return ImportFromWindows(instancePort, importData, defaultProfile);
        }

        /// <summary>
        /// Imports every subfolder of importData.WindowsDirectory as a drawer, with that
        /// subfolder's contents underneath. Files lying directly in the chosen folder are not
        /// imported. If no profiles can be loaded, the import stops before any folder is touched.
        /// Both running flags are reset at the end whether the import succeeded or not, because
        /// exceptions are caught before that point.
        /// </summary>
        public static List<string> ImportFromWindows(int instancePort, ImportData importData, AldenoProfile defaultProfile)
        {
            long drawerCount = 0;
            long filesImported = 0;
            List<DirectoryInfo> directories = null;
            // One permission set from the client permissions manager is applied to every drawer,
            // directory and file this import creates.
            var allUserPermissions = ClientPermissionsManager.GetInstance(instancePort).GetPermissionsSetForImportedItem(importData.CurrentUserID);
            var messages = new List<string>();
            int directoryCount = 0;
            var currentIndex = 0;

            try
            {
                // Loaded into the shared static list before any folder is read, because
                // GetProfileFromXML checks meta-file profiles against it.
                availableProfiles = importData.GetAllProfiles();
                if (availableProfiles == null || availableProfiles.Count == 0)
                {
                    // Thrown only so that the catch below turns it into an import error message.
                    throw new Exception(ResourceUtility.RetrieveResource("NoProfilesAvailable"));
                }
                
                AldenoUtil.RunExpandFileMoveBar(true);

                // Only top-level subfolders are listed here; each becomes a drawer, and
                // ImportDirectory recurses into the rest.
                directories = new List<DirectoryInfo>(new DirectoryInfo(importData.WindowsDirectory).GetDirectories());
                directoryCount = directories.Count;

                if (UpdateImportStatus != null)
                {
                    UpdateImportStatus(drawerCount, directoryCount);
                }

                if (UpdateImportedFilesStatus != null)
                {
                    UpdateImportedFilesStatus(filesImported);
                }

                // Worker body: imports each folder in its range as a drawer and increases the
                // shared drawerCount. defaultProfile is cloned once per worker, and that clone is
                // then used by every item in the worker that falls back to the default.
                // filesImported is a captured local passed by ref, so the increments made in
                // SaveFile show up here and in the status event.
                Action<object> method = delegate(object param)
                {
                    List<DirectoryInfo> dirs = param as List<DirectoryInfo>;
                    var profile = defaultProfile.Clone();

                    foreach (var directory in dirs)
                    {
                        ImportDirectory(instancePort, directory, DocType.Drawer, allUserPermissions, -1, ref messages,
                            importData, profile, ref filesImported);

                        drawerCount++;

                        if (UpdateImportStatus != null)
                        {
                            UpdateImportStatus(drawerCount, directoryCount);
                        }
                    }
                };

                // With one task the whole list goes to a single worker; the range loop below is
                // written for any task count.
                const int numberOfTasks = 1;
                var tasks = new Task[numberOfTasks];

                // assigning the ranges of directories to work on
                for (int i = 0; i < numberOfTasks; i++)
                {
                    // bracket is the number of tasks still to fill, so each task takes a rounded
                    // equal share of what is left. For 10 folders and 3 tasks: round(10/3) = 3,
                    // then round(7/2) = 4 (Math.Round takes 3.5 to the even 4), then round(3/1) =
                    // 3, which covers all 10. The last task always takes the exact remainder
                    // because its divisor is 1.
                    double bracket = (numberOfTasks - i);
                    var numberOfDirectories = (int)Math.Round((directoryCount - currentIndex) / bracket, 0);
                    var rangeToWorkOn = directories.GetRange(currentIndex, numberOfDirectories);
                    currentIndex += numberOfDirectories;
                    tasks[i] = Task.Factory.StartNew(method, rangeToWorkOn);
                }

                // Blocks until every worker ends. An exception inside a worker surfaces here as an
                // AggregateException and becomes a single error message.
                Task.WaitAll(tasks);
            }
            catch (Exception exception)
            {
                messages.Add(string.Format(ResourceUtility.RetrieveResource("ErrorImporting"), exception.Message));
            }
            finally 
            {
                // Hidden in finally, so the bar is cleared even when profiles could not be loaded
                // or a worker failed.
                AldenoUtil.RunExpandFileMoveBar(false);
            }

            // Cleared for every caller of this overload, including callers that did not go through
            // the client entry point.
            ServerImportStatus._instance.CurrentlyPerformingImport = false;
            importCurrentlyRunningOnClient = false;

            return messages;
        }

        /// <summary>
        /// Saves one folder under parentID, as a drawer when docType is Drawer and as a directory
        /// otherwise, queues it for backup, then handles each subfolder and finally imports the
        /// folder's data files. If the save returns -1, the whole subtree is skipped, files
        /// included; the save method has already added the error message. Subfolders receive
        /// defaultProfile, not this folder's profile, so each level reads its own meta file.
        /// </summary>
        private static void ImportDirectory(int instancePort, DirectoryInfo directory, DocType docType, List<AldenoDocPermissions> permissions, long parentID,
            ref List<string> messages, ImportData importData, AldenoProfile defaultProfile, ref long filesImported)
        {
            // The folder's own meta file is found by the folder's name; a folder "Invoices" uses
            // "Invoices.xml" inside it.
            var files = SetupFilesToImport(new List<FileInfo>(directory.GetFiles()), Path.GetFileName(directory.FullName));

            var profile = GetProfileFromXML(files.DirectoryMetaFile, importData.ApplyProfileToAll, defaultProfile);

            if (docType == DocType.Drawer)
                parentID = SaveDrawer(directory.FullName, Path.GetFileName(directory.FullName), profile, permissions, parentID, ref messages, importData);
            else
                parentID = SaveDirectory(directory, profile, permissions, parentID, ref messages, importData);

            // Both save methods return -1 when nothing was saved or when a duplicate drawer was
            // skipped.
            if (parentID == -1)
                return;

            // Only saved docs reach the backup queue, and only drawers and directories are queued
            // here, not files.
            importData.SaveDocToBackup(parentID);

            foreach (var subDirectory in directory.GetDirectories())
            {
                ImportDirectory(instancePort, subDirectory, DocType.Directory, permissions, parentID, ref messages, importData, defaultProfile, ref filesImported);
            }

            foreach (var dataFile in files.DataFiles)
            {
                // The meta file for "scan.pdf" is the one named "scan.pdf.xml", compared without
                // regard to case. No match passes null, and GetProfileFromXML then falls back to
                // the default profile.
                var fileProfile = GetProfileFromXML(files.MetaFiles.Find(f => Path.GetFileName(f.FullName).ToLower() == string.Format("{0}.xml", Path.GetFileName(dataFile.FullName).ToLower())), importData.ApplyProfileToAll, defaultProfile);
                SaveFile(instancePort, dataFile, fileProfile, permissions, parentID, ref messages, importData, ref filesImported);
            }
        }

        /// <summary>
        /// Produces the next candidate name after a clash. A trailing "(n)" with an integer n
        /// becomes "(n+1)"; any other name gets "(1)" appended with no space. Examples: "Reports" →
        /// "Reports(1)", "Reports(1)" → "Reports(2)", "Reports (7)" → "Reports (8)", because the
        /// text before the bracket is kept as it is. "Reports()" holds nothing between its
        /// brackets, fails the check and becomes "Reports()(1)". SaveDrawer feeds each result back
        /// in, so repeated clashes count up one step at a time.
        /// </summary>
        private static string GetNonDuplicateName(string drawerName)
        {
            long numericalValue = 0;
            string drawerNameWithoutNumericalValue = string.Empty;
            int indexOfLastNumericalParentheses = 0;

            bool containsNumericalParentheses = false;


            if (drawerName.LastIndexOf("(") > -1 && drawerName.EndsWith(")"))
            {
                indexOfLastNumericalParentheses = drawerName.LastIndexOf("(");
                // The closing bracket must sit at least two places after the opening one, so that
                // something lies between them, and that text must parse as a long.
                if (drawerName.LastIndexOf(")") > indexOfLastNumericalParentheses + 1 && long.TryParse(drawerName.Substring(indexOfLastNumericalParentheses).TrimStart(new char[] { '(' }).TrimEnd(new char[] { ')' }), out numericalValue))
                {
                    containsNumericalParentheses = true;
                }
            }

            if (containsNumericalParentheses)
            {
                drawerNameWithoutNumericalValue = drawerName.Remove(indexOfLastNumericalParentheses);
            }
            else
            {
                drawerNameWithoutNumericalValue = drawerName;
            }


            return drawerNameWithoutNumericalValue + string.Format("({0})", numericalValue + 1);
        }

        /// <summary>
        /// Splits a folder's files into the folder's own meta file, the data files, and the meta
        /// files paired with a data file. A "&lt;name&gt;.xml" counts as a meta file only when a
        /// file named "&lt;name&gt;" lies beside it; an unmatched ".xml" file is imported as
        /// ordinary data. Names are compared without regard to case throughout.
        /// </summary>
        private static DirectoryFiles SetupFilesToImport(List<FileInfo> files, string directoryFileName)
        {
            var directoryFiles = new DirectoryFiles();

            files.Sort((f1, f2) => f1.FullName.CompareTo(f2.FullName));
            // Descending order puts "b.doc.xml" ahead of "b.doc", because a longer name with the
            // same start sorts after the shorter one, so the pairing loop below meets a meta file
            // before its data file. Example: "c.pdf", "b.doc.xml", "b.doc" → c.pdf is data, and
            // b.doc.xml pairs with b.doc.
            files.Reverse();

            var directoryMetaFile = files.Find(f => Path.GetFileName(f.FullName).ToLower() == string.Format("{0}.xml", directoryFileName.ToLower()));

            if (directoryMetaFile != null)
            {
                directoryFiles.DirectoryMetaFile = directoryMetaFile;
                files.Remove(directoryMetaFile);
            }

            var keepLoopingThroughFiles = files.Count > 0;

            // Remove sets where the meta file is named (filename).ext.xml and there is a match for (filename).ext and (filename).ext.ext.xml
            while (keepLoopingThroughFiles)
            {
                // Each pass scans from the start and stops at the first ".xml.xml" file to drop;
                // the while then starts a fresh pass over the shorter list. The flag is cleared
                // when a pass reaches the last index, so a pass that drops nothing ends the loop.
                // Example: with "r", "r.xml" and "r.xml.xml" all present, "r.xml.xml" is dropped
                // and "r.xml" is left as the meta file of "r".
                for (var i = 0; i < files.Count; i++)
                {
                    if (i == files.Count - 1)
                        keepLoopingThroughFiles = false;

                    var fileName = Path.GetFileName(files[i].FullName).ToLower();

                    if (fileName.EndsWith(".xml.xml"))
                    {
                        var dataFile1 = files.Find(f => Path.GetFileName(f.FullName).ToLower() == fileName.Substring(0, fileName.Length - 4).ToLower());
                        var dataFile2 = files.Find(f => Path.GetFileName(f.FullName).ToLower() == fileName.Substring(0, fileName.Length - 8).ToLower());

                        if (dataFile1 != null && dataFile2 != null)
                        {
                            files.Remove(files[i]);
                            break;
                        }
                    }
                }
            }


            // Takes files from the front of the list. files[0] is a meta file when its name
            // without ".xml" matches another file still in the list. The data file is removed
            // first, and files[0] is still the meta file afterwards because the data file sorts
            // after it.
            while (files.Count > 0)
            {
                var fileName = Path.GetFileName(files[0].FullName).ToLower();

                if (fileName.EndsWith(".xml"))
                {
                    var dataFile = files.Find(f => Path.GetFileName(f.FullName).ToLower() == fileName.Substring(0, fileName.Length - 4).ToLower());

                    if (dataFile != null)
                    {
                        directoryFiles.DataFiles.Add(dataFile);
                        files.Remove(dataFile);
                        directoryFiles.MetaFiles.Add(files[0]);
                        files.Remove(files[0]);

                        continue;
                    }
                }

                directoryFiles.DataFiles.Add(files[0]);
                files.Remove(files[0]);
            }

            return directoryFiles;
        }

        /// <summary>
        /// Picks the profile for one folder or file. With applyProfileToAll, or with no meta file,
        /// the default is used. Otherwise the meta file's profile ID must be in availableProfiles,
        /// or the default is used, and any attribute that the matching server profile lacks is
        /// dropped. Any read or parse error, a missing element included, also yields the default.
        /// Only ID and Value are read for each attribute; its type and display name in the file are
        /// ignored.
        /// </summary>
        private static AldenoProfile GetProfileFromXML(FileInfo metaDataFile, bool applyProfileToAll, AldenoProfile defaultProfile)
        {
            if (applyProfileToAll) return defaultProfile;

            AldenoProfile profile = null;

            try
            {
                if (metaDataFile != null)
                {
                    var xDocument = XDocument.Parse(File.ReadAllText(metaDataFile.FullName));

                    // Reads back the layout written by DocProfileToXML; each attribute keeps only
                    // its ID and value.
                    profile = new AldenoProfile
                    {
                        ProfileID = long.Parse(xDocument.Root.Element("Profile").Element("ID").Value),
                        DisplayName = xDocument.Root.Element("Profile").Element("DisplayName").Value,
                        Attributes = xDocument.Root.Element("Profile").Element("Attributes").Elements().ToList().
                            ConvertAll(a => new AldenoAttribute(long.Parse(a.Element("ID").Value), a.Element("Value").Value))
                    };

                    // A profile ID the server does not know falls back to the default instead of
                    // failing the item.
                    if (!availableProfiles.Exists(p => p.ProfileID == profile.ProfileID))
                    {
                        return defaultProfile;
                    }

                    var matchingProfile = availableProfiles.Find(p => p.ProfileID == profile.ProfileID);

                    // Collected first and removed afterwards, because a List cannot be changed
                    // while it is being enumerated.
                    var profilesToRemove = new List<AldenoAttribute>();

                    foreach (var attribute in profile.Attributes)
                    {
                        if (!matchingProfile.Attributes.Exists(a => a.AttributeID == attribute.AttributeID))
                        {
                            profilesToRemove.Add(attribute);
                        }
                    }

                    foreach (var attributeToRemove in profilesToRemove)
                    {
                        profile.Attributes.Remove(attributeToRemove);
                    }

                }
                else
                {
                    profile = defaultProfile;
                }
            }
            catch
            {
                profile = defaultProfile;
            }

            return profile;
        }

        /// <summary>
        /// Creates a drawer and returns its new DocID, or -1 when it was skipped or failed. On a
        /// DuplicateName fault it retries with the next name from GetNonDuplicateName. When
        /// duplicates are to be skipped, it instead returns -1 quietly, with no message. Example: a
        /// folder "Box", with "Box" and "Box(1)" already in the cabinet, is saved as "Box(2)" on
        /// the third try. Any other failure, including a null result from the callback, adds
        /// errorMessage.
        /// </summary>
        private static long SaveDrawer(string fullName, string drawerName, AldenoProfile profile,
            List<AldenoDocPermissions> permissions, long parentID, ref List<string> messages, ImportData importData)
        {
            var docID = -1L;
            var errorMessage = string.Format(ResourceUtility.RetrieveResource("ErrorImportingDrawer"), fullName);

            var doc = new AldenoDrawer
            {
                CabinetID = importData.CabinetID,
                ParentID = parentID,
                ProfileID = profile.ProfileID,
                Profile = profile,
                AllUserPermissions = permissions,
                CreatedByUserID = importData.CurrentUserID,
                ModifiedByUserID = importData.CurrentUserID
            };

            var nonDuplicateName = drawerName;
            var duplicateDrawer = false;

            try
            {
                do
                {

                    // Checked at the top of the following pass, so a drawer is skipped only after
                    // the server has reported a clash.
                    if (duplicateDrawer && importData.SkipDuplicateNamedDrawers)
                        return docID;

                    // The first pass always uses the folder name; later passes step on from the
                    // last name tried, not from the original.
                    nonDuplicateName = (duplicateDrawer) ? GetNonDuplicateName(nonDuplicateName) : drawerName;
                    doc.DisplayName = nonDuplicateName;
                    try
                    {
                        // Reset before each attempt, so the loop ends unless this attempt hits
                        // another duplicate.
                        duplicateDrawer = false;
                        // The returned drawer replaces doc and, on success, carries the DocID
                        // assigned by the server. A null result leaves doc null and ends the loop.
                        doc = importData.ImportDrawer(doc);
                    }
                    catch (FaultException<AldenoServerError> exception)
                    {
                        if (exception.Detail.Error == AldenoServerError.ErrorCode.DuplicateName)
                        {
                            DebugLogger.WriteException(exception);
                            duplicateDrawer = true;
                        }
                        else
                            throw;
                    }


                } while (duplicateDrawer);

                if (doc == null)
                {
                    messages.Add(errorMessage);
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, errorMessage);
                }
                else
                {
                    docID = doc.DocID;
                    if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                    {
                        // The folder's full path is recorded, which lets CreateImportDocAuditLog
                        // notice that the drawer was renamed.
                        CreateImportDocAuditLog(importData.CreateImportDocAuditLog, doc, fullName, importData.CurrentUserID);
                    }
                }
            }
            catch (Exception exception)
            {
                messages.Add(errorMessage);
                DebugLogger.WriteExceptionWithComments(exception, errorMessage);
            }

            return docID;
        }

        /// <summary>
        /// Default ImportDrawer callback. DuplicateName faults are rethrown so SaveDrawer can retry
        /// with a new name. Other server faults go to the error handler and, like a connection
        /// failure, end in a null return. Any other exception is rethrown after the client is
        /// closed.
        /// </summary>
        private static AldenoDrawer ClientSideImportDrawer(AldenoDrawer drawer)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    return serverClient.DocSaveDrawerToDB(drawer);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in ClientSideImportDrawer()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    if (exception.Detail.Error == AldenoServerError.ErrorCode.DuplicateName)
                        throw;
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return null;
        }

        /// <summary>
        /// Creates a directory doc under parentID, named after the local folder, and returns its
        /// DocID, or -1 with an error message when the callback returns null or throws. Unlike
        /// SaveDrawer, it does not rename on a duplicate.
        /// </summary>
        private static long SaveDirectory(DirectoryInfo directoryInfo, AldenoProfile profile,
            List<AldenoDocPermissions> permissions, long parentID, ref List<string> messages, ImportData importData)
        {
            var docID = -1L;
            var errorMessage = string.Format(ResourceUtility.RetrieveResource("ErrorImportingDirectory"), directoryInfo.FullName);

            var doc = new AldenoDirectory
            {
                CabinetID = importData.CabinetID,
                ParentID = parentID,
                DisplayName = Path.GetFileName(directoryInfo.FullName),
                ProfileID = profile.ProfileID,
                Profile = profile,
                AllUserPermissions = permissions,
                CreatedByUserID = importData.CurrentUserID,
                ModifiedByUserID = importData.CurrentUserID
            };

            try
            {
                doc = importData.ImportDirectory(doc);
                // A null result comes from a connection failure or a server fault already passed
                // to the error handler.
                if (doc == null)
                {
                    messages.Add(errorMessage);
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, errorMessage);
                }
                else
                {
                    docID = doc.DocID;
                    if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                    {
                        CreateImportDocAuditLog(importData.CreateImportDocAuditLog, doc, directoryInfo.FullName, importData.CurrentUserID);
                    }
                }
            }
            catch (Exception exception)
            {
                messages.Add(errorMessage);
                DebugLogger.WriteExceptionWithComments(exception, errorMessage);
            }

            return docID;
        }

        /// <summary>
        /// Default ImportDirectory callback: returns the saved directory, or null after a
        /// connection failure or a server fault (which goes to the error handler first).
        /// </summary>
        private static AldenoDirectory ClientSideImportDirectory(AldenoDirectory directory)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    return serverClient.DocSaveDirectoryToDB(directory);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in ClientSideImportDirectory()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return null;
        }

        /// <summary>
        /// Uploads one local file as a file doc under parentID. The file is read through a
        /// ProgressStream whose BytesRead event feeds stream_BytesRead, so status updates follow
        /// the upload. Only a non-null result counts toward filesImported and fires
        /// UpdateImportedFilesStatus; a null result or any exception adds errorMessage.
        /// </summary>
        private static void SaveFile(int instancePort, FileInfo file, AldenoProfile profile, List<AldenoDocPermissions> permissions, long parentID,
            ref List<string> messages, ImportData importData, ref long filesImported)
        {
            var errorMessage = string.Format(ResourceUtility.RetrieveResource("ErrorImportingFile"), file.FullName);

            try
            {
                var reportingFileStream = new ProgressStream(File.OpenRead(file.FullName));
                // The handler reads the Doc property, which is set just below, before the stream
                // goes to ImportFile and any byte is read.
                reportingFileStream.BytesRead += stream_BytesRead;

                // Every file is sent with the same ExistingDocID and Action values. SizeInBytes
                // comes from the stream's length, and FileMoveHash is computed from the file's
                // full path and then reported with each status update.
                var fileStream = new AldenoFileStream(instancePort)
                {
                    File = new AldenoFile
                    {
                        DisplayName = Path.GetFileName(file.FullName),
                        CabinetID = importData.CabinetID,
                        ParentID = parentID,
                        ProfileID = profile.ProfileID,
                        Profile = profile,
                        AllUserPermissions = permissions,
                        ExistingDocID = -1,
                        SizeInBytes = reportingFileStream.Length,
                        FileMoveHash = PasswordHasher.ComputePasswordHash(file.FullName),
                    },
                    Stream = reportingFileStream,
                    Action = ActionToExisting.None,
                    UserID = importData.CurrentUserID
                };

                reportingFileStream.Doc = fileStream.File;
                var outFile = importData.ImportFile(fileStream);
                // Closed through fileStream.Stream, the same ProgressStream, once the upload call
                // returns.
                fileStream.Stream.Close();
                if (outFile == null)
                {
                    messages.Add(errorMessage);
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, errorMessage);
                }
                else
                {
                    if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                    {
                        CreateImportDocAuditLog(importData.CreateImportDocAuditLog, outFile.File, file.FullName, importData.CurrentUserID);
                    }

                    // The count reaches this method through the ref chain from the worker in
                    // ImportFromWindows, so it is the running total for the whole import, not for
                    // one folder.
                    filesImported++;

                    if (UpdateImportedFilesStatus != null)
                    {
                        UpdateImportedFilesStatus(filesImported);
                    }
                }
            }
            catch (Exception exception)
            {
                messages.Add(errorMessage);
                DebugLogger.WriteExceptionWithComments(exception, errorMessage);
            }
        }

        /// <summary>
        /// Default ImportFile callback: returns the server's reply, or null after a connection
        /// failure or a server fault handled by the error handler; other exceptions are rethrown.
        /// </summary>
        private static AldenoFileMessage ClientSideImportFile(AldenoFileStream fileStream)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    return serverClient.DocStoreFile(fileStream);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in ClientSideImportFile()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch
                {
                    throw;
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return null;
        }

        /// <summary>
        /// Turns each read on the upload stream into a file-move status update that carries the
        /// doc's ID, name and hash, plus the stream's length and position. The sender must be a
        /// ProgressStream whose Doc has been set, as SaveFile does.
        /// </summary>
        static void stream_BytesRead(object sender, ProgressStreamReportEventArgs args)
        {
            var doc = (sender as ProgressStream).Doc;

            AldenoUtil.RunFileMoveStatusUpdateHandler(new UpdateFileStatusArgs(doc.DocID,
                                                                            doc.DisplayName,
                                                                            args.StreamLength,
                                                                            args.StreamPosition,
                                                                            false,
                                                                            doc.FileMoveHash,
                                                                            false));
        }

        /// <summary>
        /// Set by the client entry point of ImportFromWindows and cleared when the three-argument
        /// ImportFromWindows finishes.
        /// </summary>
        public static bool importCurrentlyRunningOnClient = false;

        /// <summary>
        /// Default GetAllProfiles callback. A null return, after a connection failure or a server
        /// fault, makes ImportFromWindows stop with the no-profiles error.
        /// </summary>
        private static List<AldenoProfile> ClientSideGetAllProfiles()
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    return new List<AldenoProfile>(serverClient.DocGetAllProfiles());
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in ClientSideGetAllProfiles()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return null;
        }

        /// <summary>
        /// Builds the detail text for an Import audit entry and hands it to the supplied callback.
        /// For a drawer whose saved name differs from the folder name, as after a duplicate rename,
        /// the detail first notes the clash between the two names, then a blank line, then the
        /// Windows path. Exceptions are swallowed, and a false result or failed save is only
        /// written to the debug log, so auditing never fails an import.
        /// </summary>
        private static void CreateImportDocAuditLog(Func<AldenoDoc, AldenoAuditLogItem, StringBuilder, long, bool> FCreateImportDocAuditLog, AldenoDoc doc, string fullPath, long currentUserID)
        {
            var logSaved = false;

            try
            {
                AldenoAuditLogItem item;

                if (doc.DocType == DocType.Drawer)
                {
                    item = AldenoAuditLogItem.Drawers;
                }
                else if (doc.DocType == DocType.Directory)
                {
                    item = AldenoAuditLogItem.Folders;
                }
                else
                {
                    item = AldenoAuditLogItem.Files;
                }

                var detail = new StringBuilder();

                if (item == AldenoAuditLogItem.Drawers && doc.DisplayName != Path.GetFileName(fullPath))
                {
                    detail.AppendLine(string.Format(ResourceUtility.RetrieveResource("ImporterNamingConflict"), Path.GetFileName(fullPath), doc.DisplayName));
                    detail.AppendLine();
                }

                detail.AppendLine(string.Format(ResourceUtility.RetrieveResource("WindowsPath"), fullPath));

                logSaved = FCreateImportDocAuditLog(doc, item, detail, currentUserID);
            }
            catch
            {
            }

            if (!logSaved)
            {
                DebugLogger.WriteLine(typeof(AldenoImportExport).Name + ".CreateImportDocAuditLog()",
                    string.Format("Failed to create audit log for '{0}'.", fullPath));
            }
        }

        /// <summary>
        /// Default audit callback: returns the server's result, or false on any failure. Server
        /// faults are also logged and passed to the error handler.
        /// </summary>
        private static bool ClientSideCreateImportDocAuditLog(AldenoDoc doc, AldenoAuditLogItem item, StringBuilder detail, long currentUserID)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    return serverClient.AuditAddDocLog(doc.DocID, doc.CabinetID, item, AldenoAuditLogAction.Import, detail.ToString());
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Failed to talk to server in ClientSideCreateImportDocAuditLog");
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, string.Format("{0} in ClientSideCreateImportDocAuditLog", exception.Detail.Error));
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch
                {
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return false;
        }

        /// <summary>
        /// Default backup callback that asks the server to back up the doc. Every failure is logged
        /// or swallowed, so a backup problem never interrupts the import.
        /// </summary>
        private static void ClientSideSaveDocToBackupQueue(long docId)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    serverClient.BackupItem(docId, true);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Failed to talk to server in ClientSideCreateImportDocAuditLog");
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, string.Format("{0} in ClientSideCreateImportDocAuditLog", exception.Detail.Error));
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch
                {
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }
        }

        #region CSV

        /// <summary>
        /// Creates or updates one drawer per CSV row in the given cabinet, fills the shared
        /// profile's attributes from the mapped columns, and returns a summary followed by any
        /// detail messages. windowsDirectoryPath is the path of the CSV file. The file is read
        /// twice: once to count rows for progress and once to import them. A parse error in either
        /// pass stops the import, counts one error and adds a message; rows already handled stay
        /// saved.
        /// </summary>
        public static List<string> ImportDrawersFromCSV(string windowsDirectoryPath, int instancePort, AldenoCabinet cabinet,
            int drawerNameMappingIndex, string drawerNameMapping, bool skipDuplicateDrawers, bool useFirstLineAsHeader,
            List<AldenoImportMappingModel> decorators, AldenoProfile profile, long currentUserID)
        {
            var rowIndex = -1L;
            long totalRows = 0;
            long drawersImported = 0;
            long drawersSkipped = 0;
            long drawersUpdated = 0;
            long drawerErrors = 0;
            var allUserPermissions = ClientPermissionsManager.GetInstance(instancePort).GetPermissionsSetForImportedItem(currentUserID);
            var messages = new List<string>();

            // Must run before any row is saved, because SaveDrawerForCSV uses this set to choose
            // between create and update.
            LoadSelectedCabinetDrawersForCSV(cabinet);

            try
            {
                using (var csv = new CsvReader(new StreamReader(windowsDirectoryPath), useFirstLineAsHeader))
                {
                    // Both readers use the same settings, so the counted rows match the imported
                    // rows: malformed data throws, short rows read as empty fields, and empty
                    // lines are skipped.
                    csv.DefaultParseErrorAction = ParseErrorAction.ThrowException;
                    csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
                    csv.SkipEmptyLines = true;

                    while (csv.ReadNextRecord())
                    {
                        totalRows++;
                    }
                }

                if (UpdateImportStatus != null)
                {
                    // rowIndex starts at -1, so listeners first see -1 of N. It reaches N-1 after
                    // the last row, whether that row was imported, skipped or rejected.
                    UpdateImportStatus(rowIndex, totalRows);
                }

                using (var csv = new CsvReader(new StreamReader(windowsDirectoryPath), useFirstLineAsHeader))
                {
                    var fieldIndex = -1;
                    var fieldValueIndex = -1;

                    csv.DefaultParseErrorAction = ParseErrorAction.ThrowException;
                    csv.MissingFieldAction = MissingFieldAction.ReplaceByEmpty;
                    csv.SkipEmptyLines = true;

                    if (useFirstLineAsHeader)
                    {
                        // The headers must be read before GetFieldIndex can resolve column names.
                        csv.GetFieldHeaders();
                        // The mapping's first and last characters are dropped to get the column
                        // name; a mapping "[Client]" looks up the header "Client". An unknown
                        // column gives index -1, and every drawer name is then empty.
                        var fieldName = drawerNameMapping.Substring(1, drawerNameMapping.Length - 2);
                        fieldValueIndex = csv.GetFieldIndex(fieldName);
                    }
                    else
                    {
                        fieldValueIndex = drawerNameMappingIndex;
                    }

                    while (csv.ReadNextRecord())
                    {
                        var attributeCounter = 0;

                        // rawDrawerName keeps the cell as read, for the error message, while
                        // drawerName may be trimmed below.
                        var rawDrawerName = (fieldValueIndex == -1) ? (string.Empty) : (csv[fieldValueIndex]);
                        var drawerName = (fieldValueIndex == -1) ? (string.Empty) : (csv[fieldValueIndex]);

                        var errorMessage = DirectoryExt.IsWindowsSafeName(drawerName, false);

                        if (errorMessage != string.Empty)
                        {
                            // Leading or trailing periods are the one fault repaired here: dots
                            // and then whitespace are trimmed until that error is gone, so ".
                            // .Archive." becomes "Archive". Any other fault, or one still present
                            // after trimming, rejects the row with a message and an error count.
                            while (DirectoryExt.IsWindowsSafeName(drawerName, false) == ResourceUtility.RetrieveResource("DirectoryExtIsWindowsSafeCannotHaveLeadingOrTrailingPeriods"))
                            {
                                drawerName = drawerName.Trim(new char[] { '.' }).Trim();
                            }
                            errorMessage = DirectoryExt.IsWindowsSafeName(drawerName, false);

                            if (errorMessage != string.Empty)
                            {
                                messages.Add(string.Format(ResourceUtility.RetrieveResource("UserControlImportFromCSVDrawerNameIsNotValid"), rawDrawerName, errorMessage));
                                drawerErrors++;

                                rowIndex++;

                                if (UpdateImportStatus != null)
                                {
                                    UpdateImportStatus(rowIndex, totalRows);
                                }

                                continue;
                            }
                        }

                        // The same profile object is reused for every row, so the previous row's
                        // values are cleared first. A column that is unmapped or fails to convert
                        // leaves its attribute empty.
                        profile.Attributes.ForEach(a => a.Value = string.Empty);

                        // Decorators match profile.Attributes by position. The counter advances
                        // for every decorator, unmapped ones included, so the two lists must be in
                        // the same order.
                        foreach (var decorator in decorators)
                        {
                            // Mappings[1] is the choice that keeps the existing drawer's value.
                            // SaveDrawerForCSV copies those values in when it updates an existing
                            // drawer; a new drawer gets them empty.
                            if (decorator.SelectedMapping != decorator.Mappings[1])
                            {
                                if (useFirstLineAsHeader)
                                {
                                    string fieldName = decorator.SelectedMapping.Substring(1, decorator.SelectedMapping.Length - 2);
                                    fieldIndex = csv.GetFieldIndex(fieldName);
                                }
                                else
                                {
                                    // Without headers, the list position minus two is the column
                                    // number: Mappings[2] reads column 0 and Mappings[3] reads
                                    // column 1.
                                    fieldIndex = decorator.Mappings.IndexOf(decorator.SelectedMapping) - 2;
                                }

                                var rawFieldValue = fieldIndex == -1 ? string.Empty : csv[fieldIndex];
                                // Indexing by attributeCounter requires the profile to have at
                                // least as many attributes as there are decorators.
                                var attributeType = profile.Attributes[attributeCounter].Type;

                                if (attributeType == AldenoAttributeType.Text)
                                {
                                    profile.Attributes[attributeCounter].Value = rawFieldValue;
                                }
                                else if (attributeType == AldenoAttributeType.Date)
                                {
                                    DateTime attributeValue;

                                    if (DateTime.TryParse(rawFieldValue, out attributeValue))
                                    {
                                        // A parsed date is stored with DateTime.ToString() in the
                                        // current culture; an unparsable date leaves the value
                                        // empty.
                                        profile.Attributes[attributeCounter].Value = attributeValue.ToString();
                                    }
                                }
                                else if (attributeType == AldenoAttributeType.Number)
                                {
                                    double attributeValue;

                                    if (double.TryParse(rawFieldValue, out attributeValue))
                                    {
                                        // The round-trip "R" format keeps every digit of the
                                        // parsed number; text that does not parse leaves the value
                                        // empty.
                                        profile.Attributes[attributeCounter].Value = attributeValue.ToString("R");
                                    }
                                }
                                else if (attributeType == AldenoAttributeType.List)
                                {
                                    try
                                    {
                                        // The attribute's Data is XML whose ListData root holds
                                        // the allowed values. A cell matches a value without
                                        // regard to case, and the list's own spelling is stored,
                                        // so "red" becomes "Red". No match, or Data that cannot be
                                        // read, leaves the value empty.
                                        var attributeDataValues = XDocument.Parse(profile.Attributes[attributeCounter].Data).Elements("ListData").Elements().ToList();

                                        foreach (var attributeDataValue in attributeDataValues)
                                        {
                                            if (attributeDataValue.Value.ToLower() == rawFieldValue.ToLower())
                                            {
                                                profile.Attributes[attributeCounter].Value = attributeDataValue.Value;
                                                break;
                                            }
                                        }
                                    }
                                    catch { }
                                }
                            }

                            attributeCounter++;
                        }

                        // Each row yields one outcome and adds to exactly one counter.
                        var result = SaveDrawerForCSV(drawerName, profile, allUserPermissions, skipDuplicateDrawers,
                            decorators, cabinet, ref messages);

                        switch (result)
                        {
                            case DrawerImportResultType.Imported:
                                drawersImported++;
                                break;

                            case DrawerImportResultType.Updated:
                                drawersUpdated++;
                                break;

                            case DrawerImportResultType.Skipped:
                                drawersSkipped++;
                                break;

                            case DrawerImportResultType.Error:
                                drawerErrors++;
                                break;
                        }

                        rowIndex++;

                        if (UpdateImportStatus != null)
                        {
                            UpdateImportStatus(rowIndex, totalRows);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Reached on a parse error or any other exception outside SaveDrawerForCSV; the
                // remaining rows are not read.
                DebugLogger.WriteExceptionWithComments(exception, "Error with CSV file.");
                messages.Add(string.Format("{0}: {1}", ResourceUtility.RetrieveResource("UserControlImportFromCSVErrorWithCSVFile"), exception.Message));
                drawerErrors++;
            }

            if (drawerErrors > 0)
            {
                // The lines are inserted at the top in reverse, so the list reads: the imported,
                // updated, skipped and error counts, then a blank line and an "Errors:" heading
                // when there were errors, then the detail messages in the order they arose.
                messages.Insert(0, string.Format("{0}:", ResourceUtility.RetrieveResource("Errors")));
                messages.Insert(0, string.Empty);
            }

            messages.Insert(0, string.Format(ResourceUtility.RetrieveResource("UserControlImportFromCSVDrawerErrors"), drawerErrors));
            messages.Insert(0, string.Format(ResourceUtility.RetrieveResource("UserControlImportFromCSVDrawersSkipped"), drawersSkipped));
            messages.Insert(0, string.Format(ResourceUtility.RetrieveResource("UserControlImportFromCSVDrawersUpdated"), drawersUpdated));
            messages.Insert(0, string.Format(ResourceUtility.RetrieveResource("UserControlImportFromCSVDrawersImported"), drawersImported));

            return messages;
        }

        /// <summary>
        /// Saves the drawer for one row. A name not in cabinetDrawerNamesForCSV becomes a new
        /// top-level drawer and is added to the set; a known name is either skipped or updated in
        /// place with the row's profile. Keep-existing attributes (Mappings[1]) take their values
        /// from the drawer's current profile before saving. Connection failures and server faults
        /// return Error with no message; any other exception also adds a message.
        /// </summary>
        private static DrawerImportResultType SaveDrawerForCSV(string drawerName, AldenoProfile profile, List<AldenoDocPermissions> permissions, bool skipDuplicateDrawers,
            List<AldenoImportMappingModel> decorators, AldenoCabinet cabinet, ref List<string> messages)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    // Names are compared lower-cased, so "Archive" and "ARCHIVE" in a CSV refer to
                    // the same drawer.
                    if (!cabinetDrawerNamesForCSV.ContainsKey(drawerName.ToLower()))
                    {
                        var doc = new AldenoDrawer();
                        doc.CabinetID = cabinet.CabinetID;
                        doc.ParentID = -1;
                        doc.DisplayName = drawerName;
                        doc.ProfileID = profile.ProfileID;
                        doc.Profile = profile;
                        doc.AllUserPermissions = permissions;
                        doc = serverClient.DocSaveDrawerToDB(doc);
                        // Added under the name the server returned, so later rows with that name
                        // update this drawer instead of creating another.
                        cabinetDrawerNamesForCSV.Add(doc.DisplayName.ToLower(), 0);

                        if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                        {
                            CreateImportDrawerFromCSVAuditLog(serverClient, doc, drawerName, string.Empty);
                        }

                        return DrawerImportResultType.Imported;
                    }

                    // Skipping is decided from the local name set, with no server call.
                    if (skipDuplicateDrawers)
                    {
                        return DrawerImportResultType.Skipped;
                    }

                    // The lookup uses the row's name as given; if the server finds nothing, the
                    // exception below turns the row into an Error.
                    var existingDrawer = serverClient.DocGetDrawerByNameAndCabinetId(drawerName, cabinet.CabinetID);

                    if (existingDrawer == null)
                    {
                        throw new Exception(string.Format(ResourceUtility.RetrieveResource("UnableToUpdateExistingDrawer"), drawerName));
                    }

                    // Profile data is read only to copy keep-existing values; if it comes back
                    // null, those attributes keep the empty values set for this row.
                    var existingProfile = serverClient.DocGetProfileData(existingDrawer.DocID, -1);

                    if (existingProfile != null)
                    {
                        foreach (var decorator in decorators)
                        {
                            if (decorator.SelectedMapping == decorator.Mappings[1])
                            {
                                var existingAttribute = existingProfile.Attributes.Find(a => a.AttributeID == decorator.Attribute.AttributeID);

                                if (existingAttribute != null)
                                {
                                    var newAttribute = profile.Attributes.Find(a => a.AttributeID == existingAttribute.AttributeID);

                                    if (newAttribute != null)
                                    {
                                        newAttribute.Value = existingAttribute.Value;
                                    }
                                }
                            }
                        }
                    }

                    // The row's profile replaces the drawer's profile completely; only the
                    // keep-existing attributes copied above keep their old values.
                    existingDrawer.Profile = profile;
                    existingDrawer.ProfileID = profile.ProfileID;
                    existingDrawer.Profile.DocID = existingDrawer.DocID;
                    existingDrawer = serverClient.DocSaveDrawerToDB(existingDrawer);

                    if (ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).CanTrackAuditLogs())
                    {
                        CreateImportDrawerFromCSVAuditLog(serverClient, existingDrawer, drawerName, ResourceUtility.RetrieveResource("AldenoImportExportUpdatedExistingDrawer"));
                    }

                    return DrawerImportResultType.Updated;
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in SaveDrawerForCSV()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                catch (Exception exception)
                {
                    DebugLogger.WriteExceptionWithComments(exception, "Error importing drawer");
                    messages.Add(string.Format(ResourceUtility.RetrieveResource("UserControlImportFromWindowsErrorImportingDocument"), ResourceUtility.RetrieveResource("DocTypeDrawer"), drawerName));
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }

            return DrawerImportResultType.Error;
        }

        /// <summary>
        /// Refills cabinetDrawerNamesForCSV with the cabinet's drawer names, lower-cased, replacing
        /// the set's earlier contents once the server call returns.
        /// </summary>
        private static void LoadSelectedCabinetDrawersForCSV(AldenoCabinet cabinet)
        {
            using (var serverClient = ServerTaskClientExt.GetServerTaskClient())
                try
                {
                    var drawers = serverClient.DocGetAllDrawersByCabinet(cabinet.CabinetID, string.Empty, false);

                    cabinetDrawerNamesForCSV.Clear();

                    foreach (var drawer in drawers)
                    {
                        cabinetDrawerNamesForCSV.Add(drawer.DisplayName.ToLower(), 0);
                    }
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine(typeof(AldenoImportExport).Name, "Failed to talk to server in LoadSelectedCabinetDrawersForCSV()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
                finally
                {
                    if (serverClient != null) serverClient.Close();
                }
        }

        /// <summary>
        /// Writes an ImportFromCSV audit entry through the caller's open client. Any failure is
        /// only logged, so an audit problem does not turn a saved drawer into an Error result.
        /// </summary>
        private static void CreateImportDrawerFromCSVAuditLog(ServerTasksClient client, AldenoDoc doc, string drawerName, string detail)
        {
            try
            {
                client.AuditAddDocLog(doc.DocID, doc.CabinetID, AldenoAuditLogItem.Drawers, AldenoAuditLogAction.ImportFromCSV, detail);
            }
            catch (Exception exception)
            {
                DebugLogger.WriteExceptionWithComments(exception, string.Format("Failed to create audit log for '{0}'.", drawerName));
            }
        }

        #endregion
    }
}
