/*
 * Presents the template-identification results of one file, lets the user pick a template, shows
 * the recognized field values and saves them. FillFormsResults rebuilds FormsResults in FormList
 * order and mirrors them into BindFormsResults, which is the list the view selects from. Changing
 * CurrentFormResultIndex sets CurrentFormResult, which calls FillFormFields; that either lists the
 * field results or first runs recognition in the background for a template not yet processed.
 * Saving writes edited field text back into the form, stores it through StoreFileManager behind a
 * wait dialog, and then sends step-by-step or remove-after-save messages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using DrarivanOCR;
using ZonalOCR.Recognition;
using GalaSoft.MvvmLight.CommandWpf;
using ZonalOCR.IO;
using ZonalOCR.Models;
using ZonalOCR.Common;
using ZonalOCR.Messaging;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DataAccess.EntityModel;
using ZonalOCR.DataAccess;
using System.Windows;
using ZonalOCR.Constants;
using ZonalOCR.Views;
using ZonalOCR.Helpers;
using ZonalOCR.Properties;

namespace ZonalOCR.ViewModels
{
    public class FormResultViewModel : ViewModelBase
    {
        #region Private fields

        private IDataService dataService;
        /// <summary>
        /// Same collection instance the constructor receives, so the selected file is looked up in
        /// the caller's live list.
        /// </summary>
        private ObservableCollection<FileView> fileViewList;
        private bool isOnline;
        private FileProcessing fileProcessing;
        /// <summary>
        /// File whose identification results are shown; save and IsSaved prefer it over File when
        /// it is set.
        /// </summary>
        private FileView formFile;
        private FileView file;
        /// <summary>
        /// Index into BindFormsResults, not FormsResults; the two differ by one whenever the -1
        /// placeholder is present.
        /// </summary>
        private int currentFormResultIndex;
        private FormIdentificationResult currentFormResult;
        private bool isStartedStepByStep;
        private bool isSaved;
        #endregion

        #region Public fields
        public ICommand SaveResult { get; set; }
        public ICommand SaveAndGo { get; set; }
        public ICommand SkipProcess { get; set; }
        public FileView FormFile {
            get { return formFile; }
            set { formFile = value; RaisePropertyChanged(() => FormFile); RaisePropertyChanged(() => IsSaved); }
        }
        public FileView File {
            get { return file; }
            set { file = value; RaisePropertyChanged(() => File); RaisePropertyChanged(() => IsSaved); }
        }

        public ObservableCollection<FormIdentificationResult> FormsResults { get; set; }
        public ObservableCollection<FormView> FormList { get; set; }

        public bool IsFormIdentified {
            get {
                if (FormsResults != null) {
                    return FormsResults.Any(item => item.IsIdentified);
                }
                return false;
            }
        }

        public FormIdentificationResult MaxFormResult {
            get {
                if (FormsResults == null || FormsResults.Count == 0) {
                    return null;
                }
                // Takes the first result that has the highest AvgConfidence, and only if that
                // maximum is above zero. Example: confidences 40, 75, 75 give the first 75 result;
                // all zero gives null.
                return FormsResults.Where(item => item.AvgConfidence == FormsResults.Max(result => result.AvgConfidence) && item.AvgConfidence > 0).FirstOrDefault();
            }
        }

        public bool IsNoTemplateSelected {
            get {
                // Index 0 means "no template" only while the -1 placeholder sits at the head of
                // BindFormsResults, which is exactly the case when nothing is identified.
                return CurrentFormResultIndex == 0 && !IsFormIdentified;
            }
        }

        public ObservableCollection<object> BindFormsResults { get; set; }
        public ObservableCollection<FieldView> FieldsResults { get; set; }

        public int CurrentFormResultIndex {
            get { return currentFormResultIndex; }
            set {
                // Negative values are ignored, so the -1 that ClearFormResults stores directly in
                // the field is never pushed through this setter.
                if (value < 0) {
                    return;
                }
                currentFormResultIndex = value;
                RaisePropertyChanged(() => CurrentFormResultIndex);
                RaisePropertyChanged(() => IsNoTemplateSelected);
                // Reading the list before the check would return the -1 placeholder, which the as
                // cast turns into null anyway. The assignment always calls FillFormFields unless
                // the same non-null result is already current.
                CurrentFormResult = IsNoTemplateSelected ? null : BindFormsResults[currentFormResultIndex] as FormIdentificationResult;
            }
        }

        public FormIdentificationResult CurrentFormResult {
            get { return currentFormResult; }
            set {
                // A repeated null still passes, so clearing the selection refreshes the fields and
                // notifications each time.
                if (currentFormResult != null && currentFormResult == value) {
                    return;
                }
                currentFormResult = value;
                RaisePropertyChanged(() => CurrentFormResult, null, value, true);
                RaisePropertyChanged(() => FormConfidenceLevel);
                RaisePropertyChanged(() => IsSaved);
                FillFormFields(currentFormResult);
            }
        }

        public int FormConfidenceLevel {
            get {
                if (IsNoTemplateSelected) {
                    if (FormsResults != null && FormsResults.Count > 0) {
                        // With no template chosen, shows the best confidence among all results,
                        // cast to int, so a fractional average such as 87.6 becomes 87.
                        return (int)FormsResults.Select(item => item.AvgConfidence).Max();
                    }
                    return 0;
                }
                if (CurrentFormResult == null) {
                    return 0;
                }
                return (int)CurrentFormResult.AvgConfidence;
            }
        }

        public bool IsStartedStepByStep {
            get { return isStartedStepByStep; }
            set {
                if (isStartedStepByStep != value) {
                    isStartedStepByStep = value;
                    RaisePropertyChanged(() => IsStartedStepByStep);
                }
            }
        }

        public bool IsSaved {
            get {
                // Only reports saved when saved files are removed afterwards; otherwise the view
                // always treats the file as unsaved.
                if (!SettingsModel.GeneralSettingsModel.IsRemoveAfterSave) {
                    return false;
                }
                if (File == null) {
                    return false;
                }
                FileView currentFile = File;
                if (FormFile != null) {
                    currentFile = FormFile;
                }
                return currentFile.IsSaved;
            }
        }

        public bool IsNormalOcrMode {
            get {
                // Any mode other than Single counts as normal.
                return (OcrMode)SettingsModel.GeneralSettingsModel.OcrMode != OcrMode.Single;
            }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// The two collections are kept by reference and shared with the caller, while the three
        /// result collections are owned here.
        /// </summary>
        public FormResultViewModel(IDataService dataService, ObservableCollection<FormView> formList, ObservableCollection<FileView> fileViewList, bool isOnline, FileProcessing fileProcessing) {
            this.dataService = dataService;
            this.FormList = formList;
            this.fileViewList = fileViewList;
            this.isOnline = isOnline;
            this.fileProcessing = fileProcessing;

            this.FormsResults = new ObservableCollection<FormIdentificationResult>();
            this.FieldsResults = new ObservableCollection<FieldView>();
            this.BindFormsResults = new ObservableCollection<object>();
            this.SaveResult = new RelayCommand(DoSaveResult);
            this.SaveAndGo = new RelayCommand(SaveAndGoCommand);
            this.SkipProcess = new RelayCommand(SkipProcessCommand);
        }
        #endregion

        #region Commands

        #region Save result
        /// <summary>
        /// Field edits are copied back into the form before saving. Manual routing saves directly
        /// when online and behind a wait dialog on the desktop; any other behaviour goes through
        /// auto-routing. Errors are logged and shown rather than rethrown.
        /// </summary>
        private void DoSaveResult() {
            try {
                SynchronizeFieldResults();

                if (SettingsModel.GeneralSettingsModel.ProcessingBehavior == ProcessingBehavior.StepByStepManualRouting) {
                    if (isOnline) {
                        SaveManualOnline();
                    } else {
                        SaveManualDesktop();
                    }
                } else {
                    SaveAutoRouting();
                }
            } catch (Exception ex) {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }
        #endregion

        #region Save and go
        private void SaveAndGoCommand() {
            DoSaveResult();
        }
        #endregion

        #region Skip process
        private void SkipProcessCommand() {
            // Sent without the flag that a completed save passes to StepByStep.
            Messenger.Default.Send(new StepByStep());
        }
        #endregion

        #endregion

        #region Event processing
        /// <summary>
        /// Only a non-null new value rebuilds the results; a null leaves the current display
        /// untouched.
        /// </summary>
        private void ShowFormsResults(PropertyChangedMessage<FileView> message) {
            if (message.NewValue != null) {
                FillFormsResults(message.NewValue);
            }
        }
        #endregion

        #region Private methods
        public void FillFormsResults(FileView selectedFile) {
            try {
                // Runs before the null check, so a file without identification results leaves the
                // view empty and FormFile null.
                ClearFormResults();
                if (selectedFile.IdentificationResult == null) {
                    return;
                }

                FormFile = selectedFile;

                int bindResultIndex = 0;
                foreach (FormView form in FormList) {
                    // Results follow the order of FormList, and forms without a result are left
                    // out.
                    FormIdentificationResult formResult = selectedFile.IdentificationResult.FormIdentificationResults.Where(item => item.Form.Id == form.Form.Id).FirstOrDefault();
                    if (formResult != null) {
                        AddFormResult(formResult, form);

                        if (selectedFile.IdentificationResult != null && selectedFile.IdentificationResult.BestTemplate != null &&
                            form.Form.Id == selectedFile.IdentificationResult.BestTemplate.Form.Id) {
                            // The position in FormsResults matches the position in
                            // BindFormsResults only because, when a form is identified, no
                            // placeholder is added ahead of the results. If the best template has
                            // no result here, the index stays 0 and the first result is chosen.
                            bindResultIndex = FormsResults.IndexOf(formResult);
                        }
                    }
                }
                if (!IsFormIdentified) {
                    bindResultIndex = 0;
                }
                // Must run before setting the index, since the index setter reads
                // BindFormsResults.
                UpdateBindResultsList();
                // ClearFormResults nulled currentFormResult, so this assignment always gets past
                // the equality guard and loads the fields.
                CurrentFormResultIndex = bindResultIndex;
                if (IsNoTemplateSelected) {
                    NoteHelper.ShowNote(Resources.TemplateIdentificationFailedMessage);
                }
            } catch (Exception ex) {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        public void FillFormFields(FormIdentificationResult formIdentificationResult) {
            // No template chosen: the field list is emptied and listeners get the result passed
            // in, null on this path.
            if (IsNoTemplateSelected) {
                FieldsResults.Clear();

                Messenger.Default.Send(new FormResultChanged(FieldsResults, formIdentificationResult));
                return;
            }

            try {
                // Uses the file currently selected in the shared list, which can differ from
                // FormFile.
                FileView file = FileListHelper.GetSelectedFile(fileViewList);
                if (file == null) {
                    return;
                }
                // Files with parts get no field display here.
                if (file.HasParts) {
                    return;
                }

                int ocrConfidence = FileListHelper.GetOcrConfidence(file, fileViewList);
                if (formIdentificationResult == null || !formIdentificationResult.IsProcessed) {
                    // A template that was never processed is recognized on demand; the new result
                    // later comes back through CurrentFormResultIndex and this method runs again
                    // with it.
                    ProcessNotIdentifiedForm(file, formIdentificationResult);
                } else {
                    FillFormFieldsResults(formIdentificationResult, ocrConfidence);
                    Messenger.Default.Send(new FormResultChanged(FieldsResults, formIdentificationResult));
                }
            } catch (Exception ex) {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        private void UpdateBindResultsList() {
            BindFormsResults.Clear();
            if (!IsFormIdentified) {
                // Placeholder so that selection index 0 means "no template". Example: three
                // unidentified results give -1, r0, r1, r2, and index 2 selects r1.
                BindFormsResults.Add(-1);
            }
            FormsResults.ToList().ForEach(item => BindFormsResults.Add(item));

            RaisePropertyChanged(() => IsFormIdentified);
            RaisePropertyChanged(() => IsNoTemplateSelected);
            RaisePropertyChanged(() => MaxFormResult);
            RaisePropertyChanged(() => IsNormalOcrMode);
        }

        private void ProcessFormAndSaveResult(FileView selectedFile, FormIdentificationResult formIdentificationResult) {
            // Positions are taken before recognition, which can be long and can run off the UI
            // thread, so the replacement lands where the old result was.
            int formResultIndex = FormsResults.IndexOf(formIdentificationResult);
            int bindResultIndex = BindFormsResults.IndexOf(formIdentificationResult);

            FormIdentificationResult newFormIdentificationResult = null;
            // Recognition and the write-back into FormFile happen on the calling thread; only the
            // collection changes are sent to the UI thread.
            newFormIdentificationResult = fileProcessing.RecognizeFileWithNotIdentifiedForm(selectedFile, formIdentificationResult);
            SaveNewFormResult(newFormIdentificationResult);

            DispatcherHelper.CheckBeginInvokeOnUI(() => {
                // Insert followed by RemoveAt of the next slot swaps the result in place, keeping
                // both lists aligned.
                FormsResults.Insert(formResultIndex, newFormIdentificationResult);
                FormsResults.RemoveAt(formResultIndex + 1);
                BindFormsResults.Insert(bindResultIndex, newFormIdentificationResult);
                BindFormsResults.RemoveAt(bindResultIndex + 1);
                // Selecting the new object changes CurrentFormResult, which refills the fields
                // from the processed result.
                CurrentFormResultIndex = bindResultIndex;
            });
        }

        private void ProcessNotIdentifiedForm(FileView selectedFile, FormIdentificationResult formIdentificationResult) {
            try {
                System.Exception exception = null;
                // While the application is busy, recognition runs synchronously without a dialog.
                if (CommonParameters.Instance.IsBusy) {
                    ProcessFormAndSaveResult(selectedFile, formIdentificationResult);
                } else {
                    WaitDialog wait = new WaitDialog(Resources.FormResults_ProcessingWaitMessage);
                    wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    // Tells listeners a dialog is open; the matching false message is sent once
                    // the task finishes.
                    Messenger.Default.Send(new DialogActivity(this.GetType().Name, true));
                    exception = null;
                    Task.Factory.StartNew(() => {
                        try {
                            ProcessFormAndSaveResult(selectedFile, formIdentificationResult);
                        } catch (Exception ex) {
                            // Captured so the error can be reported on the UI thread after the
                            // dialog closes.
                            exception = ex;
                        }
                    }).ContinueWith((t) => {
                        t.Dispose();
                        // Closing is queued to the UI thread from the continuation, so it cannot
                        // run before the Show call below has returned.
                        DispatcherHelper.CheckBeginInvokeOnUI(() => {
                            wait.Close();
                            Messenger.Default.Send(new DialogActivity(this.GetType().Name, false));
                            if (exception != null) {
                                ExceptionHandlingHelper.LogAndShow(exception);
                            }
                        });
                    });
                    // Shown after the task starts; the dialog is modeless, so this method returns
                    // while the work continues.
                    wait.Show();
                }
            } catch (Exception ex) {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
        }

        private void SaveNewFormResult(FormIdentificationResult newFormIdentificationResult) {
            if (FormFile == null) {
                return;
            }
            Form form = newFormIdentificationResult.Form;
            if (form == null) {
                return;
            }
            // Finds the stored result whose Form equals the new one with ==; with no match,
            // nothing changes.
            FormIdentificationResult formToRemove = FormFile.IdentificationResult.FormIdentificationResults.Where(item => item.Form == form).FirstOrDefault();
            if (formToRemove == null) {
                return;
            }
            int indexForRemove = FormFile.IdentificationResult.FormIdentificationResults.IndexOf(formToRemove);
            // Removing and inserting at the same index keeps the order of the file's stored
            // results.
            FormFile.IdentificationResult.FormIdentificationResults.RemoveAt(indexForRemove);
            FormFile.IdentificationResult.FormIdentificationResults.Insert(indexForRemove, newFormIdentificationResult);
        }

        private List<FieldRecognitionResult> GetFieldsResultList(FormIdentificationResult formIdentificationResult) {
            List<FieldRecognitionResult> fieldsResults = new List<FieldRecognitionResult>(); 
            // Flattens field results across pages in page order; if two pages share a field name,
            // the earlier page wins in later lookups.
            foreach (PageProcessingResult pageProcessingResult in formIdentificationResult.PageProcessingResults) {
                if (pageProcessingResult.RecognitionResult.FieldsRecognitionResult.Count > 0) {
                    foreach (FieldRecognitionResult fieldResult in pageProcessingResult.RecognitionResult.FieldsRecognitionResult) {
                        fieldsResults.Add(fieldResult);
                    }
                }
            }
            return fieldsResults;
        }

        private void FillFormFieldsResults(FormIdentificationResult formIdentificationResult, int ocrConfidence) {
            FieldsResults.Clear();
            List<FieldRecognitionResult> fieldResults = GetFieldsResultList(formIdentificationResult);
            // Fill fields
            foreach (Field field in formIdentificationResult.Form.TextFields) {
                FieldRecognitionResult fieldResult = fieldResults.Where(f => f.FieldName == field.Name).FirstOrDefault();
                if (fieldResult != null) {
                    // A clone takes the OCR text so the template's own field is not changed until
                    // SynchronizeFieldResults copies edits back.
                    Field formField = (Field)field.Clone();
                    formField.OcrText = fieldResult.ocrResult;
                    // The threshold is inclusive: with a threshold of 80, a confidence of 80
                    // counts as recognized and 79 does not.
                    bool isRecognized = fieldResult.ocrConfidence >= ocrConfidence;
                    FieldsResults.Add(new FieldView(formField) { IsRecognized = isRecognized, RecognitionResult = fieldResult});
                }
            }
        }

        private void AddFormResult(FormIdentificationResult formResult, FormView form) {
            if (formResult != null) {
                // The display name always comes from the FormView, replacing whatever name the
                // result had.
                formResult.Name = form.Name;
            } else {
                // The placeholder result carries only the form and its name.
                formResult = new FormIdentificationResult { Form = form.Form, Name = form.Name };
            }
            FormsResults.Add(formResult);
        }

        private bool SaveCurrentFormResult(bool isManual) {
            // The manager is disposed after each save; this method runs on a worker thread when
            // called from SaveWithWaitDialog.
            using (StoreFileManager storeFileManager = new StoreFileManager(dataService, fileViewList, isOnline, CommonParameters.Instance.License, SettingsModel.GeneralSettingsModel, IsStartedStepByStep)) {
                FileView file = File;
                if (FormFile != null) {
                    file = FormFile;
                }
                storeFileManager.LoadFile(file);

                // The stored name replaces the file's name, so later displays use the name the
                // store returned.
                file.Name = storeFileManager.StoreFormResults(file, CurrentFormResult, isManual);
                RaisePropertyChanged(() => IsSaved);
                // Success means the file ended in the Saved state; a save that does not throw can
                // still return false.
                return file.FileState == FileState.Saved;
            }
        }

        private void SaveManualOnline() {
            // Runs synchronously with no dialog or note, and its success flag is ignored.
            SaveCurrentFormResult(true);
        }

        private void SaveManualDesktop() {
            string message = Resources.OpenSelnoToWaitMessage;
            string successNote = Resources.SaveInSelnoToMessage;
            // A null fail note means nothing is shown when saving does not succeed.
            string failNote = null;
            SaveWithWaitDialog(message, successNote, failNote, true);
        }

        private void SaveAutoRouting() {
            string message = Resources.SaveFileWaitMessage;
            // The name is read before saving, so the note shows the name the file had before
            // StoreFormResults renamed it.
            string successNote = String.Format(Resources.File_SavedMessage, FormFile != null ? FormFile.Name : File.Name);
            string failNote = null;
            SaveWithWaitDialog(message, successNote, failNote, false);
        }

        private void SaveWithWaitDialog(string message, string successNote, string failNote, bool isManual) {
            WaitDialog wait = new WaitDialog(message);
            wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // Captured before the task starts, so removal after saving targets the file that was
            // saved even if FormFile changes meanwhile.
            FileView currentFile = FormFile == null ? File : FormFile;
            Messenger.Default.Send(new DialogActivity(this.GetType().Name, true));
            Task.Factory.StartNew(() => SaveCurrentFormResult(isManual)).
                ContinueWith(task => {
                    // Unwraps the AggregateException so the logged error is the one the save
                    // threw.
                    Exception error = task.IsFaulted ? task.Exception.GetBaseException() : null;
                    // The error check comes first because reading Result of a faulted task would
                    // throw. Manual saves count as successful even when the file did not reach the
                    // Saved state.
                    bool isSaved = error == null && (task.Result || isManual);
                    task.Dispose();
                    DispatcherHelper.CheckBeginInvokeOnUI(() => {
                        wait.Close();
                        Messenger.Default.Send(new DialogActivity(this.GetType().Name, false));                            
                        if (error != null) {
                            ExceptionHandlingHelper.LogAndShow(error);
                        }
                        string note = isSaved ? successNote : failNote;
                        if (!String.IsNullOrEmpty(note)) {
                            NoteHelper.ShowNote(note);
                        }

                        // Step-by-step processing takes priority and moves on; otherwise a saved
                        // file is removed only if the setting asks for it.
                        if (IsStartedStepByStep) {
                            Messenger.Default.Send(new StepByStep(true));
                        } else if (SettingsModel.GeneralSettingsModel.IsRemoveAfterSave && currentFile.FileState == FileState.Saved) {
                            // Sent through the application dispatcher with a blocking Invoke, so
                            // removal listeners run on the UI thread before this callback ends.
                            Application.Current.Dispatcher.Invoke(() => Messenger.Default.Send(new RemoveFileAfterSave(currentFile)));
                        }
                    });
                });
                
            wait.Show();
        }

        private void ClearFormResults() {
            // Index and current result are reset through their fields to skip the setters, so no
            // field loading or notifications run here; FormFile goes through its property and does
            // notify.
            FormsResults.Clear();
            BindFormsResults.Clear();
            FormFile = null;
            currentFormResultIndex = -1;
            currentFormResult = null;
            FieldsResults.Clear();
        }

        /// <summary>
        /// Copies text edited in the view back into the current form's fields by name before
        /// saving. Fields with no matching view keep their text, and with duplicate names the first
        /// view wins.
        /// </summary>
        private void SynchronizeFieldResults() {
            if (CurrentFormResult == null) {
                return;
            }
            Form currentForm = CurrentFormResult.Form;
            if (currentForm == null) {
                return;
            }
            foreach (Field field in currentForm.Fields) {
                FieldView fieldViewResult = FieldsResults.Where(f => f.FieldName == field.Name).FirstOrDefault();
                if (fieldViewResult != null) {
                    field.OcrText = fieldViewResult.OcrText;
                }
            }
        }
        #endregion

        #region Cleanup
        /// <summary>
        /// Adds nothing beyond the base cleanup.
        /// </summary>
        public override void Cleanup() {
            base.Cleanup();
        }
        #endregion
    }
}
