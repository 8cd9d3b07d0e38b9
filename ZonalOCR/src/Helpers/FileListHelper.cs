/*
 * Keeps the flat, observable file list and its state flags in step. Top-level files and their part
 * files share one collection. Each part sits directly after its parent and is also held in the
 * parent's Parts. The helpers use this layout to step through files, to mark one file as selected
 * or activated, and to find a part's parent. They also cascade the Saved state from the parts up
 * to the parent, which can remove the source file from a watched folder. Changes to the collection
 * that the UI sees go through the UI dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DrarivanOCR;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Constants;
using ZonalOCR.Models;
using ZonalOCR.Peripherals;

namespace ZonalOCR.Helpers
{
    public class FileListHelper
    {
        /// <summary>
        /// Part files are filtered out first. Stepping therefore moves between top-level files
        /// only. If selectedFile is itself a part, it is not in the filtered sequence and the
        /// result is null.
        /// </summary>
        public static FileView NextFile(FileView selectedFile, IEnumerable<FileView> files)
        {
            var notPartFiles = files.Where(f => !f.IsPartFile);
            return NextFilePart(selectedFile, notPartFiles);
        }

        /// <summary>
        /// Returns the item right after selectedFile in the order of files, compared by reference.
        /// It returns null when selectedFile is last or absent.
        /// </summary>
        public static FileView NextFilePart(FileView selectedFile, IEnumerable<FileView> files)
        {
            var next = false;
            foreach (var file in files)
            {
                if (next)
                {
                    return file;
                }
                // The flag is reset on every item, so only the item immediately after the match is
                // returned.
                next = (selectedFile == file);
            }
            return null;
        }

        /// <summary>
        /// Makes selectedFile the only activated file. When it already is the first activated item,
        /// nothing changes. A null selectedFile with no file activated also returns here, because
        /// null equals null.
        /// </summary>
        public static void ActivateFile(FileView selectedFile, ObservableCollection<FileView> files)
        {
            var isActivatedFile = files.Where(item => item.IsActivated).FirstOrDefault();
            if (isActivatedFile == selectedFile)
                return;

            foreach (var file in files)
            {
                file.IsActivated = false;
            }

            selectedFile.IsActivated = true;

        }

        /// <summary>
        /// Finds a part's parent by scanning the top-level files' Parts lists. It returns null when
        /// no file lists it.
        /// </summary>
        public static FileView GetParentFile(FileView file, ObservableCollection<FileView> files)
        {
            foreach (FileView f in files)
            {
                if (f.HasParts && f.Parts.Contains(file))
                {
                    return f;
                }
            }
            return null;
        }

        /// <summary>
        /// Clears IsSelected on every file and then sets it on selectedFile, so at most this one
        /// stays selected.
        /// </summary>
        public static void SelectFile(FileView selectedFile, ObservableCollection<FileView> files)
        {
            foreach (var file in files)
            {
                file.IsSelected = false;
            }

            selectedFile.IsSelected = true;
        }

        public static FileView GetSelectedFile(ObservableCollection<FileView> files)
        {
            return files.Where(file => file.IsSelected).FirstOrDefault();
        }

        /// <summary>
        /// For a top-level file, only its own state changes, plus removal of its original from the
        /// watched folder if it came from there. For a part file, the parent becomes Saved, and its
        /// original is deleted, only once IsAllPartsSaved reports that every part is saved.
        /// </summary>
        public static void SetFileSaved(FileView file, ObservableCollection<FileView> files)
        {
            file.FileState = FileState.Saved;

            if (!file.IsPartFile)
            {
                if (file.SourceType == SourceType.WatchedFolder)
                {
                    FolderWatcherManager.GetInstance().DeleteFileFromWatchedFolder(file.OriginalPath);
                }
                return;
            }

            FileView parentFile = GetParentFile(file, files);
            if (parentFile == null)
            {
                return;
            }

            if (parentFile.IsAllPartsSaved())
            {
                parentFile.FileState = FileState.Saved;

                if (parentFile.SourceType == SourceType.WatchedFolder)
                {
                    FolderWatcherManager.GetInstance().DeleteFileFromWatchedFolder(parentFile.OriginalPath);
                }
            }
        }

        /// <summary>
        /// The removal is queued on the UI thread because files is an observable collection the UI
        /// displays. When called off the UI thread, it can run after this method has returned.
        /// </summary>
        public static void RemoveFileParts(FileView file, ObservableCollection<FileView> files)
        {
            if (file.Parts == null)
                return;

            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                foreach (var filePart in file.Parts)
                {
                    files.Remove(filePart);
                }
                // Parts is cleared only after each part has left the flat list, so no part stays
                // listed without a parent.
                file.ClearParts();
            });
        }

        /// <summary>
        /// Puts a file back to its unidentified, NotProcessed state and drops its generated parts.
        /// The part removal may finish later on the UI thread, after the flags below are already
        /// reset.
        /// </summary>
        public static void ClearFileIndetificationResult(FileView selectedFile, ObservableCollection<FileView> files)
        {
            FileListHelper.RemoveFileParts(selectedFile, files);
            selectedFile.IsIdentified = false;
            selectedFile.IdentificationResult = null;
            selectedFile.FileState = FileState.NotProcessed;
        }

        /// <summary>
        /// Creates one part file per identification result and inserts the parts in result order
        /// directly after selectedFile. For example, with the parent at index 2, three results land
        /// at indices 3, 4 and 5.
        /// </summary>
        public static void AddIdentifiedParts(List<IdentificationResult> identificationResult,
            FileView selectedFile,
            int identificationConfidence,
            ObservableCollection<FileView> files)
        {
            var firstInsertedPartIndex = files.IndexOf(selectedFile) + 1;

            foreach (var result in identificationResult)
            {
                // A part counts as identified only if a best template exists, that template
                // reports IsIdentified, and its average confidence reaches the threshold.
                var identificationConfidenceIsCorrect = result.BestTemplate != null && result.BestTemplate.AvgConfidence >= identificationConfidence;
                var fileView =
                        new FileView(false)
                        {
                            IsPartFile = true,
                            IsIdentified = result.BestTemplate != null && result.BestTemplate.IsIdentified && identificationConfidenceIsCorrect,
                            IsSelected = false,
                            IdentificationResult = result
                        };
                // An identified part waits to be saved. Otherwise it is PartialMatch when the best
                // template reports a partial match, and NotIdentified in every other case,
                // including no template at all.
                fileView.FileState = fileView.IsIdentified ? FileState.NotSaved : ((result.BestTemplate != null && result.BestTemplate.IsPartialMatch) ? FileState.PartialMatch : FileState.NotIdentified);
                // The name is built after IsPartFile and IdentificationResult are set, because
                // GetFileName reads both.
                fileView.Name = FileNameHelper.GetFileName(fileView);
                selectedFile.AddPart(fileView);

                files.Insert(firstInsertedPartIndex, fileView);
                firstInsertedPartIndex++;
            }
        }

        /// <summary>
        /// Uses a threshold of 0, so the confidence test passes whenever AvgConfidence is not
        /// negative.
        /// </summary>
        public static void AddIdentifiedParts(List<IdentificationResult> identificationResult,
            FileView selectedFile,
            ObservableCollection<FileView> files)
        {
            AddIdentifiedParts(identificationResult, selectedFile, 0, files);
        }

        /// <summary>
        /// A part file has no OCR confidence of its own here, so its parent's value is used.
        /// </summary>
        public static int GetOcrConfidence(FileView selectedFile, ObservableCollection<FileView> files)
        {
            int ocrConfidence = 0;

            if (selectedFile.IsPartFile)
            {
                ocrConfidence = FileListHelper.GetParentFile(selectedFile, files).OcrConfidence;
            }
            else
            {
                ocrConfidence = selectedFile.OcrConfidence;
            }

            return ocrConfidence;
        }

        /// <summary>
        /// Uses the file's own path when it has one, and otherwise the parent's path. Part files
        /// normally take the second route.
        /// </summary>
        public static string GetFilePath(FileView selectedFile, ObservableCollection<FileView> files)
        {
            if (selectedFile.Path!=null)
            {
                return selectedFile.Path;
            }

            var parentFile = GetParentFile(selectedFile, files);
            return parentFile.Path;
        }
    }
}
