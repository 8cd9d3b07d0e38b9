/*
 * Drives form identification and field recognition for the shared file list on background tasks,
 * and reports progress and results to the UI through messenger messages. ProcessAllFiles walks the
 * list from a start file. For each file, RunIdentification matches pages against the form
 * templates, SaveIdentificationResult sets the identified state or splits the file into parts, and
 * StoreFile checks the field results and stores them. IdentifyFile reads pages one at a time, and
 * IdentifyPageParallel compares each page with every candidate template, running up to one task
 * per processor core. A page analyzer then decides which templates remain candidates for the next
 * page. Cancellation is polled through the shared TasksList token, and templatePagesCount is
 * filled during identification and kept for the life of the instance.
 */
using Drarivan.Forms;
using DrarivanFormsApi;
using DrarivanOCR;
using DataAccess.EntityModel;
using weldeRel.Ext;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using ZonalOCR.DataAccess;
using ZonalOCR.Extensions;
using ZonalOCR.Helpers;
using ZonalOCR.IO;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.ViewModels;
using ZonalOCR.Views;

namespace ZonalOCR.Recognition
{
    public class FileProcessing : IDisposable
    {
        /// <summary>
        /// Held by the reader-based IdentifyPage for a whole parallel identification, so this
        /// instance identifies only one input page at a time.
        /// </summary>
        private object lockBitmap = new object();
        /// <summary>
        /// Every identification task clones the same page bitmap. A System.Drawing bitmap cannot be
        /// read from several threads at once, so the clone is taken under this lock and each task
        /// then works on its own copy.
        /// </summary>
        private object lockPage = new object();
        private IDataService dataService;
        /// <summary>
        /// The caller's collection, shared rather than copied. FileListHelper walks it to find next
        /// files and parent files, and file states set here show up in the caller's views.
        /// </summary>
        private ObservableCollection<FileView> files;
        /// <summary>
        /// Replaced by each ProcessAllFiles and ProcessFile call, so identification always uses the
        /// templates passed by the latest caller.
        /// </summary>
        private ObservableCollection<FormView> forms;
        /// <summary>
        /// The page counts of the form templates
        /// </summary>
        private Dictionary<Form, int> templatePagesCount = new Dictionary<Form, int>();
        /// <summary>
        /// When false, every entry point first requires CheckIfClientInstalled to pass.
        /// </summary>
        private bool isOnline;
        /// <summary>
        /// Read once in the constructor. Thresholds, OCR mode and save behaviour all come from this
        /// copy.
        /// </summary>
        private GeneralSettingsModel generalSettings;
        private LicenseKeychain license;
        private readonly ComponentManager componentManager;
        /// <summary>
        /// When true, files already in the Saved state are skipped by both the batch walk and the
        /// step-by-step search.
        /// </summary>
        private bool skipProcessed = true;


        /// <summary>
        /// Keeps references to the caller's collections instead of copies, so parts, states and
        /// identification results written here are visible to the caller.
        /// </summary>
        public FileProcessing(IDataService dataService, ObservableCollection<FileView> files, ObservableCollection<FormView> forms, LicenseKeychain license, bool isOnline)
        {
            this.dataService = dataService;
            this.files = files;
            this.forms = forms;
            this.license = license;
            this.isOnline = isOnline;
            generalSettings = SettingsModel.GeneralSettingsModel;
            if (generalSettings == null)
                generalSettings = new GeneralSettingsModel();

            // The processing methods raise UpdateProgress without a null check. Attaching this
            // handler here means the event always has at least one subscriber.
            UpdateProgress += DoUpdateProcess;
            // A single component manager is shared by every OCRManager created during page
            // processing. It is released in Dispose.
            componentManager = new ComponentManager(license, new DebugOptions());
        }

        /// <summary>
        /// Processes all files in background thread.
        /// </summary>
        /// <param name="startFile">The start file.</param>
        /// <param name="forms">The forms.</param>
        public void ProcessAllFiles(FileView startFile, ObservableCollection<FormView> forms, Constants.SourceType sourceType)
        {
            LogHelper.Info("ProcessAllFiles is started");
            // The templates given here are the ones RunIdentification reads through the forms
            // field on the background task.
            this.forms = forms;
            // In offline mode a missing client stops the run before any dialog or task starts. The
            // check has already set every file's state to report this.
            if (!isOnline && !CheckIfClientInstalled())
            {
                LogHelper.Info("Desktop Client is not installed");
                return;
            }

            // The dialog is sized by the number of forms. The continuation closes it through a
            // CloseDialog message.
            var progress = new ProgressDialog(forms.Count, startFile.Name);
            // Written by the worker closure and read in the continuation. Because the worker
            // catches everything, the task itself completes normally, and the error is shown on
            // the UI thread after the dialog is closed.
            Exception identificationException = null;
            TasksList.Instance.StartNew(() =>
            {
                try
                {
                    ProcessAllFilesInternal(startFile, sourceType);
                }
                catch (Exception e)
                {
                    identificationException = e;
                }
            })
            .ContinueWith((task) =>
            {
                // Runs whether the batch finished, was canceled or failed. All list and dialog
                // work is marshalled to the UI thread.
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    TasksList.Instance.Clear();
                    // Files can be removed during the batch when IsRemoveAfterSave is on. If the
                    // start file is gone, the first remaining file is activated instead; with an
                    // empty list, nothing is activated.
                    if (files.Count > 0)
                    {
                        if (!files.Contains(startFile))
                            startFile = files[0];

                        FileListHelper.ActivateFile(startFile, files);
                        Messenger.Default.Send<FileView>(startFile);
                    }

                    Messenger.Default.Send<CloseDialog>(new CloseDialog(progress));
                    if (identificationException != null)
                        ExceptionHandlingHelper.LogAndShow(identificationException);
                    LogHelper.Info("ProcessAllFiles is finished");
                    GC.Collect();
                });
            });
            // The dialog is shown only after the background task has been started.
            progress.Show();
        }

        /// <summary>
        /// Processes file in background thread.
        /// </summary>
        /// <param name="selectedFile">The selected file.</param>
        /// <param name="forms">The forms.</param>
        public void ProcessFile(FileView selectedFile, ObservableCollection<FormView> forms)
        {
            LogHelper.Info("ProcessFile is started");
            this.forms = forms;
            // Makes the processed file the selected entry of the shared list before work begins.
            FileListHelper.SelectFile(selectedFile, files);
            // Stamps the thresholds used for this run onto the file, so later views compare
            // against the same values that identification used.
            selectedFile.OcrConfidence = generalSettings.FieldsOcrConfidence;
            selectedFile.IdentificationConfidence = generalSettings.FormIdentificationConfidence;
            Messenger.Default.Send<TrayNotification>(new TrayNotification(Resources.TrayNotification_Title, string.Format(Resources.TrayNotification_ProcessingIsStarted, selectedFile.Name)));

            ProgressDialog progress = new ProgressDialog(forms.Count, selectedFile.Name);
            Exception identificationException = null;
            TasksList.Instance.StartNew(() =>
            {
                try
                {
                    // Only identification runs here, with no StoreFile step. The file ends in
                    // NotSaved, NotIdentified or FileCantBeProcessed, and nothing is stored.
                    RunIdentification(selectedFile, selectedFile.IdentificationConfidence, generalSettings.OcrMode);
                }
                catch (Exception e)
                {
                    identificationException = e;
                }
            })
            .ContinueWith((task) =>
            {
                TasksList.Instance.Clear();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send<FileView>(selectedFile); // to show last messages
                    Messenger.Default.Send<CloseDialog>(new CloseDialog(progress));
                    if (identificationException != null)
                        ExceptionHandlingHelper.LogAndShow(identificationException);
                    LogHelper.Info("ProcessFile is finished");
                });
            });

            progress.Show();
        }

        /// <summary>
        /// Walks the file list from selectedFile through FileListHelper.NextFile until no next file
        /// exists. Each eligible file is identified, then stored, then optionally removed. A
        /// canceled identification ends the whole walk.
        /// </summary>
        private void ProcessAllFilesInternal(FileView selectedFile, Constants.SourceType sourceType)
        {
            LogHelper.Info("ProcessAllFilesInternal is started");
            // Turns data-service caching on for the batch; the normal end of the walk turns it off
            // again.
            dataService.SetShouldCache(true);
            while (selectedFile != null)
            {
                // Skips three kinds of file: already saved files when skipProcessed is set, part
                // files (which StoreFile handles through their parent), and files whose SourceType
                // shares no flag bit with the requested sourceType mask.
                if ((selectedFile.FileState == Constants.FileState.Saved && skipProcessed) ||
                    selectedFile.IsPartFile ||
                    ((selectedFile.SourceType & sourceType) == 0))
                {
                    LogHelper.Info("Skip file " + selectedFile.Name);
                    selectedFile = FileListHelper.NextFile(selectedFile, files);
                    continue;
                }

                // Resets the progress display for the new file: zero pages, forms and counts.
                UpdateProgress(selectedFile.Name, 0, 0, 0, 0, 0);
                // The name is copied to a local because selectedFile is reassigned later in the
                // loop, and the posted UI callback must report this file.
                var fileName = selectedFile.Name;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send<TrayNotification>(new TrayNotification(Resources.TrayNotification_Title, string.Format(Resources.TrayNotification_ProcessingIsStarted, fileName)));
                });
                selectedFile.OcrConfidence = generalSettings.FieldsOcrConfidence;
                selectedFile.IdentificationConfidence = generalSettings.FormIdentificationConfidence;
                // RunIdentification returns false only when processing was canceled; other
                // failures throw. Returning here stops the batch at the canceled file.
                bool runWasSuccessfull = RunIdentification(selectedFile, generalSettings.FormIdentificationConfidence, generalSettings.OcrMode);
                if (!runWasSuccessfull)
                {
                    LogHelper.Info("Error during RunIdentification");
                    return;
                }
                // The next file is taken before storing and before the removal message, while
                // selectedFile is still in files.
                FileView nextFile = FileListHelper.NextFile(selectedFile, files);
                StoreFile(selectedFile);
                if (generalSettings.IsRemoveAfterSave &&
                    selectedFile.FileState == Constants.FileState.Saved)
                {
                    // Dispatcher.Invoke is synchronous, unlike the BeginInvoke calls used
                    // elsewhere. The removal message is therefore handled on the UI thread before
                    // the loop moves on.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Messenger.Default.Send<RemoveFileAfterSave>(new RemoveFileAfterSave(selectedFile));
                    });
                }
                selectedFile = nextFile;
            }
            dataService.SetShouldCache(false);
            LogHelper.Info("ProcessAllFilesInternal is finished");
        }

        /// <summary>
        /// Returns selectedFile itself when it qualifies, otherwise the first later entry that
        /// matches sourceType and is not an already saved file. It returns null when none remains.
        /// Unlike the batch walk, it steps with NextFilePart, so parts are visited individually.
        /// </summary>
        public FileView GetNextFileForStepByStep(FileView selectedFile, Constants.SourceType sourceType)
        {
            while (selectedFile != null &&
                (((selectedFile.SourceType & sourceType) == 0) ||
                (selectedFile.FileState == Constants.FileState.Saved && skipProcessed)))
            {
                selectedFile = FileListHelper.NextFilePart(selectedFile, files);
            }

            return selectedFile;
        }

        /// <summary>
        /// A note is raised only when storing left the file in the Saved state. Any other outcome
        /// is silent.
        /// </summary>
        private void ShowSaveResult(FileView selectedFile, string savedFileName)
        {
            if (selectedFile.FileState == Constants.FileState.Saved)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    NoteHelper.ShowNote(String.Format(Resources.File_SavedMessage, savedFileName));
                });
            }
        }

        /// <summary>
        /// A fresh StoreFileManager is created per call and disposed at the end. For a file with
        /// parts, each part is checked and stored against its own best template, and the parent is
        /// not stored itself. The last argument is true only in StepByStepManualRouting mode.
        /// </summary>
        private void StoreFile(FileView selectedFile)
        {
            LogHelper.Info("StoreFile is started. FileView: " + selectedFile.Name);
            using (StoreFileManager storeFileManager = new StoreFileManager(dataService, files, isOnline, license, SettingsModel.GeneralSettingsModel, false))
            {
                string savedFilePath = String.Empty;
                storeFileManager.LoadFile(selectedFile);
                if (selectedFile.HasParts)
                {
                    foreach (FileView lastFile in selectedFile.Parts)
                    {
                        // From here on, selectedFile refers to the part. The recognition check,
                        // the store call and ShowSaveResult all see the part's own state.
                        selectedFile = lastFile;
                        if (IsFileRecognized(selectedFile))
                        {
                            savedFilePath = storeFileManager.StoreFormResults(selectedFile, selectedFile.IdentificationResult.BestTemplate,
                            generalSettings.ProcessingBehavior == Constants.ProcessingBehavior.StepByStepManualRouting);
                        }
                        ShowSaveResult(selectedFile, savedFilePath);
                    }
                }
                else
                {
                    if (IsFileRecognized(selectedFile))
                    {
                        savedFilePath = storeFileManager.StoreFormResults(selectedFile, selectedFile.IdentificationResult.BestTemplate,
                            generalSettings.ProcessingBehavior == Constants.ProcessingBehavior.StepByStepManualRouting);
                    }
                    ShowSaveResult(selectedFile, savedFilePath);
                }
            }
            LogHelper.Info("StoreFile is finished");
        }

        /// <summary>
        /// Decides whether a file may be stored. An unidentified file passes, without running
        /// recognition, only when IsStoreIfIdentificationFails is set. An identified file passes
        /// only if RunRecognition finds every field confident enough.
        /// </summary>
        private bool IsFileRecognized(FileView selectedFile)
        {
            if (!selectedFile.IsIdentified && generalSettings.IsStoreIfIdentificationFails)
            {
                return true;
            }
            else if (!selectedFile.IsIdentified)
            {
                return false;
            }
            else
            {
                return RunRecognition(selectedFile, selectedFile.IdentificationResult.BestTemplate, generalSettings.FieldsOcrConfidence);
            }
        }

        /// <summary>
        /// Recognize currentFormIdentificationResult with a special flag.
        /// </summary>
        public FormIdentificationResult RecognizeFileWithNotIdentifiedForm(FileView selectedFile, FormIdentificationResult oldFormIdentificationResult)
        {
            // Re-runs a single form result that did not identify well and returns a merged result,
            // or null if it was canceled, produced nothing, or the client is missing.
            LogHelper.Info("ProcessForm is started");
            if (!isOnline && !CheckIfClientInstalled())
            {
                LogHelper.Info("Desktop Client is not installed");
                return null;
            }

            try
            {
                // The branch depends on the old result's average confidence. A value above zero,
                // for example 35, means the form matched weakly, so identification is repeated
                // with only that form and the low-confidence flag. A value of zero means no match
                // at all, so the form's zones are applied page by page without identification.
                IdentificationResult identificationResult = oldFormIdentificationResult.AvgConfidence > 0
                    ? ProcessFileWithLowConfidenceForm(selectedFile, oldFormIdentificationResult.Form)
                    : ProcessFileWithNotIdentifiedForm(selectedFile, oldFormIdentificationResult.Form);

                if (identificationResult == null || identificationResult.FormIdentificationResults == null || identificationResult.FormIdentificationResults.Count == 0)
                {
                    LogHelper.Info("No results after form identification");
                    return null;
                }

                // Only the first form result of the new run is used. It keeps the old confidences
                // and name.
                var newFormIdentificationResult = FixNewIdentificationResult(oldFormIdentificationResult,
                    identificationResult.FormIdentificationResults.First());
                LogHelper.Info("ProcessForm is finished successfully");
                return newFormIdentificationResult;
            }
            catch (AggregateException aggregateException)
            {
                foreach (var exception in aggregateException.InnerExceptions)
                {
                    LogHelper.Error(exception);
                    if (exception is TaskCanceledException)
                        return null;
                    continue;
                }
            }
            catch (OperationCanceledException oce)
            {
                LogHelper.Error(oce);
                return null;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                throw ex;
            }
            finally
            {
                // Clears the shared task list on every path, including success and rethrow.
                TasksList.Instance.Clear();
            }
            return null;
        }

        /// <summary>
        /// Identifies one file against the current forms and stores the outcome on it. Returns true
        /// on success. Returns false on cancellation, after raising ProcessingCanceled. Other
        /// errors are rethrown; a nested AggregateException is unwrapped one level first. The
        /// finally block always posts ReleaseMouseCursor to the UI thread.
        /// </summary>
        private bool RunIdentification(FileView selectedFile, int identificationConfidence, Constants.OcrMode mode)
        {
            LogHelper.Info("RunIdentification is started");
            try
            {
                // In Single mode only the first form is used. First throws when forms is empty,
                // which reaches the general catch and is rethrown.
                var templates = forms.Select(item => item.Form);
                FileListHelper.ClearFileIndetificationResult(selectedFile, files);
                List<IdentificationResult> identificationResult = mode == Constants.OcrMode.Single
                    ? IdentifyFileInSingleFormMode(selectedFile, templates.First())
                    : IdentifyFile(selectedFile, templates);
                SaveIdentificationResult(selectedFile, identificationResult, identificationConfidence);
            }
            catch (AggregateException aggregateException)
            {
                foreach (var exception in aggregateException.InnerExceptions)
                {
                    LogHelper.Error(exception);
                    if (exception is AggregateException)
                    {
                        if (exception.InnerException is TaskCanceledException ||
                            exception.InnerException is OperationCanceledException)
                        {
                            if (ProcessingCanceled != null)
                                ProcessingCanceled();
                            return false;
                        }
                        else
                        {
                            throw exception.InnerException;
                        }
                    }
                    else if (exception is TaskCanceledException ||
                        exception is OperationCanceledException)
                    {
                        if (ProcessingCanceled != null)
                            ProcessingCanceled();
                        return false;
                    }
                    else
                    {
                        throw exception;
                    }
                }
            }
            catch (OperationCanceledException oce)
            {
                LogHelper.Error(oce);
                if (ProcessingCanceled != null)
                    ProcessingCanceled();
                return false;
            }
            catch (Exception ex)
            {
                LogHelper.Error(ex);
                throw ex;
            }
            finally
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    OnReleaseMouseCursor();
                });
            }
            LogHelper.Info("RunIdentification is finished");
            return true;
        }
        /// <summary>
        /// Saves the identification result to the file.
        /// </summary>
        private void SaveIdentificationResult(FileView selectedFile, List<IdentificationResult> identificationResult, int identificationConfidence)
        {
            LogHelper.Info("SaveIdentificationResult is started");

            if (identificationResult == null)
            {
                selectedFile.FileState = Constants.FileState.FileCantBeProcessed;
                LogHelper.Info("File cannot be processed");
                return;
            }

            // One result means the whole file is a single form. It counts as identified only if a
            // best template exists, is flagged identified, and has an average confidence at or
            // above the threshold; with a threshold of 80, an average of 79 gives NotIdentified.
            // Zero or several results take the parts branch, where the file is identified only if
            // every part is.
            if (identificationResult.Count == 1)
            {
                selectedFile.IdentificationResult = identificationResult[0];
                selectedFile.IsIdentified = selectedFile.IdentificationResult.BestTemplate != null &&
                    selectedFile.IdentificationResult.BestTemplate.IsIdentified &&
                    selectedFile.IdentificationResult.BestTemplate.AvgConfidence >= identificationConfidence;
            }
            else
            {
                FileListHelper.AddIdentifiedParts(identificationResult, selectedFile, identificationConfidence, files);
                selectedFile.IsIdentified = selectedFile.Parts.All(part => part.IsIdentified);
            }
            selectedFile.FileState = selectedFile.IsIdentified ? Constants.FileState.NotSaved : Constants.FileState.NotIdentified;
            LogHelper.Info(String.Format("FileState={0}", selectedFile.FileState.ToString()));
            LogHelper.Info("SaveIdentificationResult is finished");
        }

        /// <summary>
        /// Identify file with templates
        /// </summary>
        /// <param name="file">file for recognition</param>
        /// <param name="templates">Templates for identification</param>
        /// <param name="recognizeFormWithLowConfidence">Recognize Form template From page. Optional parameter.</param>
        /// <returns></returns>
        private List<IdentificationResult> IdentifyFile(FileView file, IEnumerable<Form> templates, bool recognizeFormWithLowConfidence = false)
        {
            LogHelper.Info("IdentifyFile is started");
            // processingResultList holds finished documents, and currentFormPageProcessingResults
            // holds the pages of the document still being assembled. The analyzer moves pages from
            // the second list into the first as documents close.
            List<IdentificationResult> processingResultList = new List<IdentificationResult>();
            List<PageProcessingResult> currentFormPageProcessingResults = new List<PageProcessingResult>();

            using (DocumentPageReader pagePreviewer = new DocumentPageReader(license))
            {
                // A part file has no file of its own. Its pages are read from the parent's
                // document.
                string fileViewPath = GetFileViewPath(file);
                if (!pagePreviewer.LoadFile(fileViewPath))
                {
                    throw new Exception(string.Format("Cannot load file {0}", fileViewPath));
                }

                int startPage = 0;
                int endPage = pagePreviewer.PageCount - 1;
                // A part file is rescanned only over its earlier range. For example, a part with
                // BeginFormPage 3 and EndFormPage 5 scans pages 3 to 5 of the parent.
                if (file.IsPartFile && file.IdentificationResult != null)
                {
                    startPage = file.IdentificationResult.BeginFormPage;
                    endPage = file.IdentificationResult.EndFormPage;
                }

                UpdateProgress(file.Name, pagePreviewer.PageCount, templates.Count(), 0, 0, 0);
                // The page of the matched template that the next input page is expected to match.
                // The analyzer advances or resets it by ref.
                int templatePageNumber = 0;
                // Shares the page-count cache, which IdentifyPageParallel fills as templates are
                // first loaded.
                PageResultsAnalyzer pageResultsAnalyzer = new PageResultsAnalyzer(templatePagesCount, generalSettings.OcrMode, generalSettings.SingleOcrMode);
                bool wasProcessingFinished = false;
                var currentTemplates = templates.ToList();
                bool isFirstTry = true;
                // pageNumber is also passed by ref to the analyzer, which can move the loop
                // position forwards or back.
                for (int pageNumber = startPage; pageNumber <= endPage; pageNumber++)
                {
                    CheckIfCanceled();
                    UpdateProgress(file.Name, pagePreviewer.PageCount, currentTemplates.Count(), pageNumber, null, null);
                    List<PageProcessingResult> currentProcessingResults = IdentifyPage(pagePreviewer, currentTemplates, pageNumber, templatePageNumber,
                                                    generalSettings.FormIdentificationConfidence, recognizeFormWithLowConfidence);
                    CheckIfCanceled();
                    pageResultsAnalyzer.ProcessCurrentPageResults(currentProcessingResults, processingResultList,
                        currentFormPageProcessingResults, ref templatePageNumber, ref pageNumber);
                    // isFirstTry is true only while the first scanned page is being analysed. Once
                    // the analyzer reports the scan finished, the rest of the file is not read.
                    wasProcessingFinished = pageResultsAnalyzer.IsProcessingFinished(isFirstTry, currentProcessingResults, processingResultList);
                    if (wasProcessingFinished)
                    {
                        isFirstTry = false;
                        break;
                    }

                    // Narrows the candidates for the next page to the templates that identified
                    // this one, falling back to all templates when none did. With ten templates,
                    // if page 0 matches A and C, page 1 is compared only with A and C. If page 1
                    // matches neither, page 2 is compared with all ten again.
                    if (currentProcessingResults.Count == 0)
                    {
                        currentTemplates = templates.ToList();
                    }
                    else
                    {
                        currentTemplates = currentProcessingResults.Where(res => res.IsIdentified).Select(f => f.Form).ToList();
                        if (currentTemplates == null || currentTemplates.Count == 0)
                        {
                            currentTemplates = templates.ToList();
                        }
                    }

                    isFirstTry = false;
                    CheckIfCanceled();
                }

                // Pages still being assembled when the loop ends form a final document. The last
                // argument asks for Template-mode handling.
                if (currentFormPageProcessingResults.Count() > 0)
                {
                    IdentificationResult identificationResult = 
                        IdentificationResult.GetIdentificationResult(
                            currentFormPageProcessingResults, templatePagesCount, generalSettings.OcrMode == Constants.OcrMode.Template);
                    processingResultList.Add(identificationResult);
                }

                // After an early stop, the last document with a best template is extended to the
                // file's last page. For example, in a 12-page file stopped at page 4, that
                // document's EndFormPage becomes 11.
                if (wasProcessingFinished)
                {
                    IdentificationResult newestIdentificationResult = processingResultList.LastOrDefault(result => result.BestTemplate != null);
                    if (newestIdentificationResult != null)
                        newestIdentificationResult.EndFormPage = pagePreviewer.PageCount - 1;
                }

                // Reports the file as complete: every page done and every form counted.
                UpdateProgress(file.Name, pagePreviewer.PageCount, forms.Count, pagePreviewer.PageCount, forms.Count, null);
            }
            LogHelper.Info("IdentifyFile is finished");
            return processingResultList;
        }

        private List<IdentificationResult> IdentifyFileInSingleFormMode(FileView file, Form singleForm)
        {
            LogHelper.Info("IdentifyFileInSingleFormMode is started");
            // Wraps the single form in a list so the normal scan runs against it alone, without
            // the low-confidence flag.
            List<Form> templates = new List<Form>() { singleForm };
            return IdentifyFile(file, templates);
        }

        /// <summary>
        /// Counts the pages of the form's first template image. A form without images gives 0, and
        /// an image that cannot be loaded throws.
        /// </summary>
        private int GetTemplatePagesCount(Form form)
        {
            using (DocumentPageReader templatePagePreviewer = new DocumentPageReader(license))
            {
                TemplateImage templateImage = form.TemplateImages.FirstOrDefault();
                if (templateImage == null)
                {
                    return 0;
                }
                if (!templatePagePreviewer.LoadFile(templateImage.Image, templateImage.ImageExtension))
                {
                    throw new Exception(string.Format("Cannot load template file for form \"{0}\"", form.Name));
                }
                return templatePagePreviewer.PageCount;

            }
        }

        /// <summary>
        /// Part files share the parent's document, so the parent's path is returned for them.
        /// </summary>
        private string GetFileViewPath(FileView file)
        {
            string filePath = file.Path;
            if (file.IsPartFile)
            {
                var parentFile = FileListHelper.GetParentFile(file, files);
                filePath = parentFile.Path;
            }
            return filePath;
        }

        /// <summary>
        /// Merges a rerun result with the old one, index by index over the pages. Each new page
        /// that has a recognition result and an old counterpart takes the old identification
        /// confidence and is marked not identified. New pages beyond the old count, or without
        /// results, are left as they are. The old name is carried over.
        /// </summary>
        private FormIdentificationResult FixNewIdentificationResult(FormIdentificationResult oldResult, FormIdentificationResult newResult)
        {
            for (int i = 0; i < newResult.PageProcessingResults.Count; i++)
            {
                var currentProcessingResult = newResult.PageProcessingResults[i];
                if (currentProcessingResult.RecognitionResult == null)
                {
                    LogHelper.Info(string.Format("No recognition result for {0} page", i));
                    continue;
                }

                if (i >= oldResult.PageProcessingResults.Count)
                {
                    continue;
                }

                var oldProcessingResult = oldResult.PageProcessingResults[i];
                if (oldProcessingResult == null)
                {
                    LogHelper.Info(string.Format("No old recognition result for {0} page", i));
                    continue;
                }
                currentProcessingResult.RecognitionResult.IdentificationConfidence = oldProcessingResult.RecognitionResult.IdentificationConfidence;
                currentProcessingResult.RecognitionResult.IsIdentified = false;
            }
            newResult.Name = oldResult.Name;
            return newResult;
        }

        /// <summary>
        /// Applies the form's zones to the file's pages without identifying them. It pairs the page
        /// at BeginFormPage plus k with template page k. For example, a range of 2 to 6 (five
        /// pages) against a three-page template processes pages 2, 3 and 4 against template pages
        /// 0, 1 and 2. It needs file.IdentificationResult to be set.
        /// </summary>
        private IdentificationResult ProcessFileWithNotIdentifiedForm(FileView file, Form form)
        {
            LogHelper.Info("RecognizeFileWithNotIdentifiedFormInternal is started");
            CheckIfCanceled();

            int templatePageCount = GetTemplatePagesCount(form);
            if (templatePageCount == 0)
            {
                throw new Exception("RecognizeFileWithNotIdentifiedForm: no template pages");
            }

            // A local dictionary that hides the field of the same name, so the shared template
            // page cache is not changed by this forced run.
            Dictionary<Form, int> templatePagesCount = new Dictionary<Form, int>();
            templatePagesCount.Add(form, templatePageCount);
            using (OCRManager ocrManager = new OCRManager(license, componentManager))
            {
                CheckIfCanceled();
                using (DocumentPageReader filePreviewer = new DocumentPageReader(license))
                {
                    CheckIfCanceled();
                    string fileViewPath = GetFileViewPath(file);
                    if (!filePreviewer.LoadFile(fileViewPath))
                    {
                        throw new Exception(string.Format("Cannot load file {0}", file.Path));
                    }
                    List<PageProcessingResult> formPageProcessingResultList = new List<PageProcessingResult>();

                    int startFormPage = file.IdentificationResult.BeginFormPage;
                    var countForProcessing = file.IdentificationResult.EndFormPage - startFormPage + 1;
                    int totalFormPagesCount = Math.Min(countForProcessing, templatePagesCount[form]);
                    int templatePageNumber = 0;
                    UpdateProgress(file.Name, totalFormPagesCount, 1, 0, 0, 0);
                    // Counts the pages done so far; it is reported as the processed count in
                    // progress updates.
                    int token = 0;
                    for (int pageNumber = startFormPage; pageNumber < startFormPage + totalFormPagesCount; pageNumber++)
                    {
                        CheckIfCanceled();
                        UpdateProgress(null, null, null, pageNumber - startFormPage, null, null);
                        using (Bitmap pageBitmap = filePreviewer.GetPageBitmap(pageNumber, false))
                        {
                            var fields = form.Fields.Where(f => !f.ZoneIsNull() && f.PageNumber == templatePageNumber).ToList();
                            // The page bitmap is passed as its own template, with confidence 0 and
                            // template content not excluded, so only the form's field zones drive
                            // the OCR.
                            PageProcessingResult currentPageProcessingResult = ProcessPage(ocrManager, pageBitmap,
                                  pageNumber, pageBitmap, templatePageNumber, form, fields, 0, false, false);
                            // Pages forced onto the form are always recorded as not identified,
                            // whatever the OCR reports.
                            currentPageProcessingResult.RecognitionResult.IsIdentified = false;
                            formPageProcessingResultList.Add(currentPageProcessingResult);
                        }
                        token++;
                        UpdateProgress(null, null, null, pageNumber - startFormPage, null, token);
                        templatePageNumber++;
                    }
                    UpdateProgress(null, null, null, totalFormPagesCount, 1, null);
                    LogHelper.Info("RecognizeFileWithNotIdentifiedFormInternal is finished");
                    // The list is empty when the range or the template page count gives no pages
                    // to process; the caller then receives null.
                    if (formPageProcessingResultList.Count() == 0)
                    {
                        return null;
                    }
                    else
                    {
                        return IdentificationResult.GetIdentificationResult(formPageProcessingResultList, templatePagesCount,
                            generalSettings.OcrMode == Constants.OcrMode.Template);
                    }
                }
            }
        }

        /// <summary>
        /// Repeats identification with the one form and the low-confidence flag, and returns the
        /// first document found or null.
        /// </summary>
        private IdentificationResult ProcessFileWithLowConfidenceForm(FileView file, Form form)
        {
            List<Form> templates = new List<Form>() { form };
            List<IdentificationResult> identificationResults = IdentifyFile(file, templates, recognizeFormWithLowConfidence: true);
            if (identificationResults == null)
                return null;
            return identificationResults.FirstOrDefault();
        }

        /// <summary>
        /// Identify page with templates
        /// </summary>
        /// <param name="pagePreviewer">Input file reader</param>
        /// <param name="templates">Forms templates for identification</param>
        /// <param name="pageNumber">Current input file page</param>
        /// <param name="templatePageNumber">Current template page</param>
        /// <param name="recognizeFormWithLowConfidence">Recognize Form template From page. Optional parameter.</param>
        /// <returns>Page processing result</returns>
        private List<PageProcessingResult> IdentifyPage(
            DocumentPageReader pagePreviewer, IEnumerable<Form> templates,
            int pageNumber, int templatePageNumber, int identificationConfidence, bool recognizeFormWithLowConfidence)
        {
            LogHelper.Info("IdentifyPage is started");
            // The lock is held until every template comparison for this page has finished.
            lock (lockBitmap)
            {
                // The page bitmap is disposed only after IdentifyPageParallel returns. That method
                // waits for all tasks, and every task clones this bitmap.
                using (Bitmap page = pagePreviewer.GetPageBitmap(pageNumber, false))
                {
                    return IdentifyPageParallel(page, pageNumber, templates, templatePageNumber, identificationConfidence, recognizeFormWithLowConfidence);
                }
            }
        }

        /// <summary>
        /// Compares one input page with each candidate template. A single reader loads the
        /// templates in turn, and each comparison runs on its own task. Results are collected in
        /// completion order, not template order. Task.WaitAll at the end rethrows task failures as
        /// an AggregateException.
        /// </summary>
        private List<PageProcessingResult> IdentifyPageParallel(Bitmap page, int pageNumber, IEnumerable<Form> forms, int templatePageNumber, int identificationConfidence, bool recognizeFormWithLowConfidence)
        {
            LogHelper.Info("IdentifyPageParallel is started");
            int cpuCoresCount = Environment.ProcessorCount;
            List<PageProcessingResult> allProccessingResults = new List<PageProcessingResult>();
            object lockProcessingResult = new object();
            object lockPagePreviewer = new object();
            List<Task> tasksList = new List<Task>();

            UpdateProgress(null, null, null, null, 1, null);

            using (var pagePreviewer = new DocumentPageReader(license))
            {
                int templateNumber = 0;
                foreach (var form in forms)
                {
                    CheckIfCanceled();
                    var templateImage = form.TemplateImages.FirstOrDefault();
                    if (templateImage == null)
                        continue;

                    // Uses the cached page count to skip a template before loading it. A two-page
                    // template is skipped when templatePageNumber is 2.
                    if (templatePagesCount.ContainsKey(form) && templatePageNumber >= templatePagesCount[form])
                        continue;

                    lock (lockPagePreviewer)
                    {
                        if (!pagePreviewer.LoadFile(templateImage.Image, templateImage.ImageExtension))
                            throw new Exception(string.Format("Cannot load template file for form \"{0}\"", form.Name));

                        // The first load of a form records its page count in the shared cache,
                        // which later pages and the analyzer read.
                        if (!templatePagesCount.ContainsKey(form))
                            templatePagesCount.Add(form, pagePreviewer.PageCount);

                        if (templatePageNumber >= pagePreviewer.PageCount)
                        {
                            LogHelper.Info("Skip form because pageCount less then need");
                            continue;
                        }

                        CheckIfCanceled();
                        // Throttles to one running task per core. With 4 cores and 10 templates,
                        // four tasks start, and the fifth waits until any one of them completes.
                        tasksList.RemoveAll(task => task.IsCompleted || task.IsCanceled || task.IsFaulted);
                        if (tasksList.Count >= cpuCoresCount)
                        {
                            LogHelper.Info("WaitAny tasks");
                            Task.WaitAny(tasksList.ToArray());
                        }

                        CheckIfCanceled();
                        // The template page is read on this thread before the task starts, because
                        // the reader is reloaded with the next template on the following
                        // iteration. The task disposes this bitmap when it is done.
                        var templateBitmap = pagePreviewer.GetPageBitmap(templatePageNumber, true);
                        LogHelper.Info("Task run for " + form.Name);
                        Task identificationTask = TasksList.Instance.StartNew(() =>
                        {
                            PageProcessingResult pageProcessingResult = IdentifyPage(templateBitmap, 
                                page, pageNumber, templatePageNumber, form, identificationConfidence, recognizeFormWithLowConfidence);

                            lock (lockProcessingResult)
                            {
                                allProccessingResults.Add(pageProcessingResult);
                            }

                            // templateNumber is changed only inside this UI callback, so it counts
                            // finished comparisons. The processed figure is pageNumber times the
                            // form count plus that number; on page 2 with 5 forms, the third
                            // finished template reports 13.
                            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                            {
                                templateNumber++;
                                UpdateProgress(null, null, null, null, templateNumber, pageNumber * forms.Count() + templateNumber);
                            });
                        });

                        tasksList.Add(identificationTask);
                        CheckIfCanceled();
                    }
                }
                CheckIfCanceled();
                // Blocks until every comparison for this page is done, so the returned list is
                // complete and the caller can dispose the page.
                Task.WaitAll(tasksList.ToArray());
            }
            LogHelper.Info("IdentifyPageParallel is finished");
            return allProccessingResults;
        }

        /// <summary>
        /// Identify page with one template
        /// </summary>
        /// <param name="template">Template page image</param>
        /// <param name="page">Input file page image</param>
        /// <param name="pageNumber">Current input file page</param>
        /// <param name="templatePageNumber">Current template page</param>
        /// <param name="recognizeFormWithLowConfidence">Recognize Form template From page. Optional parameter.</param>
        /// <returns>Page processing result</returns>
        private PageProcessingResult IdentifyPage(Bitmap template, Bitmap page, int pageNumber, int templatePageNumber, Form form,
            int identificationConfidence, bool recognizeFormWithLowConfidence)
        {
            LogHelper.Info("IdentifyPage is started");
            // Cloned under the shared lock. The clone and the template bitmap passed in belong to
            // this method, which disposes both.
            lock (lockPage)
            {
                page = (Bitmap)page.Clone();
            }
            PageProcessingResult currentPageProcessingResult = null;

            // Only fields placed on this template page and having a zone are recognized.
            List<Field> pageFields = form.Fields.Where(f => !f.ZoneIsNull() && f.PageNumber == templatePageNumber).ToList();
            // A separate OCRManager is created per comparison, all sharing the instance's
            // component manager.
            using (OCRManager ocrManager = new OCRManager(license, componentManager))
            {
                currentPageProcessingResult = ProcessPage(ocrManager, page, pageNumber, template, templatePageNumber, form, pageFields,
                    identificationConfidence, true, recognizeFormWithLowConfidence);
            }
            // Overrides the OCR manager's flag: the page counts as identified when its confidence
            // is at least the threshold. With a threshold of 70, a confidence of 70 counts.
            currentPageProcessingResult.RecognitionResult.IsIdentified = currentPageProcessingResult.RecognitionResult.IdentificationConfidence >= identificationConfidence;
            page.Dispose();
            template.Dispose();
            LogHelper.Info("IdentifyPage is finished");
            return currentPageProcessingResult;
        }

        /// <summary>
        /// Runs OCR for one page against one template. Each field result whose field is found by
        /// name gets a type-specific checker. A checker that accepts the value and is also an
        /// IFieldAction may change the page numbers and the recognition result. pageNumber and
        /// templatePageNumber are local copies, so any change reaches the caller only through the
        /// returned result.
        /// </summary>
        private PageProcessingResult ProcessPage(OCRManager ocrManager, Bitmap page, int pageNumber, Bitmap template, int templatePageNumber, Form form,
            List<Field> pageFields, int identificationConfidence, bool isTemplateContentExcluded, bool recognizeFormWithLowConfidence)
        {
            LogHelper.Info("ProcessPage is started");
            PageRecognitionResult pageRecognitionResult = ocrManager.ProcessPage(page, template, pageFields, identificationConfidence, isTemplateContentExcluded, recognizeFormWithLowConfidence);
            foreach (var fieldResult in pageRecognitionResult.FieldsRecognitionResult)
            {
                Field field = pageFields.Where(f => f.Name == fieldResult.FieldName).FirstOrDefault();
                if (field == null)
                {
                    continue;
                }
                IFieldValueChecker fieldValueChecker = FieldValueCheckerSelector.GetFieldValueChecker((Constants.FieldType)field.FieldType);
                if (fieldValueChecker == null)
                {
                    continue;
                }

                if (fieldValueChecker.Check(fieldResult.ocrResult) && fieldValueChecker is IFieldAction)
                {
                    (fieldValueChecker as IFieldAction).Action(ref pageNumber, ref templatePageNumber, pageRecognitionResult);
                }
            }

            LogHelper.Info("ProcessPage is finished");
            return new PageProcessingResult()
            {
                RecognitionResult = pageRecognitionResult,
                PageNumber = pageNumber,
                Form = form,
                TemplatePageNumber = templatePageNumber
            };
        }

        /// <summary>
        /// Runs recognition for all fields.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="fieldsOcrConfidence">The OCR confidence.</param>
        /// <returns>Returns true if all fields have ocrConfidence higher or equal to specified one. Otherwise returns false.</returns>
        private bool RunRecognition(FileView file, FormIdentificationResult identificationResult, int fieldsOcrConfidence)
        {
            LogHelper.Info("RunRecognition is started");
            // Starts false, so a file that has parts is never checked here. It returns false and
            // is marked NotRecognized.
            bool allFilesHasOcrConfidenceHigher = false;
            if (file.Parts == null || file.Parts.Count() == 0)
            {
                FillRecognizedFieldsValues(identificationResult);
                // Every field on every page must meet the threshold, and a confidence of exactly 0
                // counts as passing. With a threshold of 80, fields at 95, 0 and 81 pass; fields
                // at 95 and 79 fail.
                allFilesHasOcrConfidenceHigher = identificationResult.PageProcessingResults.All(result =>
                    result.RecognitionResult.FieldsRecognitionResult.All(field =>
                        field.ocrConfidence >= fieldsOcrConfidence || field.ocrConfidence == 0));
            }

            if (!allFilesHasOcrConfidenceHigher)
            {
                file.FileState = Constants.FileState.NotRecognized;
            }
            LogHelper.Info(string.Format("RunRecognition is finished File: {0} Result: {1}", file.Name, allFilesHasOcrConfidenceHigher));
            return allFilesHasOcrConfidenceHigher;
        }

        /// <summary>
        /// Copies OCR text onto the form's fields, matching them by name. When a name occurs on
        /// several pages, the later page's text wins.
        /// </summary>
        private void FillRecognizedFieldsValues(FormIdentificationResult formIdentificationResult)
        {
            foreach (PageProcessingResult pageProcessingResult in formIdentificationResult.PageProcessingResults)
            {
                if (pageProcessingResult.RecognitionResult.FieldsRecognitionResult.Count == 0)
                {
                    continue;
                }
                foreach (DrarivanOCR.FieldRecognitionResult fieldResult in pageProcessingResult.RecognitionResult.FieldsRecognitionResult)
                {

                    var field = formIdentificationResult.Form.Fields.Where(f => f.Name == fieldResult.FieldName).FirstOrDefault();
                    if (field != null)
                        if (field != null)
                            field.OcrText = fieldResult.ocrResult;
                }
            }
        }

        /// <summary>
        /// Fills recognition result.
        /// </summary>
        private void FillRecognitionResult(FormIdentificationResult formIdentificationResult, int ocrConfidence, ObservableCollection<FieldView> formFields)
        {
            // The clear is posted first and each add is posted after it, so the list is emptied
            // before it is refilled.
            DispatcherHelper.CheckBeginInvokeOnUI(() => { formFields.Clear(); });
            foreach (PageProcessingResult pageProcessingResult in formIdentificationResult.PageProcessingResults)
            {
                if (pageProcessingResult.RecognitionResult.FieldsRecognitionResult.Count == 0)
                {
                    continue;
                }
                foreach (FieldRecognitionResult fieldResult in pageProcessingResult.RecognitionResult.FieldsRecognitionResult)
                {
                    Field currentField = formIdentificationResult.Form.Fields.Where(f => f.Name == fieldResult.FieldName).FirstOrDefault();
                    if (currentField == null)
                    {
                        continue;
                    }

                    // Computed per field and captured by the posted callback, so each FieldView
                    // gets its own flag.
                    bool isRecognized = false;
                    if (currentField != null)
                    {
                        currentField.OcrText = fieldResult.ocrResult;
                        isRecognized = fieldResult.ocrConfidence >= ocrConfidence;
                    }

                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        formFields.Add(new FieldView(currentField)
                        {
                            IsRecognized = isRecognized,
                            RecognitionResult = fieldResult
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Throws OperationCanceledException once cancellation is requested on the shared TasksList
        /// token. RunIdentification and RecognizeFileWithNotIdentifiedForm catch it.
        /// </summary>
        private void CheckIfCanceled()
        {
            if (TasksList.Instance.ct.IsCancellationRequested)
            {
                TasksList.Instance.ct.ThrowIfCancellationRequested();
            }
        }

        /// <summary>
        /// When the check fails, every file in the list is marked, not just the one being
        /// processed.
        /// </summary>
        private bool CheckIfClientInstalled()
        {
            var result = SelnoToHelper.IsSelnoToInstalled();
            if (!result)
            {
                foreach (var file in files)
                {
                    file.FileState = Constants.FileState.SybeLixClientIsNotInstalled;
                }
            }
            return result;
        }

        public event EventHandler ReleaseMouseCursor;

        private void OnReleaseMouseCursor()
        {
            if (ReleaseMouseCursor != null)
            {
                ReleaseMouseCursor(this, new EventArgs());
            }
        }

        /// <summary>
        /// Updates the progress.
        /// </summary>
        private void DoUpdateProcess(string filename = null, int? pagesCount = default, int? formsCount = default, int? currentPage = default, int? currentForm = default, int? processedFormsCount = default)
        {
            // The log line and the ProgressChanged message are both posted to the UI thread.
            // formsCount is only logged; the message carries the other five values.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                LogHelper.Info(string.Format("DoUpdateProcess filename: {0} pagesCount: {1} formsCound: {2} currentPage: {3} currentForm: {4} processedFormsCount: {5}", filename, pagesCount, formsCount, currentPage, currentForm, processedFormsCount));
                Messenger.Default.Send<ProgressChanged>(new ProgressChanged(filename, pagesCount, currentPage, currentForm, processedFormsCount));
            });
        }

        /// <summary>
        /// Arguments, in order: file name, page count, form count, current page, current form,
        /// processed count. Callers pass null for values they are not updating.
        /// </summary>
        public event Action<string, int?, int?, int?, int?, int?> UpdateProgress;
        /// <summary>
        /// Raised only by RunIdentification when identification is canceled.
        /// </summary>
        public event Action ProcessingCanceled;

        /// <summary>
        /// True when any identified result in the list belongs to the given template page.
        /// </summary>
        private bool IsPageIdentified(List<PageProcessingResult> processingResults, int templatePageNumber)
        {
            return processingResults.Where(item => item.IsIdentified && item.TemplatePageNumber == templatePageNumber).Count() > 0;
        }

        /// <summary>
        /// Releases the component manager shared by every OCRManager this instance creates.
        /// </summary>
        public void Dispose()
        {
            if (componentManager != null)
                componentManager.Dispose();
        }
    }
}
