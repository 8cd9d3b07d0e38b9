/*
 * Stores the document behind a file-list entry after form identification. StoreFormResults writes
 * a PDF to the temp folder: the whole file or a part's pages of its parent, optionally renamed
 * from OCR fields and without its first page. It then routes the file. Unidentified files go to
 * the not-identified location or to a manual dialog; identified ones go to automated routing or to
 * a manual dialog. LoadFile must run first, because saving and page trimming read the document it
 * loads. Outcomes show up as the entry's FileState or as a saved mark in the shared files
 * collection.
 */
using DrarivanOCR;
using Drarivan.Forms;
using BusinessLogic.File;
using DataAccess.EntityModel;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZonalOCR.Common;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Exceptions;
using ZonalOCR.Helpers;
using ZonalOCR.Models;
using ZonalOCR.Peripherals;
using ZonalOCR.ViewModels;
using ZonalOCR.Views;

namespace ZonalOCR.IO
{
    public class StoreFileManager : IDisposable
    {
        private IDataService dataService;
        private BreakingFileManager breakingFileManager;
        /// <summary>
        /// Chooses the online save dialog over the data service's own dialog in StoreFileAsync.
        /// </summary>
        private bool isOnline;
        private bool isStepByStep;
        /// <summary>
        /// The shared file list; it is used to find a part's parent and to mark entries saved.
        /// </summary>
        private ObservableCollection<FileView> files;
        /// <summary>
        /// Supplies the not-identified location, whether failed identifications are stored, and the
        /// printing options.
        /// </summary>
        private GeneralSettingsModel generalSettings;

        public StoreFileManager(IDataService dataService,
                                ObservableCollection<FileView> files,
                                bool isOnline,
                                LicenseKeychain license,
                                GeneralSettingsModel generalSettings,
                                bool isStepByStep
                                )
        {
            this.dataService = dataService;
            this.files = files;
            this.isOnline = isOnline;
            // This manager creates its own breaking file manager and releases it in Dispose.
            this.breakingFileManager = new BreakingFileManager(license);
            this.generalSettings = generalSettings;
            this.isStepByStep = isStepByStep;
        }

        public void LoadFile(FileView file)
        {
            // A part has no file of its own, so the parent's whole document is loaded and the
            // part's pages are picked later by page range.
            if (file.IsPartFile)
            {
                FileView parentFile = FileListHelper.GetParentFile(file, files);
                breakingFileManager.LoadFile(parentFile.Path);
            }
            else
            {
                breakingFileManager.LoadFile(file.Path);
            }
        }

        /// <summary>
        /// Returns the output name and sets fileName to the source path to read. A part of
        /// report.tif with BeginFormPage 0 and EndFormPage 2 gets "report Pages 1-3.pdf", with
        /// one-based pages. A whole scan.png becomes scan.pdf.
        /// </summary>
        private string GetSaveFileName(FileView file, out string fileName)
        {
            string prefix = string.Empty;
            if (file.IsPartFile)
            {
                var parentFile = FileListHelper.GetParentFile(file, files);
                // A part whose parent is not found in the list cannot be stored, so this throws.
                if (parentFile == null)
                    throw new Exception(string.Format("Parent file is not found for part {0}", file.Name));
                fileName = parentFile.Path;
                FileInfo fi = new FileInfo(fileName);

                prefix = String.Format("{0} Pages {1}-{2}.pdf",
                    fi.Name.Replace(fi.Extension, ""), file.IdentificationResult.BeginFormPage + 1, file.IdentificationResult.EndFormPage + 1);
            }
            else
            {
                fileName = file.Path;
                FileInfo fi = new FileInfo(file.Path);
                prefix = fi.Name.Replace(fi.Extension, FileExtensionHelper.pdfExtension);
            }

            return prefix;
        }

        /// <summary>
        /// Reads store options from the first Store route; without such a route nothing is
        /// stored as a new version.
        /// </summary>
        private bool TryFindStoreAsNewVersion(Form form, out bool updateProfile)
        {
            updateProfile = false;
            if (form == null) return false;
            foreach (Route route in form.Routes)
                if (route.RouteTypeId == (int)BusinessLogic.Enums.RouteType.Store)
                {
                    // updateProfile is taken from the same route; when no Store route exists it
                    // stays false.
                    updateProfile = route.UpdateProfile;
                    return route.StoreAsNewVersion;
                }
            return false;
        }

        /// <summary>
        /// The last Store route needing a rename wins; each %FieldName% placeholder is replaced by
        /// that field's OCR text.
        /// </summary>
        private string TryFindRenameOption(Form form, string fileName)
        {
            string tmplName = null;
            // With no form, the name from GetSaveFileName is kept.
            if (form == null) return fileName;
            foreach (Route route in form.Routes)
                if (route.RouteTypeId == (int)BusinessLogic.Enums.RouteType.Store)
                {
                    if (route.IsRenameFileRequired.GetValueOrDefault())
                        tmplName = route.RenameTemplate;
                }
            // When no Store route asks for a rename, the name is left unchanged.
            if (string.IsNullOrEmpty(tmplName)) return fileName;
            foreach (Field field in form.TextFields)
            {
                // Matching is case-sensitive, and placeholders without a matching field stay in
                // the name. For example, "%Invoice%_%Code%" with Invoice "42" and Code "A7" gives
                // "42_A7".
                tmplName = tmplName.Replace("%" + field.Name + "%", field.OcrText);
            }
            // Characters not allowed in file names are replaced after substitution, because OCR
            // text can contain them; .pdf is then appended.
            tmplName = BusinessLogic.Helpers.AldenoNameHelper.ReplaceInvalidFileNameChars(tmplName);
            return tmplName + FileExtensionHelper.pdfExtension;
        }

        /// <summary>
        /// Produces the PDF to store and returns its path, with outputfileName set to the final
        /// name. With no identification result, a PDF source returns the source path itself, with
        /// no copy, and an image source is converted whole. A part saves its page range of the
        /// loaded parent. An identified whole file is copied if it is a PDF and converted
        /// otherwise.
        /// </summary>
        private string SaveTempFile(FileView file, Form form, out string outputfileName)
        {
            string filename = string.Empty;
            outputfileName = GetSaveFileName(file, out filename);
            outputfileName = TryFindRenameOption(form, outputfileName);
            string tempFilePath = Path.Combine(CommonParameters.Instance.TempFilesFolder, outputfileName);

            if (file.IdentificationResult == null)
            {
                if (FileExtensionHelper.IsPdfFile(filename))
                {
                    tempFilePath = filename;
                }
                else
                {
                    breakingFileManager.SaveFile(filename, tempFilePath);
                }
            }
            else if (file.IsPartFile)
            {
                breakingFileManager.SaveFilePart(tempFilePath, file.IdentificationResult.BeginFormPage, file.IdentificationResult.EndFormPage);
            }
            else
            {
                breakingFileManager.SaveFile(filename, tempFilePath);
            }
            return tempFilePath;
        }

        /// <summary>
        /// Stores an unidentified file under the "No Profile" profile, in the route resolved from
        /// the not-identified location. If storing failed identifications is turned off, or no
        /// location is set, a note is shown and nothing is stored. A false store result is only
        /// logged and leaves the file unsaved, and exceptions are logged and swallowed.
        /// </summary>
        private void StoreNotIdentifiedResults(FileView file, string tempFile)
        {
            LogHelper.Info("StoreNotIdentifiedResults is started");
            var notIdentifiedFilesLocation = generalSettings.NotIdentifiedFilesLocation;
            if (!generalSettings.IsStoreIfIdentificationFails || string.IsNullOrEmpty(notIdentifiedFilesLocation))
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    NoteHelper.ShowNote(Properties.Resources.File_FailedSaveNotIdentifiedMessage);
                });
                return;
            }

            // This lookup sits outside the try block, so a failure here reaches the caller.
            AldenoProfile profile = dataService.GetProfileByName("No Profile");

            try
            {
                AldenoDoc notIdentifiedFilesRoute = dataService.DefineNotIndetifiedFilesRoute(notIdentifiedFilesLocation);
                if (notIdentifiedFilesRoute != null)
                {
                    if (dataService.StoreFileWithoutDialog(tempFile, profile, notIdentifiedFilesRoute, new StoreFileOptions()))
                    {
                        LogHelper.Info("StoreNotIdentifiedResults successful");
                        FileListHelper.SetFileSaved(file, files);
                    }
                    else
                    {
                        LogHelper.Info("StoreNotIdentifiedResults file is not stored");
                    }
                }
                else
                {
                    LogHelper.Info("No routes from DefineNotIndetifiedFilesRoute");
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        NoteHelper.ShowNote(Properties.Resources.File_FailedSaveNotIdentifiedMessage);
                    });
                }
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
            }
            LogHelper.Info("StoreNotIdentifiedResults is finished");
        }

        /// <summary>
        /// Stores an identified file in the route the data service resolves for the form, with
        /// version and profile options from the form's first Store route. A missing route, a false
        /// store result or any exception sets AutomatedRoutingFailed; success marks the file saved.
        /// </summary>
        private void AutomaticStoreFile(FileView file, Form form, AldenoProfile profile, string filePath)
        {
            LogHelper.Info("AutomaticStoreFile is started");
            try
            {
                AldenoDoc route;
                if (dataService.GetRoute(form, out route))
                {
                    var updateProfile = false;
                    var storeAsNewVersion = TryFindStoreAsNewVersion(form, out updateProfile);
                    var @params = new StoreFileOptions { StoreAsNewVersion = storeAsNewVersion, UpdateProfile = updateProfile };
                    if (dataService.StoreFileWithoutDialog(filePath, profile, route, @params))
                    {
                        FileListHelper.SetFileSaved(file, files);
                    }
                    else
                    {
                        file.FileState = Constants.FileState.AutomatedRoutingFailed;
                    }
                }
                else
                {
                    file.FileState = Constants.FileState.AutomatedRoutingFailed;
                }
            }
            catch (Exception ex)
            {
                ZonalOcrLogger.Logger.Error(ex);
                file.FileState = Constants.FileState.AutomatedRoutingFailed;
            }
            LogHelper.Info("AutomaticStoreFile is finished");
        }

        /// <summary>
        /// Entry point after identification. It returns the output file name, possibly renamed,
        /// even when storing is skipped. If profile syncing fails, the error is logged and storing
        /// goes on, possibly with a null profile.
        /// </summary>
        public string StoreFormResults(FileView file, FormIdentificationResult formIdentificationResult, bool isManualStore, bool isFromPrinter = false)
        {
            LogHelper.Info(string.Format("StoreFormResults is started File: {0}  isManualStore: {1} ", file.Name, isManualStore));
            AldenoProfile profile = null;
            Form form = null;
            if (formIdentificationResult != null)
            {
                form = formIdentificationResult.Form;
            }

            if (form != null)
            {
                try
                {
                    profile = dataService.SyncFormProfile(form);
                    dataService.PopulateProfileValues(form, profile);
                }
                catch (Exception ex)
                {
                    ZonalOcrLogger.Logger.Error(ex);
                }
            }

            LogHelper.Info(string.Format("Form : {0}", form == null ? "No" : form.Name));

            string outputPath = string.Empty;
            string filePath = string.Empty;
            try
            {
                filePath = SaveTempFile(file, form, out outputPath);
                // Rewrites the saved file without its first page, reading from the loaded source
                // (for a part, its own pages of the parent); a one-page document yields
                // FileHasNoPagesException.
                if (form != null && form.ExcludeFirstPage)
                {
                    if (file.IsPartFile)
                        breakingFileManager.SaveFilePart(filePath, file.IdentificationResult.BeginFormPage + 1, file.IdentificationResult.EndFormPage);
                    else
                        breakingFileManager.SaveFilePart(filePath, 1);
                }
            }
            catch (FileHasNoPagesException)
            {
                // Only the no-pages case is caught here, and it skips storing and printing; other
                // save errors reach the caller.
                file.FileState = Constants.FileState.FileHasNoPages;
                LogHelper.Info("File has no pages");
                return outputPath;
            }

            if (form == null)
            {
                if (isManualStore)
                {
                    // Manual storing of an unidentified file opens the dialog at the
                    // not-identified location; a null location becomes an empty default.
                    string rootFolder = string.IsNullOrEmpty(generalSettings.NotIdentifiedFilesLocation) ?
                                            string.Empty : generalSettings.NotIdentifiedFilesLocation;
                    StoreFileAsync(file, filePath, profile, isStepByStep, rootFolder);
                }
                else
                {
                    StoreNotIdentifiedResults(file, filePath);
                }
            }
            else
            {
                if (isManualStore)
                {
                    StoreFileAsync(file, filePath, profile, isStepByStep);
                }
                else
                {
                    // Automated routing runs only when the form enables it; otherwise the file is
                    // flagged as not configured and is not stored.
                    if (form.CheckedAutomatedRouting.GetValueOrDefault())
                    {
                        AutomaticStoreFile(file, form, profile, filePath);
                    }
                    else
                    {
                        file.FileState = FileState.AutomatedRoutingNotConfigured;
                    }
                }
            }
            // Printing happens whatever the store outcome, including when storing failed or is
            // still waiting in a dialog or background task.
            if (generalSettings.IsPrintOnLocalPrinter)
            {
                PrintManager.PrintFile(filePath, generalSettings.SelectedPrinter);
            }
            LogHelper.Info(string.Format("StoreFormResults is finished. FileState: {0}", file.FileState));
            return outputPath;
        }

        /// <summary>
        /// Starts a manual store and returns without waiting. Online, a save dialog is shown on the
        /// UI thread. Offline, the data service's dialog runs on a background task, and on success
        /// the file is marked saved on the UI thread. A failure logs the innermost exception and
        /// leaves the file state unchanged.
        /// </summary>
        private void StoreFileAsync(FileView file, string outputFilePath, AldenoProfile profile, bool isStepByStep = false, string defaultPath = "")
        {
            LogHelper.Info("StoreFileAsync is started");

            if (isOnline)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    new SaveOnlineDialog(profile, file, outputFilePath, isStepByStep, defaultPath).ShowDialog();
                });
            }
            else
            {
                Task.Factory.StartNew(() =>
                {
                    dataService.StoreFileWithDialog(outputFilePath, profile, defaultPath);
                }).ContinueWith((task) =>
                {
                    if (task.IsFaulted)
                    {
                        // The task's AggregateException is unwrapped down to the innermost
                        // exception for the log.
                        Exception exception = task.Exception;
                        while (exception.InnerException != null) exception = exception.InnerException;
                        LogHelper.Error(exception); ;
                    }
                    else
                    {
                        // Changes to an ObservableCollection bound to the UI must happen on the UI
                        // thread; Invoke blocks the continuation until the change is made.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            FileListHelper.SetFileSaved(file, files);
                        });
                    }
                    task.Dispose();
                });
            }
            // Logged once the work has started, not when it completes.
            LogHelper.Info("StoreFileAsync is finished");
        }

        public void Dispose()
        {
            // Releases the document loaded through the breaking file manager.
            breakingFileManager.Dispose();
        }
    }
}
