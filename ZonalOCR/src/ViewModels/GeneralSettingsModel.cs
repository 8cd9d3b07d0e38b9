/*
 * Backs the general settings page. Each bindable property mirrors one value in Settings.Default:
 * the caller fills them in, and StoreGeneralSettingsModel writes them back and then starts or
 * stops the folder watcher. IsChanged compares the live values with the stored ones, so a caller
 * can prompt before edits are discarded. Saving through the page's command first asks the view
 * registered by InitViewModel to validate, and stores nothing when that view is absent or reports
 * invalid input. The template selection is kept in step across FormId, CurrentFormIndex and
 * CurrentForm, each setter pushing into the next, and InitForms must supply the form list before
 * an id can be turned into an index.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using ZonalOCR.Constants;
using ZonalOCR.Properties;
using ZonalOCR.Helpers;
using ZonalOCR.Models;
using ZonalOCR.Peripherals;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    using System.Xml.Serialization;

    public class GeneralSettingsModel : MenuItemViewModel
    {
        public ICommand OpenBrowseDialog { get; set; }

        public ICommand SaveSettings { get; set; }

        public ICommand OpenWatchedFolderDialog { get; set; }

        /// <summary>
        /// Takes the view itself as its parameter and keeps it for IsValid; until it has run,
        /// IsValid returns false and saving is refused.
        /// </summary>
        public ICommand InitViewModel { get; set; }

        private IValidatableView validatableView;

        private int formIdentificationConfidence;
        private int fieldsOcrConfidence;
        private bool isWatchedFolderChecked;
        private string watchedFolderPath;
        private bool isStoreIfIdentificationFails;
        private string notIdentifiedFilesLocation;
        private bool isPrintOnLocalPrinter;
        private List<string> installedPrinters;
        private string selectedPrinter;
        private bool isRemoveAfterSave; 
        private NotificationType notificationType;
        private OcrMode ocrMode;
        private SingleOcrMode singleOcrMode;
        private int formId;
        private int currentFormIndex;
        private FormView currentForm;
        private ProcessingBehavior processingBehavior;
        
        public GeneralSettingsModel()
        {
            OpenBrowseDialog = new RelayCommand(OpenBrowseDialogCommand);
            SaveSettings = new RelayCommand(SaveSettingsCommand);

            // Enumerable.Range takes a start and a count, so this yields 0 through 99, not 100,
            // and the seconds list below yields 0 through 119.
            ConfidenceValues = Enumerable.Range(0, 100).ToList();
            ProcessingSecondsRange = Enumerable.Range(0, 120).ToList();

            OpenWatchedFolderDialog = new RelayCommand(OpenWatchedFolderDialogCommand);

            InitViewModel = new RelayCommand<IValidatableView>(InitModelViewCommand);
        }

        public override string Caption
        {
            get
            {
                return Resources.Settings_Caption_General;
            }
        }

        public int FormIdentificationConfidence
        {
            get
            {
                return formIdentificationConfidence;
            }

            set
            {
                if (formIdentificationConfidence != value)
                {
                    formIdentificationConfidence = value;
                    this.RaisePropertyChanged(() => FormIdentificationConfidence);
                }
            }
        }

        public int FieldsOcrConfidence
        {
            get
            {
                return fieldsOcrConfidence;
            }

            set
            {
                if (fieldsOcrConfidence != value)
                {
                    fieldsOcrConfidence = value;
                    this.RaisePropertyChanged(() => FieldsOcrConfidence);
                }
            }
        }

        public bool IsWatchedFolderChecked
        {
            get
            {
                return isWatchedFolderChecked;
            }

            set
            {
                isWatchedFolderChecked = value;
                this.RaisePropertyChanged(() => IsWatchedFolderChecked);
            }
        }

        public string WatchedFolderPath
        {
            get
            {
                return watchedFolderPath;
            }

            set
            {
                watchedFolderPath = value;
                this.RaisePropertyChanged(() => WatchedFolderPath);
            }
        }

        public bool IsStoreIfIdentificationFails
        {
            get
            {
                return isStoreIfIdentificationFails;
            }

            set
            {
                isStoreIfIdentificationFails = value;
                this.RaisePropertyChanged(() => IsStoreIfIdentificationFails);
            }
        }

        public string NotIdentifiedFilesLocation
        {
            get
            {
                return notIdentifiedFilesLocation;
            }

            set
            {
                notIdentifiedFilesLocation = value;
                this.RaisePropertyChanged(() => NotIdentifiedFilesLocation);
            }
        }

        public bool IsPrintOnLocalPrinter
        {
            get
            {
                return isPrintOnLocalPrinter;
            }

            set
            {
                isPrintOnLocalPrinter = value;
                this.RaisePropertyChanged(() => IsPrintOnLocalPrinter);
            }
        }

        /// <summary>
        /// XmlSerializer skips this list; it is rebuilt from the machine's printers on first read
        /// instead of being persisted.
        /// </summary>
        [XmlIgnore]
        public List<string> InstalledPrinters
        {
            get
            {
                // Built once per instance and then cached, so printers installed after the first
                // read do not appear; the PrintManager.ZonalOcrPrinter entry is always left out.
                if (installedPrinters == null)
                {
                    installedPrinters = new List<string>();
                    foreach (string item in PrinterSettings.InstalledPrinters)
                    {
                        if (item != PrintManager.ZonalOcrPrinter)
                        {
                            installedPrinters.Add(item);
                        }
                    }
                }

                return installedPrinters;
            }
        }

        public string SelectedPrinter
        {
            get
            {
                // An empty selection falls back to the system default printer, or to the first
                // listed printer when the default is PrintManager.ZonalOcrPrinter; with no other
                // printers FirstOrDefault yields null. The fallback is stored in the field without
                // raising a change notification.
                if (string.IsNullOrEmpty(selectedPrinter))
                {
                    string printer = PrintManager.getDefaultPrinter();
                    if (printer != PrintManager.ZonalOcrPrinter)
                    {
                        selectedPrinter = printer;
                    }
                    else
                    {
                        selectedPrinter = InstalledPrinters.FirstOrDefault();
                    }
                }

                return selectedPrinter;
            }
            set
            {
                selectedPrinter = value;
                this.RaisePropertyChanged(() => SelectedPrinter);
            }
        }

        public bool IsRemoveAfterSave
        {
            get
            {
                return isRemoveAfterSave;
            }

            set
            {
                isRemoveAfterSave = value;
                this.RaisePropertyChanged(() => IsRemoveAfterSave);
            }
        }

        public NotificationType NotificationType
        {
            get
            {
                return notificationType;
            }

            set
            {
                notificationType = value;
                this.RaisePropertyChanged(() => NotificationType);
            }
        }

        public OcrMode OcrMode
        {
            get
            {
                return ocrMode;
            }

            set
            {
                if (ocrMode != value)
                {
                    ocrMode = value;
                    this.RaisePropertyChanged(() => OcrMode);
                }
            }
        }

        public SingleOcrMode SingleOcrMode
        {
            get
            {
                return singleOcrMode;
            }

            set
            {
                if (singleOcrMode != value)
                {
                    singleOcrMode = value;
                    this.RaisePropertyChanged(() => SingleOcrMode);
                }
            }
        }

        public int FormId
        {
            get
            {
                return formId;
            }

            set
            {
                formId = value;
                // Before InitForms supplies a list only the id is kept, and InitForms maps it to
                // an index later. Example with form ids 5, 8 and 12: setting 8 gives index 1,
                // which selects FormList[1], whose setter writes 8 back here; that second pass
                // selects the same form, and CurrentForm's equality check ends the loop.
                if (FormList != null && FormList.Count > 0)
                {
                    CurrentFormIndex = GetFormIndex(formId);
                }
            }
        }

        /// <summary>
        /// Null until InitForms sets it, which is why the FormId setter checks it before resolving
        /// an index.
        /// </summary>
        public ObservableCollection<FormView> FormList { get; set; }

        public int CurrentFormIndex
        {
            get
            {
                return currentFormIndex;
            }

            set
            {
                // Negative indexes are ignored, leaving the current form as it was.
                if (value < 0)
                {
                    return;
                }
                currentFormIndex = value;
                this.RaisePropertyChanged(() => CurrentFormIndex);
                // With an empty list the index is still stored and raised, but CurrentForm is left
                // unchanged.
                if (FormList.Count > 0)
                {
                    CurrentForm = FormList[currentFormIndex];
                }
            }
        }

        public FormView CurrentForm
        {
            get
            {
                return currentForm;
            }

            set
            {
                // This equality check is what stops the FormId, CurrentFormIndex and CurrentForm
                // setters from calling each other without end.
                if (currentForm == value)
                {
                    return;
                }

                currentForm = value;
                // The broadcast flag also sends the change, with null as the old value, as a
                // messenger message besides the normal property notification.
                this.RaisePropertyChanged(() => CurrentForm, null, value, true);
                FormId = currentForm.Form.Id;
            }
        }

        public ProcessingBehavior ProcessingBehavior
        {
            get
            {
                return processingBehavior;
            }

            set
            {
                if (processingBehavior != value)
                {
                    var oldValue = processingBehavior;
                    processingBehavior = value;
                    // Broadcasting lets SettingsModel react: it listens for this message and may
                    // force the printer display mode from Silent to Full.
                    this.RaisePropertyChanged(() => ProcessingBehavior, oldValue, processingBehavior, true);
                }
            }
        }

        public List<int> ConfidenceValues { get; set; }
        public List<int> ProcessingSecondsRange { get; set; }

        public bool IsChanged
        {
            get
            {
                // A stored printer that is empty counts as unchanged, because the SelectedPrinter
                // getter fills in a fallback printer and would otherwise always differ. A stored
                // FormId of zero or less likewise counts as matching any current form.
                return !(Settings.Default.FormIdentificationConfidence == FormIdentificationConfidence &&
                       Settings.Default.FieldsOcrConfidence == FieldsOcrConfidence &&
                       Settings.Default.IsWatchedFolderChecked == IsWatchedFolderChecked &&
                       Settings.Default.WatchedFolderPath == WatchedFolderPath &&
                       Settings.Default.IsStoreIfIdentificationFails == IsStoreIfIdentificationFails &&
                       Settings.Default.NotIdentifiedFilesLocation == NotIdentifiedFilesLocation &&
                       Settings.Default.IsPrintOnLocalPrinter == IsPrintOnLocalPrinter &&
                       Settings.Default.IsRemoveAfterSave == IsRemoveAfterSave &&
                       (string.IsNullOrEmpty(Settings.Default.SelectedPrinter) || Settings.Default.SelectedPrinter == SelectedPrinter) &&
                       Settings.Default.NotificationType == NotificationType &&
                       Settings.Default.OcrMode == OcrMode &&
                       Settings.Default.SingleOcrMode == SingleOcrMode &&
                       Settings.Default.ProcessingBehavior == ProcessingBehavior &&
                       (Settings.Default.FormId <= 0 || Settings.Default.FormId == FormId));
            }
        }

        private void OpenBrowseDialogCommand()
        {
            //Open folder selection dialog
            var selectLocationDialog = new SelectLocationDialog(NotIdentifiedFilesLocation, false, false);
            // A null dialog result is treated like cancel, leaving the path unchanged.
            if (selectLocationDialog.ShowDialog().GetValueOrDefault())
            {
                NotIdentifiedFilesLocation = selectLocationDialog.GetSelectedPath();
            }
        }

        private void OpenWatchedFolderDialogCommand()
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens on the current watched folder, and only OK replaces it.
            folderBrowserDialog.SelectedPath = WatchedFolderPath;
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                WatchedFolderPath = folderBrowserDialog.SelectedPath;
            }
        }

        private void SaveSettingsCommand()
        {
            // Invalid input shows the validation note and leaves Settings.Default untouched.
            if (!IsValid())
            {
                NoteHelper.ShowNote(Resources.SettingsGeneral_ValidationMessage);

                return;
            }

            StoreGeneralSettingsModel();
            NoteHelper.ShowNote(Resources.Settings_SavedMessage);
        }

        /// <summary>
        /// A later call replaces the earlier view, so validation always uses the most recently
        /// registered one.
        /// </summary>
        private void InitModelViewCommand(IValidatableView view)
        {
            validatableView = view;
        }

        public void InitForms(ObservableCollection<FormView> forms)
        {
            FormList = forms;
            // Uses the id already held in the field, so a FormId loaded before the list existed
            // now selects its form.
            CurrentFormIndex = GetFormIndex(formId);
        }

        public bool IsValid()
        {
            // Without a registered view this is false, which blocks saving.
            return validatableView != null && validatableView.IsValid();
        }

        public void StoreSelectedTemplate(FormView form)
        {
            // A null form is ignored.
            if (form == null)
            {
                return;
            }

            // Unlike StoreGeneralSettingsModel, only the template id is written. The assignment
            // also moves CurrentFormIndex and CurrentForm to the matching form.
            FormId = form.Form.Id;
            Settings.Default.FormId = FormId;
            Settings.Default.Save();
        }

        public int GetFormIndex(int formId)
        {
            // Returns the position of the first form with the given id, or 0 when none matches, so
            // an unknown id selects the first form.
            var form = FormList
                .Where(item => item.Form.Id == formId)
                .FirstOrDefault();
            int index = form == null ? 0 : FormList.IndexOf(form);
            if (index >= 0)
            {
                return index;
            }

            return 0;
        }

        public void StoreGeneralSettingsModel()
        {
            Settings.Default.FormIdentificationConfidence = FormIdentificationConfidence;
            Settings.Default.FieldsOcrConfidence = FieldsOcrConfidence;
            Settings.Default.IsWatchedFolderChecked = IsWatchedFolderChecked;
            Settings.Default.WatchedFolderPath = WatchedFolderPath;
            Settings.Default.IsStoreIfIdentificationFails = IsStoreIfIdentificationFails;
            Settings.Default.NotIdentifiedFilesLocation = NotIdentifiedFilesLocation;
            Settings.Default.IsPrintOnLocalPrinter = IsPrintOnLocalPrinter;
            Settings.Default.IsRemoveAfterSave = IsRemoveAfterSave;
            // Reading SelectedPrinter may store the default-printer fallback when nothing was
            // chosen.
            Settings.Default.SelectedPrinter = SelectedPrinter;
            Settings.Default.NotificationType = NotificationType;
            Settings.Default.OcrMode = OcrMode;
            Settings.Default.SingleOcrMode = SingleOcrMode;
            Settings.Default.ProcessingBehavior = ProcessingBehavior;
            Settings.Default.FormId = FormId;
            Settings.Default.Save();

            // The watcher follows the value just saved, and Start or Stop is called on every save
            // even when the flag did not change.
            if (Settings.Default.IsWatchedFolderChecked)
            {
                FolderWatcherManager.GetInstance().Start();
            }
            else
            {
                FolderWatcherManager.GetInstance().Stop();
            }
        }
    }
}
