/*
 * Keeps the list of files opened for zonal OCR, runs them through template recognition, and feeds
 * the previewer and the form-result panel for whatever file or part is selected. Files come from
 * the add-files dialog or from messenger notifications for peripherals and watched folders. They
 * go into two collections: fileViewList holds every file including part files, and FileList holds
 * only what is shown after filtering and sorting. Selecting an index sets CurrentFile, which loads
 * the preview and results, or the list of Parts for files that have them. Processing runs either
 * over all files at once or step by step, where each FileSaved or StepByStep message moves on to
 * the next file or part. The constructor registers the messenger handlers and Cleanup releases the
 * previewer and file processing, so Cleanup must be the last call on an instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Drarivan.Forms;
using DrarivanOCR;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Common;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Helpers;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.Recognition;
using ZonalOCR.Views;
using ZonalOCR.Messaging;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// Lives from the constructor, which subscribes to messenger notifications, until Cleanup,
    /// after which fileProcessing is null and the commands that use it can no longer run.
    /// </summary>
    public class FormsOcrModel : MenuItemViewModel
    {
        #region fields
        private IDataService dataService;
        private LicenseKeychain license;
         
        private bool isOnline;

        private ObservableCollection<FileView> fileViewList;
        public ObservableCollection<FormView> ActiveAndInactiveFormList;

        /// <summary>
        /// Created once in the constructor and shared with FormResultsViewModel, so cancelling or
        /// processing through either object acts on the same file list.
        /// </summary>
        private FileProcessing fileProcessing;

        /// <summary>
        /// Bit mask of file sources that processing picks up; the processing entry points reset it
        /// to all three sources, and only a No answer to the tray question narrows it to
        /// Peripherals and WatchedFolder.
        /// </summary>
        private SourceType sourceTypeMask = SourceType.User | SourceType.Peripherals | SourceType.WatchedFolder;
        /// <summary>
        /// Reused by ActiveFormList on every read, so bindings and FileProcessing that captured
        /// this instance see the refreshed active forms instead of a stale copy.
        /// </summary>
        public ObservableCollection<FormView> formList = new ObservableCollection<FormView>();
                
        /// <summary>
        /// -1 means no file is selected; any other value must be a valid index into FileList.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Template chosen for template OCR mode by SelectTemplate; while null, FormList falls back
        /// to all active forms.
        /// </summary>
        private FormView SingleFormModeForm;
        private FileView currentFile;
        private int partSelectedIndex;
        private FileView currentPart;
        private string filterString;
        private bool sortOrderAsc = true;
        /// <summary>
        /// Compared by value with the localized resource strings in DoSort, so only those exact
        /// strings choose a sort key.
        /// </summary>
        private string sortCondition = Resources.FileList_Sort_ByName;
        private bool isStartedStepByStep;
        #endregion

        #region commands
        public ICommand AddFiles { get; set; }
        public ICommand ProcessAll { get; set; }
        public ICommand ProcessFile { get; set; }
        public ICommand ShowFile { get; set; }
        public ICommand OpenRemoveFilesDialog { get; set; }
        public ICommand RemoveFile { get; set; }
        public ICommand RemoveFileAfterSave { get; set; }
        public ICommand Filter { get; set; }
        public ICommand Sort { get; set; }
        public ICommand CancelProcess { get; set; }
        public ICommand InitModelView { get; set; }
        #endregion

        #region props
        public FilePreviewerModel PreviewerModel { get; set; }
        public FileStatisticsModel FileStatisticsModel { get; set; }

        /// <summary>
        /// Shown, filtered and sorted list of top-level files only; FilterCommand rebuilds it from
        /// fileViewList and skips part files, so it is always a subset of fileViewList.
        /// </summary>
        public ObservableCollection<FileView> FileList { get; set; }
        /// <summary>
        /// Each read clears the shared formList and refills it with the forms whose IsActive is
        /// true, so deactivating a form takes effect on the next read. Reading it while enumerating
        /// formList would change the collection underneath the enumeration.
        /// </summary>
        public ObservableCollection<FormView> ActiveFormList 
        { 
            get
            {
                formList.Clear();
                ActiveAndInactiveFormList.Where(form => form.IsActive).ToList().ForEach(item =>
                {
                    formList.Add(item);
                });
                return formList;
            }
        }
        
        /// <summary>
        /// In template mode with a chosen template this returns a new one-item collection on each
        /// read, so callers that keep the result do not see later template changes. Otherwise it
        /// returns the shared active list.
        /// </summary>
        public ObservableCollection<FormView> FormList
        {
            get
            {
                if (SettingsModel.GeneralSettingsModel.OcrMode == OcrMode.Template
                    && SingleFormModeForm != null)
                    return new ObservableCollection<FormView>() { SingleFormModeForm };
                return ActiveFormList;
            }
        }

        /// <summary>
        /// Setting -1 clears CurrentFile; any other value indexes FileList directly and throws if
        /// out of range, so callers clamp first, as RemoveFileCommand and FilterCommand do.
        /// Selection changes go through here so that the preview and results follow.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);
                if (selectedIndex == -1)
                {
                    CurrentFile = null;
                    return;
                }

                CurrentFile = FileList[selectedIndex];
            }
        }

        /// <summary>
        /// Ignores reassignment of the same file, so the preview and results are reloaded only when
        /// the selection really changes.
        /// </summary>
        public FileView CurrentFile
        {
            get
            {
                return currentFile;
            }

            set
            {
                if (currentFile == value)
                    return;

                currentFile = value;
                RaisePropertyChanged(() => CurrentFile);
                UpdateFormResults(currentFile);
            }
        }

        public ObservableCollection<FileView> Parts { get; set; }
        /// <summary>
        /// Negative values are dropped, which keeps a cleared part list from resetting the part
        /// selection, while values past the end of Parts throw.
        /// </summary>
        public int PartSelectedIndex
        {
            get
            {
                return partSelectedIndex;
            }
            set
            {
                if (value < 0)
                    return;

                partSelectedIndex = value;
                RaisePropertyChanged(() => PartSelectedIndex);
                CurrentPart = Parts[partSelectedIndex];
            }
        }

        /// <summary>
        /// Setting a part also marks it selected in fileViewList and shows its OCR results; setting
        /// null only raises the change so the view can clear its part selection.
        /// </summary>
        public FileView CurrentPart
        {
            get
            {
                return currentPart;
            }

            set
            {
                if (currentPart == value)
                    return;

                currentPart = value;
                if (currentPart != null)
                {
                    FileListHelper.SelectFile(currentPart, fileViewList);
                    ShowOcrResults(currentPart);
                }

                RaisePropertyChanged(() => CurrentPart);
            }
        }

        public FormResultViewModel FormResultsViewModel { get; set; }

        public string FilterString
        {
            get
            {
                return filterString;
            }
            set
            {
                if (filterString == value)
                    return;

                filterString = value;
                RaisePropertyChanged(() => FilterString);
            }
        }

        /// <summary>
        /// Changing the direction re-sorts FileList at once through DoSort.
        /// </summary>
        public bool SortOrderAsc
        {
            get
            {
                return sortOrderAsc;
            }
            set
            {
                if (sortOrderAsc == value)
                    return;

                sortOrderAsc = value;
                RaisePropertyChanged(() => SortOrderAsc);
                DoSort();
            }
        }

        /// <summary>
        /// Null or empty values are ignored, so a cleared sort combo box keeps the last sort key.
        /// </summary>
        public string SortCondition
        {
            get
            {
                return sortCondition;
            }
            set
            {
                if(string.IsNullOrEmpty(value))
                    return;

                if (sortCondition == value)
                    return;

                sortCondition = value;
                RaisePropertyChanged(() => SortCondition);
                DoSort();
            }
        }

        /// <summary>
        /// Mirrors the step-by-step state into the global busy flag and into FormResultsViewModel,
        /// so starting a run blocks auto-processing from peripherals until the run ends or is
        /// cancelled.
        /// </summary>
        public bool IsStartedStepByStep
        {
            get
            {
                return isStartedStepByStep;
            }
            set
            {
                if (isStartedStepByStep == value)
                    return;

                isStartedStepByStep = value;
                CommonParameters.Instance.IsBusy = isStartedStepByStep;
                RaisePropertyChanged(() => IsStartedStepByStep);
                FormResultsViewModel.IsStartedStepByStep = value;
            }
        }

        #endregion


        /// <summary>
        /// The form list passed in becomes ActiveAndInactiveFormList, and all active-form views are
        /// derived from it.
        /// </summary>
        public FormsOcrModel(IDataService dataService,
                                        ObservableCollection<FormView> formList,
                                        LicenseKeychain license,
                                        bool isOnline)
        {
            this.dataService = dataService;
            this.ActiveAndInactiveFormList = formList;
            this.license = license;
            this.isOnline = isOnline;
            this.fileViewList = new ObservableCollection<FileView>();
            this.FileList = new ObservableCollection<FileView>();//init model collection with empty list to delete possible conflicts with thread
            // FormList is read here while SingleFormModeForm is still null, so FileProcessing gets
            // the shared formList instance that ActiveFormList keeps refilling.
            fileProcessing = new FileProcessing(dataService, this.fileViewList, this.FormList, license, isOnline);
            fileProcessing.ReleaseMouseCursor += (sender, e) =>
            {
            };
            // A cancel raised by file processing ends step-by-step mode, which also clears the
            // busy flag.
            fileProcessing.ProcessingCanceled += () =>
            {
                this.IsStartedStepByStep = false;
            };
            PreviewerModel = new FilePreviewerModel(new Helpers.ImagePreviewer(CommonParameters.Instance.License), fileViewList);
            Parts = new ObservableCollection<FileView>();

            AddFiles = new RelayCommand(AddFilesCommand);
            ProcessAll = new RelayCommand(ProcessAllCommand);
            ShowFile = new RelayCommand<FileView>(ShowFileCommand);
            RemoveFile = new RelayCommand<FileView>(RemoveFileCommand);
            ProcessFile = new RelayCommand<FileView>(ProcessFileCommand);
            Filter = new RelayCommand<string>(FilterCommand);
            CancelProcess = new RelayCommand(CancelProcessCommand);
            OpenRemoveFilesDialog = new RelayCommand(OpenRemoveFilesDialogCommand);
            InitModelView = new RelayCommand(InitModelViewCommand);

            // Gets the same fileViewList and fileProcessing objects as this model, so selection
            // and saves made in the result panel act on this file list.
            FormResultsViewModel = new FormResultViewModel(dataService, FormList, fileViewList, isOnline, fileProcessing);
            FileStatisticsModel = new FileStatisticsModel(FileList);

            //create event handlers
            Messenger.Default.Register<FileView>(this, ShowFormsResults);
            // Step-by-step progress, peripheral file arrivals, tray answers, bulk removals and
            // saves all reach this model as messenger notifications instead of direct calls.
            Messenger.Default.Register<StepByStep>(this, (sbs) => this.NextStep(sbs.Save));
            Messenger.Default.Register<PeripheralsCommandReceived>(this, (f) => OpenFilesFromPeripherals(f));
            Messenger.Default.Register<TrayAnswerReceived>(this, (f) => ContinueProcessFilesAfterUserAnswer(f));
            Messenger.Default.Register<FilesRemoved>(this, (f) => RemoveAllFiles(f));
            Messenger.Default.Register<RemoveFileAfterSave>(this, (f) => RemoveFileAfterSaveCommand(f.FileToRemove));
            Messenger.Default.Register<FileSaved>(this, (f) => SetFileSaved(f));
        }

        /// <summary>
        /// When a part is the selected item, the parent file is unmarked so that only one row
        /// appears selected.
        /// </summary>
        private void InitModelViewCommand()
        {
            if (CurrentPart != null && CurrentPart.IsSelected)
            {
                CurrentFile.IsSelected = false;
                RaisePropertyChanged(() => CurrentFile);
            }
        }

        #region commands implementation

        private void AddFilesCommand()
        {
            // Passes the dialog's selection as it is; OpenSelectedFiles returns at once on a null
            // array, which covers a cancelled dialog.
            var files = FileHelper.SelectFiles();
            OpenSelectedFiles(files, SourceType.User);
        }
        /// <summary>
        /// Processing started by the user includes files from every source.
        /// </summary>
        private void ProcessAllCommand()
         {
            try
            {
                sourceTypeMask = SourceType.User | SourceType.Peripherals | SourceType.WatchedFolder;
                ProcessAllFilesInternal(false);
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// Runs one file. In template mode the template dialog is shown first and cancelling it
        /// stops before any processing.
        /// </summary>
        private void ProcessFileCommand(FileView file)
        {
            try
            {
                if (!this.CheckTemplatesBeforeProcessing())
                    return;

                // Selects the file first so that the preview and results panel show the file being
                // processed.
                SelectedIndex = FileList.IndexOf(file);

                sourceTypeMask = SourceType.User | SourceType.Peripherals | SourceType.WatchedFolder;
                if (SettingsModel.GeneralSettingsModel.OcrMode == OcrMode.Template
                    && !SelectTemplate(false))
                    return;

                fileProcessing.ProcessFile(file, FormList);
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// Clicking an already selected file does nothing. Otherwise the part selection and form
        /// results are cleared and only the image preview loads.
        /// </summary>
        private void ShowFileCommand(FileView file)
        {
            try
            {
                if (file.IsSelected)
                    return;

                CurrentPart = null;
                FileListHelper.SelectFile(file, fileViewList);
                this.PreviewerModel.LoadFile(file);
                FormResultsViewModel.FormFile = null;
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// With getFromSettings true, used for peripheral runs, the stored template id is taken
        /// without any dialog and a missing template stops processing. Otherwise the user picks
        /// from a dialog that preselects the stored template, and the choice is saved to settings.
        /// </summary>
        private bool SelectTemplate(bool getFromSettings)
        {
            FormView storedForm = ActiveFormList.Where(f => f.Form.Id == SettingsModel.GeneralSettingsModel.FormId).FirstOrDefault();
            if (getFromSettings)
            {
                if (storedForm == null)
                {
                    NoteHelper.ShowNote(Resources.FileList_IncorrectSingleFormTemplate_Text);
                    return false;
                }
                else
                {
                    SingleFormModeForm = storedForm;
                    return true;
                }
            }

            // With no stored template the first active form is taken, so cancelling the dialog
            // still leaves a template selected.
            if (storedForm == null)
            {
                if (ActiveFormList.Count == 0)
                {
                    NoteHelper.ShowNote(Resources.FilesList_NoActiveTemplatesMessage);
                    return false;
                }

                SingleFormModeForm = ActiveFormList[0];
            }

            // storedForm may be null here; the dialog then gets no preselection.
            var dialog = new SelectTemplateDialog(ActiveFormList, storedForm);

            if (dialog.ShowDialog() == true)
            {
                SingleFormModeForm = dialog.SelectTemplateDialogModel.CurrentForm;
                SettingsModel.GeneralSettingsModel.StoreSelectedTemplate(SingleFormModeForm);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Handles the choice made in RemoveFilesDialog: remove only saved files or remove
        /// everything.
        /// </summary>
        private void RemoveAllFiles(FilesRemoved message)
        {
            try
            {
                if (message.RemovingType == FilesRemoveType.SucessfullyProcessed)
                    RemoveProcessedFiles();
                else
                    RemoveAllFiles();
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// The dialog reports its choice through the FilesRemoved message handled by
        /// RemoveAllFiles, not through its return value.
        /// </summary>
        private void OpenRemoveFilesDialogCommand()
        {
            if (FileList.Count == 0)
                return;

            RemoveFilesDialog dialog = new RemoveFilesDialog();
            dialog.ShowDialog();
        }
        /// <summary>
        /// A part file is never removed alone; its parent leaves the list only once every part of
        /// it has been saved.
        /// </summary>
        private void RemoveFileAfterSaveCommand(FileView file)
        {
            if (SettingsModel.GeneralSettingsModel.IsRemoveAfterSave)
            {
                if (!file.IsPartFile)
                {
                    this.RemoveFileCommand(file);
                }
                else
                {
                    var parentFile = FileListHelper.GetParentFile(file, fileViewList);

                    if (parentFile.IsAllPartsSaved())
                        this.RemoveFileCommand(parentFile);
                }
            }
            
        }
        /// <summary>
        /// Removes the file and its parts from the full list and the file from the shown list,
        /// deletes its temporary images, then selects a neighbouring row.
        /// </summary>
        private void RemoveFileCommand(FileView file)
        {
            try
            {
                if (file == null)
                    return;

                FileListHelper.RemoveFileParts(file, fileViewList);
                fileViewList.Remove(file);
                // The position is read before removal so the row that moves into that slot can be
                // selected. Example: with files A, B, C and B removed, index 1 now selects C.
                int index = FileList.IndexOf(file);

                FileList.Remove(file);
                TempFilesUtils.RemoveFileTempImages(file.IdentificationResult);

                // If the removed file was the one shown, its preview, parts and results are
                // cleared.
                if (file.IsActivated || FileList.Count == 0)
                {
                    ClearCurrentFileData();
                }

                // Removing the last row falls back to index 0, not to the new last row. Example:
                // with three files and index 2 removed, the count becomes 2, so index 0 is
                // selected.
                if (FileList.Count == 0)
                    SelectedIndex = -1;
                else
                    SelectedIndex = (index < 0 || index >= FileList.Count) ? 0 : index;
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// Rebuilds FileList from fileViewList, so files hidden by an earlier filter come back when
        /// the condition changes.
        /// </summary>
        private void FilterCommand(string condition)
        {
            try
            {
                List<FileView> filteredFiles;
                // An empty condition shows all top-level files; otherwise the name match uses
                // string.Contains and is case-sensitive.
                if (string.IsNullOrEmpty(condition))
                    filteredFiles = this.fileViewList.Where(file => file.IsPartFile == false).ToList();
                else
                    filteredFiles = this.fileViewList.Where(file => file.IsPartFile == false && file.Name.Contains(condition)).ToList();

                var file = CurrentFile;
                FileList.Clear();
                filteredFiles.ToList().ForEach(item =>
                {
                    FileList.Add(item);
                });

                // The selection stays on the current file if it passed the filter, moves to the
                // first row if not, and becomes -1 when nothing matches.
                var newIndex = FileList.IndexOf(file);
                SelectedIndex = newIndex < 0 && FileList.Count > 0 ? 0 : newIndex;
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        private void CancelProcessCommand()
        {
            this.IsStartedStepByStep = false;
        }
        #endregion

        #region other
        /// <summary>
        /// Every path that returns false also clears the global busy flag, because peripheral
        /// processing sets it before getting here.
        /// </summary>
        private bool CheckTemplatesBeforeProcessing()
        {
            if (FormList.Count == 0)
            {
                NoteHelper.ShowNote(Resources.Validation_NoTemplates);
                CommonParameters.Instance.IsBusy = false;
                return false;
            }

            // Validates each active template and fills in its FormError.
            TemplateListHelper.CheckAllTemplates(dataService, ActiveFormList);
            var incorrectForms = ActiveFormList.Where(form => form.FormError != FormError.None).ToList();
            if(incorrectForms.Count() > 0)
            {
                var confirmationDialog = new ConfirmationDialog(Resources.FileList_IncorrectTemplates_Caption, Resources.FileList_IncorrectTemplates_Text);
                if(confirmationDialog.ShowDialog() != true)
                {
                    CommonParameters.Instance.IsBusy = false;
                    return false;
                }
                else
                {
                    // When the user confirms, broken templates are deactivated and processing goes
                    // on with the remaining ones.
                    incorrectForms.ForEach(form => form.IsActive = false);
                }
            }
            // Deactivation can leave no active templates, so the count is checked again after the
            // confirmation.
            if(ActiveFormList.Count() == 0)
            {
                NoteHelper.ShowNote(Resources.FilesList_NoActiveTemplatesMessage);
                CommonParameters.Instance.IsBusy = false;
                return false;
            }

            return true;
        }
        /// <summary>
        /// isPeripheralsCall makes template mode use the template stored in settings instead of
        /// opening the selection dialog, so automatic runs need no user input.
        /// </summary>
        private void ProcessAllFilesInternal(bool isPeripheralsCall)
        {
            try
            {
                if (this.FileList.Count == 0)
                {
                    NoteHelper.ShowNote(Resources.Validation_NoFiles);
                    CommonParameters.Instance.IsBusy = false;
                    return;
                }

                if (!this.CheckTemplatesBeforeProcessing())
                    return;

                // Processing starts from CurrentFile, so a file is selected first when none is.
                if (this.CurrentFile == null)
                {
                    this.SelectedIndex = 0;
                }

                if (SettingsModel.GeneralSettingsModel.OcrMode == OcrMode.Template)
                {
                    if (!SelectTemplate(isPeripheralsCall))
                    {
                        CommonParameters.Instance.IsBusy = false;
                        return;
                    }
                }

                // Step-by-step mode processes only the first matching file from the current one
                // on; the rest follow through NextStep after each save or step message.
                if (SettingsModel.GeneralSettingsModel.ProcessingBehavior == ProcessingBehavior.StepByStepAutomatedRouting
                    || SettingsModel.GeneralSettingsModel.ProcessingBehavior == ProcessingBehavior.StepByStepManualRouting)
                {
                    var file = fileProcessing.GetNextFileForStepByStep(CurrentFile, sourceTypeMask);
                    if (file == null)
                    {
                        CommonParameters.Instance.IsBusy = false;
                        return;
                    }

                    this.SelectedIndex = FileList.IndexOf(file);
                    fileProcessing.ProcessFile(this.CurrentFile, this.FormList);
                    // Set after processing starts; the setter also sets the global busy flag and
                    // tells FormResultsViewModel.
                    this.IsStartedStepByStep = true;

                }
                else
                    fileProcessing.ProcessAllFiles(CurrentFile, FormList, sourceTypeMask);
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// Moves to the next part of the current file if there is one, otherwise to the next file
        /// that matches sourceTypeMask, and ends the run after the last file.
        /// </summary>
        private void NextStep(bool save = false)
        {
            try
            {
                // Example: a file with three parts at PartSelectedIndex 1 moves to part 2; at part
                // 2 it goes on to the next file.
                if (CurrentFile.HasParts && PartSelectedIndex < CurrentFile.Parts.Count() - 1)
                {
                    this.PartSelectedIndex++;
                }
                else
                {
                    FileView previousFile = this.CurrentFile;
                    if (this.SelectedIndex < FileList.Count - 1)
                    {
                        // Moves one row forward first, so the search for the next file to process
                        // starts after the file just handled.
                        this.SelectedIndex++;
                        FileView file = fileProcessing.GetNextFileForStepByStep(CurrentFile, sourceTypeMask);
                        if (file == null)
                            IsStartedStepByStep = false;

                        // The saved previous file is removed before the next file's index is
                        // looked up, because removal shifts the rows of FileList.
                        if (SettingsModel.GeneralSettingsModel.IsRemoveAfterSave
                            && previousFile != null
                            && previousFile.FileState == FileState.Saved)
                        {
                            RemoveFileAfterSaveCommand(previousFile);
                        }

                        if (file == null)
                            return;

                        // The index is read again after any removal so that it points to the same
                        // file.
                        this.SelectedIndex = FileList.IndexOf(file);
                        fileProcessing.ProcessFile(this.CurrentFile, this.FormList);
                    }
                    else
                    {
                        //this is the last image
                        if (SettingsModel.GeneralSettingsModel.IsRemoveAfterSave
                            && previousFile != null
                            && previousFile.FileState == FileState.Saved)
                        {
                            RemoveFileAfterSaveCommand(previousFile);
                        }

                        this.IsStartedStepByStep = false;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// Orders FileList by name or by FileState in the chosen direction, then restores the
        /// selection to the same file, or to the first row if it is gone.
        /// </summary>
        private void DoSort()
        {
            try
            {
                var sortedFiles = new List<FileView>();
                if (SortCondition == Resources.FileList_Sort_ByName)
                {
                    if (SortOrderAsc)
                        sortedFiles = FileList.OrderBy(file => file.Name).ToList();
                    else
                        sortedFiles = FileList.OrderByDescending(file => file.Name).ToList();
                }
                if (SortCondition == Resources.FileList_Sort_ByState)
                {
                    if (SortOrderAsc)
                        sortedFiles = FileList.OrderBy(file => file.FileState).ToList();
                    else
                        sortedFiles = FileList.OrderByDescending(file => file.FileState).ToList();
                }

                FileView file = CurrentFile;

                // FileList is cleared and refilled instead of being replaced, so views bound to
                // this collection keep working.
                FileList.Clear();
                sortedFiles.ToList().ForEach(item =>
                {
                    FileList.Add(item);
                });

                var newIndex = FileList.IndexOf(file);
                SelectedIndex = newIndex < 0 && FileList.Count > 0 ? 0 : newIndex;
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }

        /// <summary>
        /// Resets the part list, the selection, the preview and the form results together.
        /// </summary>
        private void ClearCurrentFileData()
        {
            Parts.Clear();
            CurrentPart = null;
            SelectedIndex = -1;
            PreviewerModel.CloseImage();
            FormResultsViewModel.FormFile = null;
        }

        /// <summary>
        /// Handles FileView messages and selection changes: a file with parts shows its part list,
        /// a file without parts shows its OCR results directly.
        /// </summary>
        private void ShowFormsResults(FileView selectedFile)
        {
            try
            {
                Parts.Clear();
                if (selectedFile == null)
                    return;

                if (selectedFile.HasParts)
                {
                    ShowForms(selectedFile);
                }
                else
                {
                    ShowOcrResults(selectedFile);
                }
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }

        /// <summary>
        /// Builds the part list from CurrentFile, not from the file passed in; selecting the first
        /// part then shows that part's results.
        /// </summary>
        private void ShowForms(FileView selectedFile)
        {
            InitFileParts();
            RaisePropertyChanged(() => Parts);
        }

        /// <summary>
        /// Files with parts are skipped because their results live in their parts.
        /// </summary>
        private void ShowOcrResults(FileView selectedFile)
        {
            try
            {
                if (selectedFile.HasParts)
                    return;

                FileListHelper.SelectFile(selectedFile, fileViewList);
                // With no usable template only the image is shown, and the identification result
                // of the file, or of its parent for a part, is cleared.
                if (FormList.Count == 0)
                {
                    NoteHelper.ShowNote(Resources.Validation_NoTemplates);
                    if (selectedFile.IsPartFile)
                        selectedFile = FileListHelper.GetParentFile(selectedFile, FileList);

                    FileListHelper.ClearFileIndetificationResult(selectedFile, FileList);
                    this.PreviewerModel.LoadFile(selectedFile);
                    return;
                }

                this.PreviewerModel.LoadFile(selectedFile);

                FormResultsViewModel.FillFormsResults(selectedFile);
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }

        /// <summary>
        /// May run on a background task, so every change to the collections or the UI is sent to
        /// the UI thread through DispatcherHelper. Each name is rejected if it is a PDF XFA file or
        /// has an unsupported extension; otherwise it is added.
        /// </summary>
        private void OpenSelectedFilesInternal(string[] fileNames, SourceType sourceType, List<string> pdfAFilesList)
        {
            foreach (var filename in fileNames)
            {
                if (pdfAFilesList.Count > 0 && pdfAFilesList.Contains(filename))
                {
                    LogHelper.Info(string.Format(Resources.FormsOcr_PdfXMessage, filename));
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        NoteHelper.ShowNote(string.Format(Resources.FormsOcr_PdfXMessage, filename));
                    }));
                }
                else if (!FileExtensionHelper.IsSupportedExtension(filename))
                {
                    LogHelper.Info(string.Format(Resources.FormsOcr_FormatNotSupportedMessage, filename));
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        NoteHelper.ShowNote(string.Format(Resources.FormsOcr_FormatNotSupportedMessage, filename));
                    }));
                }
                else
                {
                    string fileToOpen = filename;
                    // Oversized images are replaced by a downscaled copy, so Path points to the
                    // copy while Name and OriginalPath keep the file the user chose.
                    if (DownscaleImageHelper.NeedScale(filename))
                    {
                        LogHelper.Info(string.Format("Downscale {0}", filename));
                        fileToOpen = DownscaleImageHelper.ScaleFile(filename);
                    }
                    LogHelper.Info(string.Format("Open {0}", fileToOpen));
                    var fi = new FileInfo(fileToOpen);
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        // New files start unidentified and unselected, and report state changes
                        // through tray notifications.
                        var fileView = new FileView(false, TrayNotificationHelper.ShowTrayNotificationOnFileStateChanged) { IsIdentified = false, IsSelected = false, Name = new FileInfo(filename).Name, Path = fi.FullName, SourceType = sourceType, OriginalPath = filename };

                        FileList.Add(fileView);
                        fileViewList.Add(fileView);
                    }));
                }
            }
        }

        /// <summary>
        /// Takes a null array as nothing to open. When the app is busy, files are added in the
        /// calling thread without a wait dialog; otherwise they are loaded on a background task
        /// behind a wait dialog.
        /// </summary>
        private void OpenSelectedFiles(string[] fileNames, SourceType sourceType)
        {
            if (fileNames == null)
                return;

            bool isEmpty = FileList.Count == 0;
            int previousFilesCount = FileList.Count;
            // The PDF XFA check runs here, before any background work starts.
            var pdfAFilesList = fileNames.Where(filename => PreviewerModel.IsPdfXfaFile(filename)).ToList();
            // While busy, files are added inline so the current processing run is not interrupted
            // by a dialog.
            if (CommonParameters.Instance.IsBusy)
            {
                try
                {
                    OpenSelectedFilesInternal(fileNames, sourceType, pdfAFilesList);
                }
                catch (Exception e)
                {
                    ExceptionHandlingHelper.LogAndShow(e, true);
                    return;
                }

                // The first file is selected only when the list was empty before, so an existing
                // selection is kept.
                if (isEmpty && FileList.Count > 0)
                {
                    SelectedIndex = 0;
                }
                // Automatic processing starts only when files were actually added and came from a
                // peripheral or the watched folder.
                if (previousFilesCount < FileList.Count
                    && (sourceType == SourceType.Peripherals || sourceType == SourceType.WatchedFolder))
                {
                    StartProcessFilesFromPeripherals();
                }
            }
            else
            {
                // Kept so the busy flag can be set back after loading; in this branch it holds
                // false.
                var oldBusyState = CommonParameters.Instance.IsBusy;
                var wait = new WaitDialog(Resources.LoadFileWaitMessage);
                wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Messenger.Default.Send<DialogActivity>(new DialogActivity(this.GetType().Name, true));
                
                // The task body catches its own exception and stores it here, so it can be logged
                // and shown on the UI thread after the wait dialog closes.
                Exception exception = null;
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        OpenSelectedFilesInternal(fileNames, sourceType, pdfAFilesList);
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }).ContinueWith((t) =>
                {
                    t.Dispose();
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        if (isEmpty && FileList.Count > 0)
                        {
                            SelectedIndex = 0;
                        }

                        wait.Close();
                        Messenger.Default.Send<DialogActivity>(new DialogActivity(this.GetType().Name, false));

                        // Set back before the auto-processing check, because
                        // StartProcessFilesFromPeripherals returns at once while the app is busy.
                        CommonParameters.Instance.IsBusy = oldBusyState;

                        if (exception != null)
                        {
                            ExceptionHandlingHelper.LogAndShow(exception, true);
                        }
                        else
                        {
                            if (previousFilesCount < FileList.Count)
                            {

                                if (sourceType == SourceType.Peripherals || sourceType == SourceType.WatchedFolder)
                                {
                                    StartProcessFilesFromPeripherals();
                                }
                            }
                        }
                    }));
                });
                // Shown without blocking after the task has started; the continuation closes it on
                // the UI thread.
                wait.Show();
                
            }
        }

        /// <summary>
        /// Fills Parts from CurrentFile; a null file or a null parts list leaves Parts empty.
        /// </summary>
        private void InitFileParts()
        {
            this.Parts.Clear();
            if (CurrentFile == null)
                return;

            if (CurrentFile.Parts == null)
                return;

            foreach (var part in CurrentFile.Parts)
            {
                this.Parts.Add(part);
            }
            // Selecting index 0 sets CurrentPart, which selects that part and loads its results.
            if (this.Parts.Count > 0)
                PartSelectedIndex = 0;
        }

        private void OpenFilesFromPeripherals(PeripheralsCommandReceived f)
        {
            try
            {
                this.OpenSelectedFiles(f.Command.Filenames.ToArray(), f.Command.SourceType);
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// Starts automatic OCR after peripheral or watched-folder files arrive, if AutoRunOcr is
        /// on, some file is not saved yet and nothing else is running.
        /// </summary>
        private void StartProcessFilesFromPeripherals()
        {
            try
            {
                if (!SettingsModel.PrinterSettingsModel.AutoRunOcr)
                    return;

                if (FileList.Count == 0 || FileList.All(item => item.FileState == FileState.Saved))
                    return;

                // While busy, the new files wait until the user or a later arrival starts
                // processing.
                if (CommonParameters.Instance.IsBusy)
                {
                    return;
                }

                // Set before the checks that follow, so a second peripheral batch arriving
                // meanwhile does not start another run.
                CommonParameters.Instance.IsBusy = true;

                SelectedIndex = 0;
                SourceType SourceTypeMask = SourceType.User | SourceType.Peripherals | SourceType.WatchedFolder;
                // Unsaved files added by the user trigger a tray question instead of processing;
                // the busy flag is released and ContinueProcessFilesAfterUserAnswer continues the
                // run when the answer comes back.
                if (FileList.Any(item => (item.SourceType == SourceType.User && item.FileState != FileState.Saved)))
                {
                    Messenger.Default.Send(new TrayQuestion(Resources.TrayQuestion_ProcessFiles));
                    CommonParameters.Instance.IsBusy = false;
                    return;
                }
                else
                {
                    this.sourceTypeMask = SourceTypeMask;
                    this.ProcessAllFilesInternal(true);
                }
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }
        /// <summary>
        /// A No answer leaves user-added files out of this run; any other answer processes files
        /// from every source.
        /// </summary>
        private void ContinueProcessFilesAfterUserAnswer(TrayAnswerReceived message)
        {
            SourceType SourceTypeMask = SourceType.User | SourceType.Peripherals | SourceType.WatchedFolder;
            if (message.Result == MessageBoxResult.No)
            {
                SourceTypeMask = SourceType.Peripherals | SourceType.WatchedFolder;
            }
            this.sourceTypeMask = SourceTypeMask;
            this.ProcessAllFilesInternal(true);
        }
        private void RemoveFileTempImages(FileView file)
        {
            TempFilesUtils.RemoveFileTempImages(file.IdentificationResult);

            if (file.Parts == null)
                return;

            foreach (var item in file.Parts)
            {
                TempFilesUtils.RemoveFileTempImages(item.IdentificationResult);
            }
        }
        /// <summary>
        /// Clears both lists and the current file, then deletes all temporary data.
        /// </summary>
        private void RemoveAllFiles()
        {
            this.FileList.Clear();
            this.fileViewList.Clear();
            CurrentFile = null;
            this.ClearCurrentFileData();
            RemoveTempDataHelper.RemoveTempData();
        }
        /// <summary>
        /// Removes every saved file, then selects the first remaining row or clears the panels.
        /// </summary>
        private void RemoveProcessedFiles()
        {
            // Walks backwards because RemoveFileCommand removes from FileList, which would
            // otherwise skip the row after each removed file.
            for (int i = FileList.Count - 1; i > -1; i--)
            {
                var file = FileList[i];
                if (file.FileState == FileState.Saved)
                    RemoveFileCommand(file);
            }

            if (FileList.Count == 0)
            {
                SelectedIndex = -1;
                ClearCurrentFileData();
            }
            else
            {
                SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Marks the file as saved in FileList and shows the success or failure note the message
        /// carries.
        /// </summary>
        private void SetFileSaved(FileSaved message)
        {
            if (message.IsSaved)
            {
                FileListHelper.SetFileSaved(message.File, FileList);
                if (!string.IsNullOrEmpty(message.SuccessNote))
                {
                    NoteHelper.ShowNote(message.SuccessNote);
                }
            }
            else if (!string.IsNullOrEmpty(message.FailNote))
            {
                NoteHelper.ShowNote(message.FailNote);
            }

            // In step-by-step mode NextStep does any removal after save itself, so it is not done
            // again here.
            if (IsStartedStepByStep)
            {
                NextStep();
            }
            else
            {
                if (SettingsModel.GeneralSettingsModel.IsRemoveAfterSave)
                    RemoveFileAfterSaveCommand(message.File);
            }
        }
        
        /// <summary>
        /// Passes the new file to the result panel and clears its form; a null file only closes the
        /// preview.
        /// </summary>
        private void UpdateFormResults(FileView file)
        {
            FormResultsViewModel.File = file;
            FormResultsViewModel.FormFile = null;

            if (file == null)
            {
                PreviewerModel.CloseImage();
                return;
            }

            ShowFormsResults(file);
        }

        #endregion
        /// <summary>
        /// Releases the messenger handlers, then the previewer and file processing, in a finally
        /// block so they are disposed even when unregistering fails.
        /// </summary>
        public override void Cleanup()
        {
            try
            {
                Messenger.Default.Unregister<FileView>(this, ShowFormsResults);
                Messenger.Default.Unregister<StepByStep>(this, (sbs) => this.NextStep(sbs.Save));
                Messenger.Default.Unregister<PeripheralsCommandReceived>(this, (f) => OpenFilesFromPeripherals(f));
                Messenger.Default.Unregister<TrayAnswerReceived>(this, (f) => ContinueProcessFilesAfterUserAnswer(f));
                Messenger.Default.Unregister<FilesRemoved>(this, (f) => RemoveAllFiles(f));
                
                PreviewerModel.Cleanup();
                base.Cleanup();
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
            finally
            {
                // Runs after PreviewerModel.Cleanup in the try block; fileProcessing is set to
                // null after disposal, so any later call that uses it fails.
                PreviewerModel.Dispose();
                fileProcessing.Dispose();
                fileProcessing = null;
            }
        }
    }
}
