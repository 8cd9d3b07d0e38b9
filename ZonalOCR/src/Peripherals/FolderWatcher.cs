/*
 * Watches a folder tree and hands each new file path to a callback once. FolderWatcher combines a
 * FileSystemWatcher, a startup scan and an optional timer. The timer reports the folder going
 * missing and rebuilds the watcher when the folder comes back or still holds files.
 * FolderWatcherManager is a lazily created single instance that runs one watcher on the configured
 * path. For each new file it waits until the file can be opened exclusively, copies it to a
 * mirrored path under a temp folder, and sends the temp path to OCR on the UI thread. When
 * processing ends, DeleteFileFromWatchedFolder maps the temp path back and deletes the original,
 * and the delete event then clears that path's entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Timers;
using ZonalOCR.Helpers;

namespace ZonalOCR.Peripherals
{
    public class FolderWatcher: IDisposable
    {
        /// <summary>
        /// Static, so all watchers share it. Keys are full file paths. The value is false once the
        /// path is handed to the callback and true after AfterFileProcessed. Only a Deleted event
        /// removes an entry, so repeated Created or Changed events for a known path are ignored.
        /// </summary>
        private static Dictionary<string, bool> processingFiles = new Dictionary<string, bool>();

        private Action<string> onNewFile;
        private Action onFolderUnavailable;
        private Action<string> afterProcessed;

        private FileSystemWatcher watcher;
        private Timer checkPathTimer;

        public string Path { get; set; }
        private bool isPathUnavailable;
        /// <summary>
        /// Milliseconds; TimerInitialize replaces this only with a positive interval.
        /// </summary>
        private int checkPathInterval = 300000; //five minutes

        /// <summary>
        /// The constructor builds the watcher and the timer but enables neither; nothing is raised
        /// until Start is called.
        /// </summary>
        public FolderWatcher(string path, Action<string> fileAction, Action<string> afterProcessedAction, 
            bool checkFolderAvailable = false, Action unavailablePathAction = null, int? checkFolderAvailableInterval = null)
        {
            Path = path;
            onNewFile = fileAction;
            afterProcessed = afterProcessedAction;
            WatcherInitialize();
            if (checkFolderAvailable)
            {
                TimerInitialize(unavailablePathAction, checkFolderAvailableInterval);
            }
        }

        private void WatcherInitialize()
        {
            // Rebuilding disposes the previous watcher. Stop also stops the timer, so the caller
            // must call Start again to resume the timer.
            if (watcher != null)
            {
                Stop();
                watcher.Dispose();
                watcher = null;
            }

            // With a missing path the watcher stays null and the path is flagged unavailable.
            // Start then only runs the timer, which rebuilds the watcher once the folder appears.
            if (string.IsNullOrEmpty(Path) || !Directory.Exists(Path))
            {
                isPathUnavailable = true;
                return;
            }

            watcher = new FileSystemWatcher
            {
                Path = Path,
                IncludeSubdirectories = true,
                NotifyFilter = (NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.Size)
            };
            // The buffer size is given in bytes.
            watcher.InternalBufferSize = 16384; //16KB

            // Created and Changed go to the same handler, and the shared dictionary reduces the
            // several events of one file to a single dispatch.
            watcher.Changed += OnFileChanged;
            watcher.Created += OnFileChanged;
            watcher.Deleted += OnFileDeleted;
        }

        private void TimerInitialize(Action unavailablePathAction = null, int? checkFolderAvailableInterval = null)
        {
            if (checkFolderAvailableInterval.HasValue && checkFolderAvailableInterval.Value > 0)
            {
                checkPathInterval = checkFolderAvailableInterval.Value;
            }

            onFolderUnavailable = unavailablePathAction;
            // Timer.Elapsed runs on a thread pool thread, so the unavailable callback and any
            // rebuild run off the UI thread.
            checkPathTimer = new Timer(checkPathInterval);
            checkPathTimer.Elapsed += TimerElapsedEventHandler;
        }

        /// <summary>
        /// This scan catches files that existed before events were enabled; files already in the
        /// dictionary are skipped.
        /// </summary>
        private void CheckFolderOnStart()
        {
            if (!Directory.Exists(Path) || onNewFile == null)
            {
                return;
            }

            CheckWithSubFolders(Path);
        }

        private void CheckFilesInFolder(string directory)
        {
            var allFiles = Directory.GetFiles(directory);
            foreach (var allFile in allFiles)
            {
                NewFileIsAdded(allFile);
            }
        }

        /// <summary>
        /// The walk is depth first: a folder's own files are dispatched before those of its
        /// subfolders.
        /// </summary>
        private void CheckWithSubFolders(string directory)
        {
            CheckFilesInFolder(directory);
            string[] subfolders = Directory.GetDirectories(directory);
            foreach(var subfolder in subfolders)
            {
                CheckWithSubFolders(subfolder);
            }
        }

        private void NewFileIsAdded(string filename)
        {
            if (processingFiles.ContainsKey(filename))
            {
                return;
            }
            // The path is recorded before the callback runs, so an event for the same path raised
            // during the callback is ignored.
            processingFiles.Add(filename, false);

            if (onNewFile != null)
            {
                onNewFile(filename);
            }
        }

        /// <summary>
        /// Returns as soon as any folder at any depth has a file, without listing the rest of the
        /// tree.
        /// </summary>
        private bool DoesDirectoryContainFiles(string directory)
        {
            if (Directory.GetFiles(directory).Length > 0)
            {
                return true;
            }

            var subFolders = Directory.GetDirectories(directory);
            foreach (var subFolder in subFolders)
            {
                if (DoesDirectoryContainFiles(subFolder))
                {
                    return true;
                }
            }

            return false;
        }

        private void OnFileChanged(object sender, FileSystemEventArgs e)
        {
            NewFileIsAdded(e.FullPath);
        }

        private void OnFileDeleted(object sender, FileSystemEventArgs e)
        {
            if (processingFiles.ContainsKey(e.FullPath))
            {
                processingFiles.Remove(e.FullPath);
            }
        }


        /// <summary>
        /// For a missing folder that was available before, the handler reports once and returns;
        /// later ticks stay silent while it is still missing. For an existing folder that just
        /// reappeared or still holds files, it rebuilds the watcher and Start rescans, skipping
        /// known paths. For an existing empty folder that was already available, it does nothing.
        /// </summary>
        private void TimerElapsedEventHandler(object sender, ElapsedEventArgs e)
        {
            var di = new DirectoryInfo(Path);
            if (!di.Exists && !isPathUnavailable)
            {
                isPathUnavailable = true;
                if (onFolderUnavailable != null)
                {
                    onFolderUnavailable();
                }
                return;
            }

            if (di.Exists && (isPathUnavailable || DoesDirectoryContainFiles(di.FullName)))
            {
                WatcherInitialize();
                Start();
            }
            // The flag tracks this tick's state, so a folder that reappears with no files still
            // causes a rebuild on the next check.
            isPathUnavailable = !di.Exists;
        }

        /// <summary>
        /// The scan runs before events are enabled and the timer starts.
        /// </summary>
        public void Start()
        {
            // the process can be made even if files are added before start -> start checks folder
            CheckFolderOnStart();
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = true;
            }
            if (checkPathTimer != null)
            {
                checkPathTimer.Start();
            }
        }

        /// <summary>
        /// The file is marked processed even if it is already gone, but the after-processing
        /// callback runs only while the file still exists.
        /// </summary>
        public void AfterFileProcessed(string watchedFolderFile)
        {
            if (processingFiles.ContainsKey(watchedFolderFile))
            {
                processingFiles[watchedFolderFile] = true;
            }

            if (File.Exists(watchedFolderFile) && afterProcessed != null)
            {
                afterProcessed(watchedFolderFile);
            }
        }

        public void Stop()
        {
            if (watcher != null)
            {
                watcher.EnableRaisingEvents = false;
            }
            if (checkPathTimer != null)
            {
                checkPathTimer.Stop();
            }
        }

        /// <summary>
        /// Only the watcher is released here.
        /// </summary>
        public void Dispose()
        {
            if (watcher != null)
            {
                watcher.Dispose();
            }
        }
    }

    public class FolderWatcherManager
    {
        FolderWatcher watchedFolder;

        /// <summary>
        /// Milliseconds between the checks of whether a file is still locked.
        /// </summary>
        private const int WATCH_FOLDER_DELAY = 3000; //sleeping when file is in process - copying etc.

        private FolderWatcherManager()
        {
        }

        private static FolderWatcherManager instance;

        public static FolderWatcherManager GetInstance()
        {
            if (instance == null)
            {
                instance = new FolderWatcherManager();
            }
            return instance;
        }

        /// <summary>
        /// filePath is the temp copy's path; GetWatchedFilePath turns it back into the original
        /// path in the watched folder.
        /// </summary>
        public void DeleteFileFromWatchedFolder(string filePath)
        {
            LogHelper.Info("Watched Folder Manager: DeleteFileFromWatchedFolder");

            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            var watchedFolderFile = GetWatchedFilePath(filePath);
            if (watchedFolder != null)
            {
                watchedFolder.AfterFileProcessed(watchedFolderFile);
            }

            LogHelper.Info("Watched Folder Manager: DeleteFileFromWatchedFolder is finished");

        }

        /// <summary>
        /// The missing-folder note is shown but the watcher is still started, so its timer can pick
        /// the folder up later. Any exception is logged and not rethrown.
        /// </summary>
        public void Start()
        {
            try
            {
                LogHelper.Info("Watched Folder Manager: Start");
                if (string.IsNullOrEmpty(Properties.Settings.Default.WatchedFolderPath)
                    || !Directory.Exists(Properties.Settings.Default.WatchedFolderPath))
                {
                    ShowUnavailableFolderMessage();
                }

                Start(Properties.Settings.Default.WatchedFolderPath);
                LogHelper.Info("Watched Folder Manager: is started");
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogException(ex);
            }
        }

        /// <summary>
        /// Stops and disposes the watcher but keeps the reference; Start(path) replaces it.
        /// </summary>
        public void Stop()
        {
            LogHelper.Info("Watched Folder Manager: Stop");
            if (watchedFolder != null)
            {
                watchedFolder.Stop();
                watchedFolder.Dispose();
            }
            LogHelper.Info("Watched Folder Manager: is stopped");
        }


        /// <summary>
        /// A missing file counts as not locked. The file is opened for read and write with no
        /// sharing. Success on a file with content gives false. A sharing failure or other
        /// exception gives true. A file of zero length also gives true, so a file still being
        /// created keeps the caller waiting. A last-write time more than one second in the future
        /// skips the open and gives true.
        /// </summary>
        public static bool IsFileLocked(string fPath)
        {
            if (!File.Exists(fPath))
            {
                return false;
            }

            FileStream stream = null;

            try
            {
                var info = new FileInfo(fPath);
                var lastWriteTimeUTC = info.LastWriteTimeUtc;
                var workingTicks = lastWriteTimeUTC.Ticks;

                if (workingTicks < DateTime.UtcNow.AddMilliseconds(1000).Ticks)
                {
                    stream = info.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    if (stream != null && stream.Length > 0)
                    {
                        stream.Close();
                        return false;
                    }
                } 
            }
            catch (Exception)
            {
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            return true;
        }

        /// <summary>
        /// Runs on a thread pool task. It polls every 3000 ms until the file can be opened
        /// exclusively, then copies it to temp and posts the command on the UI thread. IsDelete
        /// keeps its default of true. A failure is logged and shown, and the file stays marked in
        /// the dictionary.
        /// </summary>
        private void AddFileToQueue(string filePath)
        {
            System.Threading.Tasks.Task.Run(() =>
            {
                LogHelper.Info("Watched Folder Manager: AddFileToQueue is started");
                try
                {
                    if (!File.Exists(filePath))
                    {
                        return;
                    }

                    while (IsFileLocked(filePath))
                    {
                        System.Threading.Thread.Sleep(WATCH_FOLDER_DELAY);
                    }

                    var tempFilePath = GetTempFilePath(filePath);

                    GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        //send to OCR
                        var messenger = GalaSoft.MvvmLight.Messaging.Messenger.Default;
                        var command = new PeripheralsCommand
                        {
                            Filenames = new List<string> { tempFilePath },
                            SourceType = Constants.SourceType.WatchedFolder,
                        };
                        messenger.Send(new Messaging.PeripheralsCommandReceived(command));
                    });
                }
                catch (Exception ex)
                {
                    ExceptionHandlingHelper.LogAndShow(ex, false);
                }
                LogHelper.Info("Watched Folder Manager: AddFileToQueue is finished");
            });

        }
        
        /// <summary>
        /// Also passed as the watcher's unavailable callback, which the timer calls off the UI
        /// thread, hence the dispatch.
        /// </summary>
        private void ShowUnavailableFolderMessage()
        {
            LogHelper.Info("Watched Folder Manager: ShowUnavailableFolderMessage");
            GalaSoft.MvvmLight.Threading.DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                Helpers.NoteHelper.ShowNote(Properties.Resources.Validation_WatchedFolderUnavailable);
            });
        }

        /// <summary>
        /// Deleting the original raises the watcher's Deleted event, which removes the path from
        /// the shared dictionary.
        /// </summary>
        public void AfterFileIsProcessed(string watchedFolderFile)
        {
            File.Delete(watchedFolderFile);
        }

        private void Start(string path)
        {
            // Stop disposes the old watcher before it is replaced, so two watchers do not dispatch
            // the same folder.
            if (watchedFolder != null)
            {
                Stop();
            }
            watchedFolder = new FolderWatcher(path, AddFileToQueue, AfterFileIsProcessed, 
                checkFolderAvailable: true, unavailablePathAction: ShowUnavailableFolderMessage);
            watchedFolder.Start();
        }

        static string WatchedFolderTempPath
        {
            get
            {
                // The folder is created on first use, so callers can rely on it existing.
                var watchedFolderPath = Path.Combine(Common.CommonParameters.Instance.TempFilesFolder, "WatchedFolder");
                if (!Directory.Exists(watchedFolderPath))
                {
                    Directory.CreateDirectory(watchedFolderPath);
                }

                return watchedFolderPath;
            }
        }

        private static string CreateSubDirectoriesInTempPath(FileInfo fi)
        {
            LogHelper.Info("Watched Folder Manager: CreateSubDirectoriesInTempPath");

            var sub = new Stack();
            var rootDir = fi.Directory;
            // The loop stops when the folder matches the setting, ignoring letter case and a
            // trailing separator.
            var watchedRoot = (Properties.Settings.Default.WatchedFolderPath ?? string.Empty)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Example: with C:\Scan watched, a file at C:\Scan\A\B\x.pdf pushes B, then A. Popping
            // gives A, then B, which builds WatchedFolder\A\B under the temp root.
            while ((rootDir != null) && !string.Equals(rootDir.FullName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar),
                watchedRoot, StringComparison.OrdinalIgnoreCase))
            {
                sub.Push(rootDir.Name);
                rootDir = rootDir.Parent;
            }

            var newPath = WatchedFolderTempPath;
            while (sub.Count > 0)
            {
                var d = sub.Pop() as string;
                if (d == null) continue;

                newPath = Path.Combine(newPath, d);
                if (!Directory.Exists(newPath))
                {
                    Directory.CreateDirectory(newPath);
                }
            }

            return newPath;
        }

        /// <summary>
        /// The copy keeps the original file name in the mirrored subfolder and overwrites any
        /// earlier copy with that name.
        /// </summary>
        static string GetTempFilePath(string watchedFilePath)
        {
            var fi = new FileInfo(watchedFilePath);
            var temp = CreateSubDirectoriesInTempPath(fi);

            var tempFilePath = Path.Combine(temp, fi.Name);

            WaitForCopy(fi, tempFilePath);

            return tempFilePath;
        }

        /// <summary>
        /// Example: the copy is tried up to 20 times with a 1000 ms pause after each failure, about
        /// 20 seconds in all, before the exception is thrown.
        /// </summary>
        static void WaitForCopy(FileInfo fi, string tempFilePath)
        {
            LogHelper.Info("Watched Folder Manager: WaitForCopy");
            var tryCounter = 0;
            while (tryCounter < 20)
            {
                try
                {
                    fi.CopyTo(tempFilePath, overwrite: true);
                    break;
                }
                catch
                {
                    tryCounter++;
                    System.Threading.Thread.Sleep(1000);
                }
            }

            if (tryCounter >= 20)
            {
                throw new Exception(string.Format("File {0} is locked by other program", fi.FullName));
            }
        }

        /// <summary>
        /// A plain, case-sensitive string replace. Example: &lt;temp&gt;\WatchedFolder\A\x.pdf
        /// becomes C:\Scan\A\x.pdf when C:\Scan is the configured path.
        /// </summary>
        static string GetWatchedFilePath(string tempFilePath)
        {
            return tempFilePath.Replace(WatchedFolderTempPath, Properties.Settings.Default.WatchedFolderPath);
        }
    }
}
