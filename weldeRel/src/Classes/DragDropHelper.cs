/*
 * Handles drag-and-drop of document items: moving selected items onto a tree node or document on
 * the server, reading files dragged in from Windows either as plain paths or as
 * FileGroupDescriptor/FileContents streams, and exporting items dragged out to a Windows folder.
 * SetToDrag stores the dragged items in static state (SelectedItems, ItemsToRefresh) that
 * DropOnTarget, DropToWindows and FinishDrop later read. A drag out offers a hidden marker file
 * from the working temp folder as its payload. FileSystemWatchers created by StartInitializeThread
 * on the logical drives see the copied marker appear, and watcher_Created deletes both copies and
 * exports the items to that folder. StartInitializeThread must therefore have run before a drag
 * out can be detected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace weldeRel.Classes
{
    public class DragDropHelper
    {
        /// <summary>
        /// Items of the current drag; FinishDrop sets this to null, and the tree-node DropOnTarget
        /// returns false while it is null.
        /// </summary>
        public static List<DocModelBase> SelectedItems { get; set; }
        /// <summary>
        /// Parent folders of the dragged items, refreshed by FinishDrop after a move so the source
        /// view drops the moved entries.
        /// </summary>
        private static List<IRefreshable> ItemsToRefresh { get; set; }

        /// <summary>
        /// Name and full path of the current drag's marker file, both set by
        /// CreateTempDragFilePath.
        /// </summary>
        private static string tmpFileName = string.Empty;
        private static string tmpFilePath = string.Empty;
        /// <summary>
        /// One watcher per existing logical drive; disposed and emptied by ClearFileListeners.
        /// </summary>
        private static List<FileSystemWatcher> watchers = new List<FileSystemWatcher>();
        /// <summary>
        /// Kept so that starting or clearing the listeners can stop a setup run that is still
        /// going.
        /// </summary>
        private static Thread _initializeThread = null;

        /// <summary>
        /// Both lists are rebuilt with AddIfUnique, so two items from one folder refresh that
        /// folder once. A fresh marker file is written, and its path becomes the FileDrop payload;
        /// WPF's DoDragDrop blocks until the drag ends.
        /// </summary>
        public static void SetToDrag(DependencyObject source, List<DocModelBase> items, DragDropEffects dragEffects)
        {
            ItemsToRefresh = new List<IRefreshable>();
            SelectedItems = new List<DocModelBase>();

            foreach (var docBase in items)
            {
                ItemsToRefresh.AddIfUnique(docBase.ParentFolder);
                SelectedItems.AddIfUnique(docBase);
            }

            SetupWindowsDrop();

            var obj = new DataObject(DataFormats.FileDrop, new string[] { tmpFilePath });
            DragDrop.DoDragDrop(source, obj, dragEffects);
        }

        /// <summary>
        /// Drawers move to the target's cabinet only when they sit in another cabinet. Other items
        /// move unless they are the target itself or already its direct child: an item whose
        /// ParentFolder ID equals target.DocID makes no server call.
        /// </summary>
        public static bool DropOnTarget(int instancePort, TreeViewViewBase target, MoveType moveType)
        {
            if (target == null)
                return false;

            if (SelectedItems == null)
                return false;

            List<AldenoDocPermissions> newPermissions;
            var changeHappened = false;
            var handleEmptyNode = false;

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Permissions are computed once for the target and shared by every move call
                    // below.
                    newPermissions = ClientPermissionsManager.GetInstance(instancePort).GetPermissionsSetForNewItem(target.DocID, AldenoUser.Current.UserID);

                    // uses TPL's parallel class for multi-threading the move operations
                    try
                    {
                    // Moves run in parallel, capped at the processor count, all through the one
                    // client.
                    Parallel.ForEach(SelectedItems.ConvertAll(d => d as AldenoDocModel), new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, item =>
                    {
                        if (item is AldenoDrawerModel)
                        {
                            if (item.CabID != target.CabID)
                            {
                                client.DocMoveDrawer(item.Doc as AldenoDrawer, target.CabID, moveType, newPermissions);
                                changeHappened = true;
                                handleEmptyNode = true;
                            }
                        }
                        else
                        {
                            if (item.DocID != target.DocID && item.ParentFolder.GetID() != target.DocID)
                            {
                                client.DocMoveItem(item.Doc, target.DocID, moveType, newPermissions);
                                changeHappened = true;

                                if (item.DocType == DocType.Directory)
                                    handleEmptyNode = true;
                            }
                        } 
                    });
                    }
                    catch (AggregateException ae)
                    {
                        // Unwraps the AggregateException thrown by Parallel.ForEach so the outer
                        // catch clauses receive connection or server faults as their own types.
                        RethrowServerError(ae);
                    }


                    if (changeHappened)
                    {
                        // Set only when a drawer or directory moved; the directory or cabinet
                        // target then gets AddDummyIfEmpty and is expanded before the refresh.
                        if (handleEmptyNode)
                        {
                            var dirTarget = target as AldenoDirectoryTreeViewView;
                            if (dirTarget != null)
                            {
                                dirTarget.AddDummyIfEmpty();
                                dirTarget.IsExpanded = true;
                            }
                            else
                            {
                                var cabTarget = target as CabinetTreeViewView;
                                if (cabTarget != null)
                                {
                                    cabTarget.AddDummyIfEmpty();
                                    cabTarget.IsExpanded = true;
                                }
                            }
                        }

                        (target as IRefreshable)?.Refresh();
                    }
                }
                catch(System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("DragDropHelper", "Failed to talk to server in DropOnTarget");
                    DebugLogger.WriteException(ex);                   
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> eFault)
                {
                    AldenoUtil.RunServerErrorHandler(eFault.Detail);
                }
                finally
                {
                    // The client is closed or aborted whether the moves succeeded, failed or were
                    // handled above.
                    client.CloseOrAbort();
                }                
            }

            // Runs after every handled outcome, so the static drag state is cleared even when the
            // server call failed; source folders refresh only if something moved.
            FinishDrop(changeHappened);

            return changeHappened;
        }

        /// <summary>
        /// Overload for a document-model target: drawers are never moved, and only items equal to
        /// the target are skipped, with no parent-folder test.
        /// </summary>
        public static bool DropOnTarget(int instancePort, DocModelBase target, MoveType moveType)
        {
            List<AldenoDocPermissions> newPermissions;
            var changeHappened = false;

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    newPermissions = ClientPermissionsManager.GetInstance(instancePort).GetPermissionsSetForNewItem(target.DocID, AldenoUser.Current.UserID);

                    // uses TPL's parallel class for multi-threading the move operations
                    try
                    {
                    Parallel.ForEach(SelectedItems.ConvertAll(d => d as AldenoDocModel), new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount }, item =>
                    {
                        if (!(item is AldenoDrawerModel))
                        {
                            if (item.DocID != target.DocID)
                            {
                                client.DocMoveItem(item.Doc, target.DocID, moveType, newPermissions);
                                changeHappened = true;
                            }
                        }
                    });
                    }
                    catch (AggregateException ae)
                    {
                        RethrowServerError(ae);
                    }

                    if (changeHappened)
                        (target as IRefreshable)?.Refresh();
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("DragDropHelper", "Failed to talk to server in DropOnTarget");
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> eFault)
                {
                    AldenoUtil.RunServerErrorHandler(eFault.Detail);
                }
                finally
                {
                    client.CloseOrAbort();
                }
            }

            FinishDrop(changeHappened);

            return changeHappened;
        }

        /// <summary>
        /// Picks the first connection-failure or server-fault exception from the flattened
        /// aggregate and rethrows it with its stack trace kept; with none, the aggregate itself is
        /// rethrown. Capture(...).Throw() always throws, so the last line runs only when a match
        /// was found.
        /// </summary>
        private static void RethrowServerError(AggregateException ae)
        {
            var inner = ae.Flatten().InnerExceptions.FirstOrDefault(x => x is System.ServiceModel.EndpointNotFoundException || x is System.ServiceModel.FaultException<AldenoServerError>);
            if (inner == null)
                ExceptionDispatchInfo.Capture(ae).Throw();
            ExceptionDispatchInfo.Capture(inner).Throw();
        }

        public static void FinishDrop(bool refreshItems)
        {
            try
            {
                // SelectedItems is cleared before the refresh, and ItemsToRefresh afterwards
                // whether or not a refresh ran; null parents are skipped.
                SelectedItems = null;

                if (refreshItems && ItemsToRefresh != null && ItemsToRefresh.Count > 0)
                {
                    ItemsToRefresh.ForEach(delegate(IRefreshable i)
                    {
                        if (i != null)
                            i.Refresh();
                    });
                }

                ItemsToRefresh = null;
            }
            catch (NullReferenceException)
            {
            }
        }

        public static bool IsFileDrop(DragEventArgs e)
        {
            return e.Data.GetDataPresent(DataFormats.FileDrop, true);
        }

        public static bool IsFileGroupDescriptorDrop(DragEventArgs e)
        {
            // Virtual files such as mail attachments arrive with names here and contents under
            // "FileContents", with no paths on disk.
            return e.Data.GetDataPresent("FileGroupDescriptor");
        }

        public static List<string> GetFileNamesFromFileDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                var files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (files != null)
                {
                    return new List<string>(files);
                }
            }

            return null;
        }

        /// <summary>
        /// FileDrop paths are returned as given; descriptor files are first written to temp
        /// folders. Gives null when neither format is present or the FileDrop data is not a string
        /// array.
        /// </summary>
        public static List<string> GetFilesFromDrop(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop, true))
            {
                var files = e.Data.GetData(DataFormats.FileDrop, true) as string[];
                if (files != null)
                {
                    return new List<string>(files);
                }
            }
            else if (e.Data.GetDataPresent("FileGroupDescriptor"))
            {
				return GetFiles_FileGroupDescriptor(e);
            }

            return null;
        }

        /// <summary>
        /// True only for one file whose path contains "~", then letters or digits, then ".tmp"; a
        /// marker such as "~1Faldeno.tmp" matches, so a drag of this program's own items coming
        /// back in can be recognised. The pattern is unanchored and may match anywhere in the path.
        /// </summary>
        public static bool IsInternalDrop(List<string> files)
        {
            return files != null && files.Count == 1 && System.Text.RegularExpressions.Regex.IsMatch(files[0], "~[A-Z0-9a-z]*\\.tmp");
        }

        private static List<string> GetFiles_FileGroupDescriptor(DragEventArgs e)
        {
			var result = new List<string>();
            MemoryStream[] fileContents = null;

            try
            {
            	var retrievedData = new Classes.Util.OutlookDataObject(e.Data);
            	var fileDescriptors = (string[])retrievedData.GetData("FileGroupDescriptor");
            	fileContents = (MemoryStream[])retrievedData.GetData("FileContents");

				// Descriptor i pairs with content stream i, and each file gets its own new GUID
				// folder, so equal names never overwrite each other.
				for(int i = 0; i < fileDescriptors.Length; i++)
				{
					var descriptorName = fileDescriptors[i];
					var content = fileContents[i];

                    var dropFolder = Path.GetFullPath(Path.Combine(DirectoryExt.GetWorkingTempLocation(), Guid.NewGuid().ToString()));
                    var savedFilePath = Path.GetFullPath(Path.Combine(dropFolder, descriptorName));

                    // Both paths are full paths, so a name that leaves the GUID folder is skipped:
                    // with folder C:\T\g, the name "..\a.txt" resolves to C:\T\a.txt, which lacks
                    // the prefix "C:\T\g\". A rooted name is skipped as well, since Path.Combine
                    // then returns it unchanged.
                    if (!savedFilePath.StartsWith(dropFolder.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                    {
                        DebugLogger.WriteLine("DragDropHelper", "Skipped dropped file with invalid name: " + descriptorName);
                        continue;
                    }

                    // A name may contain subfolders, so its parent directory is created first.
                    Directory.CreateDirectory(Path.GetDirectoryName(savedFilePath));

					result.Add(savedFilePath);

					using (var fs = File.Create(savedFilePath))
						content.WriteTo(fs);
				}
			}
			catch (Exception ex)
			{
				// Any exception ends the loop; paths already added stay in the returned list.
				DebugLogger.WriteException(ex);
			}
			finally
			{
				// Every content stream is closed here, even after a failure partway through.
				if (fileContents != null)
				{
					foreach (var s in fileContents)
					{
						try { s.Close(); s.Dispose(); }
						catch { }
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Must run before DoDragDrop so the marker exists and has a name the watchers will match.
		/// </summary>
		public static void SetupWindowsDrop()
		{
			CreateTempDragFilePath();
			CreateTempDragFile();
		}

		private static void StopInitializeThread()
		{
			// Aborts a watcher setup run that is still enumerating drives.
			if (_initializeThread != null && _initializeThread.IsAlive)
				_initializeThread.Abort();

			_initializeThread = null;
		}

		/// <summary>
		/// Builds the watchers on a background thread named "DropWindows" so enumerating drives
		/// does not block the caller; any earlier run is stopped first.
		/// </summary>
		public static void StartInitializeThread()
		{
			StopInitializeThread();

			_initializeThread = new Thread(InitializeFileListeners);
			_initializeThread.IsBackground = true;
			_initializeThread.Name = "DropWindows";
			_initializeThread.Start();
		}

		public static void ClearFileListeners()
		{
			StopInitializeThread();

			try
			{				
				if (watchers != null)
				{
					foreach (var watcher in watchers)
						watcher.Dispose();

					watchers.Clear();
				}
			}
			catch (Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "Error clearing FileWatchers");
			}
		}

		private static void InitializeFileListeners()
		{
			try
			{
				var drives = Directory.GetLogicalDrives();

				foreach (var unmappedDriveLetter in drives)
				{
					// Existence is checked on the value from EnsureNotMappedDrive, while the
					// watcher watches the original drive root.
					var driveLetter = unmappedDriveLetter.EnsureNotMappedDrive();
                    if (Directory.Exists(driveLetter))
                    {
                        // Watches file-name changes in every subfolder for names of the form
                        // "~*aldeno.tmp"; only the Created event is handled.
                        var fileSystemWatcher = new FileSystemWatcher
                        {
                            Filter = "~*aldeno.tmp",
                            NotifyFilter = NotifyFilters.FileName,
                            IncludeSubdirectories = true,
                            Path = unmappedDriveLetter,
                            EnableRaisingEvents = true
                        };

                        fileSystemWatcher.Created += watcher_Created;
						watchers.Add(fileSystemWatcher);
                    }
				}
			}
			catch (ThreadAbortException)
			{
				// Lets the thread end quietly when StopInitializeThread aborts it; watchers added
				// before the abort stay in the list.
				Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "Error initializing file watchers");
			}
		}

		private static void watcher_Created(object sender, FileSystemEventArgs e)
		{
            // Acts only on a file named exactly like the current marker that appeared outside the
            // working temp folder where the original lives; the folder comparison ignores case. A
            // copy appearing as D:\Exports\<marker> makes D:\Exports the export target.
            if (string.Compare(Path.GetDirectoryName(e.FullPath), DirectoryExt.GetWorkingTempLocation(), true) != 0 && Path.GetFileName(e.FullPath) == tmpFileName)
			{
				var targetPath = Path.GetDirectoryName(e.FullPath);
				// Both copies of the marker are deleted first; if the dropped copy cannot be
				// deleted, a WriteAccessDenied error is shown and nothing is exported.
				if (ClearTempDragFile(e.FullPath))
				{
					// The export runs on a BackgroundWorker so the watcher's event thread returns
					// at once.
					var worker = new System.ComponentModel.BackgroundWorker();
					worker.DoWork += (a, b) => DropToWindows(targetPath);
					worker.RunWorkerAsync();
				}
				else
				{
					AldenoUtil.RunServerErrorHandler(new AldenoServerError(AldenoServerError.ErrorCode.WriteAccessDenied));
				}
			}
		}

		/// <summary>
		/// Returns the new full marker path in the working temp folder, also stored in tmpFilePath.
		/// </summary>
		private static string CreateTempDragFilePath()
		{
			// The marker is named "~", then the hex tick count, then "aldeno.tmp". This shape
			// matches the watcher filter "~*aldeno.tmp" and the IsInternalDrop pattern. A new
			// name per drag keeps a marker left over from an earlier drag from matching.
			tmpFileName = string.Format("~{0}aldeno.tmp", DateTime.Now.Ticks.ToString("X"));
            tmpFilePath = Path.Combine(DirectoryExt.GetWorkingTempLocation(), tmpFileName);

			return tmpFilePath;
		}

		private static void CreateTempDragFile()
		{
			try
			{
				if (!string.IsNullOrEmpty(tmpFilePath))
				{
					// The marker is written and hidden here; a failure is only logged, and the
					// drag then offers a path that may not exist.
					System.IO.File.WriteAllText(tmpFilePath, "This is a temporary file used to perform a drag-drop operation from sybeLix to Windows. You may delete it.");
					System.IO.File.SetAttributes(tmpFilePath, FileAttributes.Hidden);
				}
			}
			catch (Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "Error creating temp drag file.");
			}
		}

		/// <summary>
		/// A failure to delete the original marker is only logged; only a failure on the dropped
		/// copy returns false.
		/// </summary>
		private static bool ClearTempDragFile(string destinationPath)
		{
			try
			{
				if (File.Exists(tmpFilePath))
					System.IO.File.Delete(tmpFilePath);
			}
			catch (Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "Error clearing temp drag file.");
			}

			try
			{
				if (File.Exists(destinationPath))
					File.Delete(destinationPath);
			}
			catch (Exception ex)
			{
				DebugLogger.WriteExceptionWithComments(ex, "Error accessing destination drop.");
				return false;
			}

			return true;
		}

		private static void DropToWindows(string destinationPath)
		{
			if (SelectedItems != null && SelectedItems.Count > 0)
			{
				// Entries without a Doc are removed, and the export goes to the port of the most
				// recently used server. Explorer is refreshed even when nothing was exported.
				var docs = SelectedItems.ConvertAll(i => i.Doc);
				if (docs != null && docs.Count > 0)
				{
					docs.RemoveAll(i => i == null);
					Classes.Util.AldenoImportExport.ExportToWindows(UserSettings.Instance.MostRecentServer.Port, destinationPath, docs, false, false);
				}
			}

			AldenoUtil.RefreshWindowsExplorer();
		}
    }
}
