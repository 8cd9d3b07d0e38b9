/*
 * Lets items from a MelreRa list be dragged onto a tree node and imported there. SetToDrag records
 * the chosen files in a static list guarded by _fileLock and starts a drag whose data is a single
 * placeholder string instead of real paths. DropOnTarget then takes and clears that list, prompts
 * for a password on protected files, imports each file into the target's DocID and refreshes the
 * target. SetToDrag must run before DropOnTarget.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using weldeRel.GUI;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.Util;
using Infragistics.Windows.Controls;
using BrushConverter = System.Windows.Media.BrushConverter;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using weldeRel.Ext;

namespace weldeRel.Classes
{
    /// <summary>
    /// Helper class to enable drag and drop for the melrera since
    /// the melrera holds temporary files
    /// 
    /// Drag and Drop without this is not possible when source files
    /// may not exist. Source files are exported on demand.
    /// </summary>
    public class DragDropHelperMelreRa
    {
        private static readonly object _fileLock = new object();
        private static List<AldenoMelreRaFileModel> SelectedItems { get; set; }

        public static void SetToDrag(DependencyObject source, List<AldenoMelreRaFileModel> files, DragDropEffects dragEffects)
        {
            // The FileDrop payload holds only the marker string, so drop targets must read the
            // files from SelectedItems, not from the data object.
            var dataObject = new DataObject(DataFormats.FileDrop, new[] { "MelreRaFile" });

            lock (_fileLock)
            {
                // Each drag replaces any earlier selection. Entries are added through AddIfUnique
                // instead of copying the list directly.
                SelectedItems = new List<AldenoMelreRaFileModel>();
                foreach (var sf in files)
                {
                    SelectedItems.AddIfUnique(sf);
                }
            }
            
            // WPF's DoDragDrop does not return until the drag ends. The lock is released before
            // this call so that DropOnTarget can take it during the drop.
            DragDrop.DoDragDrop(source, dataObject, dragEffects);
        }

        public static bool HasSelectedItems()
        {
            bool hasSelection = false;
            lock (_fileLock)
            {
                hasSelection = (SelectedItems != null) && (SelectedItems.Count > 0);
            }
            return hasSelection;
        }

        public static bool DropOnTarget(TreeViewViewBase target)
        {
            bool fileStored = false;
            if (target == null)
            {
                return false;
            }

            try
            {
                List<AldenoMelreRaFileModel> checkoutFiles = new List<AldenoMelreRaFileModel>();
                List<AldenoMelreRaFileModel> passwordFiles = new List<AldenoMelreRaFileModel>();
                lock (_fileLock)
                {
                    if (SelectedItems != null)
                    {
                        foreach (var sf in SelectedItems)
                        {
                            checkoutFiles.Add(sf);
                        }
                        // Clearing the selection inside the lock means a second drop without a new
                        // drag finds nothing and returns false.
                        SelectedItems = null;
                    }
                }

                if (checkoutFiles.Count > 0)
                {
                    foreach (var checkoutFile in checkoutFiles)
                    {
                        // Files with a MelreRaID below 1 are skipped without any notice.
                        if (checkoutFile.MelreRaID >= 1)
                        {
                            if (!String.IsNullOrEmpty(checkoutFile.PasswordHash))
                            {
                                string password = GetFilePassword(checkoutFile.PasswordHash, checkoutFile.Name);
                                // An empty password, however the dialog was closed, drops the file
                                // from the import without any notice.
                                if (!String.IsNullOrEmpty(password))
                                {
                                    checkoutFile.Password = password;
                                    passwordFiles.Add(checkoutFile);
                                }
                            }
                            else
                            {
                                passwordFiles.Add(checkoutFile);
                            }
                        }
                    }

                    foreach (var passwordFile in passwordFiles)
                    {
                        // Importing into target.DocID. fileStored becomes true after the first
                        // import returns.
                        passwordFile.Import(target.DocID, true);
                        fileStored = true;
                    }

                    if (fileStored)
                    {
                        (target as IRefreshable)?.Refresh();
                    }
                }
            }
            catch (Exception)
            {
                // On any exception the selection is cleared and the method returns normally. It
                // returns true if at least one import finished before the failure, but in that
                // case the target is not refreshed.
                lock(_fileLock)
                {
                    SelectedItems = null;
                }
            }

            return fileStored;
        }

        private static string GetFilePassword(string passwordHash, string filename)
        {
            var password = String.Empty;
            // Invoke is synchronous, so the dialog runs on the UI thread and password is set
            // before this method returns, whichever thread calls it.
            Application.Current.Dispatcher.Invoke(
                 (Action)(() =>
                 {
                     UserControlMelreRaFileDownload uc = new UserControlMelreRaFileDownload(passwordHash, filename);
                     WindowModalDialog wmd = new WindowModalDialog(uc)
                     {
                         SizeToContent = SizeToContent.Height,
                         Width = 400,
                         ResizeMode = ResizeMode.NoResize
                     };

                     bool? result = wmd.ShowDialog(Application.Current.MainWindow);

                     var resultUc = wmd.ucAccess as UserControlMelreRaFileDownload;
                     // The password is read back from the dialog's control after it closes.
                     password = resultUc.Password;
                 }));

            return password;
        }
    }
}
