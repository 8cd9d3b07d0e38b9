/*
 * Hosts the settings pages: one general, one printer and one about model, each a static shared
 * instance created lazily and filled from Settings.Default. Every SettingsModel instance lists
 * those same objects and tracks the selected page. Before switching away from a page with unsaved
 * edits, it asks whether to save or discard them. It also listens for ProcessingBehavior changes
 * broadcast by the general model and keeps the printer display mode consistent with them, saving
 * the printer values immediately when it has to change them.
 */
using System;
using System.Collections.ObjectModel;
using ZonalOCR.Constants;
using ZonalOCR.Properties;
using ZonalOCR.Helpers;
using ZonalOCR.Models;
using ZonalOCR.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace ZonalOCR.ViewModels
{
    public class SettingsModel : MenuItemViewModel
    {
        private const string ProcessingBehaviorPropertyName = "ProcessingBehavior";

        #region singletons

        private static readonly Lazy<GeneralSettingsModel> generalSettingsModel;
        private static readonly Lazy<PrinterSettingsModel> printerSettingsModel;
        private static readonly Lazy<AboutSettingsModel> aboutSettingsModel;

        public static GeneralSettingsModel GeneralSettingsModel
        {
            get { return generalSettingsModel.Value; }
        }

        public static PrinterSettingsModel PrinterSettingsModel
        {
            get { return printerSettingsModel.Value; }
        }

        public static AboutSettingsModel AboutSettingsModel
        {
            get { return aboutSettingsModel.Value; }
        }

        static SettingsModel()
        {
            generalSettingsModel = new Lazy<GeneralSettingsModel>(GetGeneralSettingsModel);
            printerSettingsModel = new Lazy<PrinterSettingsModel>(GetPrinterSettingsModel);
            aboutSettingsModel = new Lazy<AboutSettingsModel>(GetAboutSettingsModel);
            // Lazy only defers creation until here: this call reads the general and printer
            // models, so both exist as soon as the type is first used.
            SetSettingsAccording();
        }

        private static GeneralSettingsModel GetGeneralSettingsModel()
        {
            var generalSettingsModel = new GeneralSettingsModel();
            LoadGeneralSettings(generalSettingsModel);

            return generalSettingsModel;
        }

        private static void LoadGeneralSettings(GeneralSettingsModel generalSettingsModel)
        {
            generalSettingsModel.FormIdentificationConfidence = Settings.Default.FormIdentificationConfidence;
            generalSettingsModel.FieldsOcrConfidence = Settings.Default.FieldsOcrConfidence;
            generalSettingsModel.IsWatchedFolderChecked = Settings.Default.IsWatchedFolderChecked;
            generalSettingsModel.WatchedFolderPath = Settings.Default.WatchedFolderPath;
            generalSettingsModel.IsStoreIfIdentificationFails = Settings.Default.IsStoreIfIdentificationFails;
            generalSettingsModel.NotIdentifiedFilesLocation = Settings.Default.NotIdentifiedFilesLocation;
            generalSettingsModel.IsPrintOnLocalPrinter = Settings.Default.IsPrintOnLocalPrinter;
            generalSettingsModel.IsRemoveAfterSave = Settings.Default.IsRemoveAfterSave;
            generalSettingsModel.SelectedPrinter = Settings.Default.SelectedPrinter;
            generalSettingsModel.NotificationType = Settings.Default.NotificationType;
            generalSettingsModel.OcrMode = Settings.Default.OcrMode;
            generalSettingsModel.SingleOcrMode = Settings.Default.SingleOcrMode;
            generalSettingsModel.ProcessingBehavior = Settings.Default.ProcessingBehavior;
            // Assigned last, and while no form list is set it is only stored; InitForms later
            // turns it into a selected form.
            generalSettingsModel.FormId = Settings.Default.FormId;
        }

        private static PrinterSettingsModel GetPrinterSettingsModel()
        {
            var printerSettingsModel = new PrinterSettingsModel();
            LoadPrinterSettings(printerSettingsModel);

            return printerSettingsModel;
        }

        private static void LoadPrinterSettings(PrinterSettingsModel printerSettingsModel)
        {
            printerSettingsModel.AutoRunOcr = Settings.Default.AutoRunOcr;
            printerSettingsModel.DisplayMode = Settings.Default.DisplayMode;
        }

        private static AboutSettingsModel GetAboutSettingsModel()
        {
            return new AboutSettingsModel();
        }

        /// <summary>
        /// Silent display mode is allowed only with fully automatic processing. Any other behavior
        /// forces Full mode and saves it right away, so the stored setting follows the rule without
        /// asking.
        /// </summary>
        private static void SetSettingsAccording(bool showMessage = false)
        {
            if (GeneralSettingsModel.ProcessingBehavior != ProcessingBehavior.FullyAutomatic &&
                PrinterSettingsModel.DisplayMode == MainWindowMode.Silent)
            {
                PrinterSettingsModel.DisplayMode = MainWindowMode.Full;
                StorePrinterSettingsModel();
                if (showMessage)
                {
                    NoteHelper.ShowNote(Resources.PrinterSettings_PrinterSettingsChanged);
                }
            }

            PrinterSettingsModel.SilentModeEnabled = 
                GeneralSettingsModel.ProcessingBehavior == ProcessingBehavior.FullyAutomatic;
        }

        /// <summary>
        /// Writes only the printer values, leaving the general values in Settings.Default as they
        /// were stored.
        /// </summary>
        private static void StorePrinterSettingsModel()
        {
            Settings.Default.AutoRunOcr = PrinterSettingsModel.AutoRunOcr;
            Settings.Default.DisplayMode = PrinterSettingsModel.DisplayMode;
            Settings.Default.Save();
        }

        #endregion singletons

        public SettingsModel()
        {
            // Every SettingsModel instance holds the same three shared page objects, so each
            // instance shows and edits the same state.
            SettingsModels = new ObservableCollection<MenuItemViewModel>
                                 {
                                     GeneralSettingsModel,
                                     PrinterSettingsModel,
                                     AboutSettingsModel
                                 };

            // Goes through the setter; with no page selected yet, CheckChanges finds nothing to
            // compare and returns true.
            CurrentSettingsModel = SettingsModels[0];

            // Receives the message GeneralSettingsModel broadcasts when ProcessingBehavior
            // changes.
            Messenger.Default.Register<PropertyChangedMessage<ProcessingBehavior>>(this, 
                ProcessingBehaviorChangedHandler);
        }

        public SettingsModel(ObservableCollection<FormView> forms)
            : this()
        {
            // Replaces the shared model's form list, so the most recent instance's forms decide
            // the selected template.
            GeneralSettingsModel.InitForms(forms);
        }
        
        public ObservableCollection<MenuItemViewModel> SettingsModels { get; private set; }

        private MenuItemViewModel currentSettingsModel;
        public MenuItemViewModel CurrentSettingsModel
        {
            get
            {
                return currentSettingsModel;
            }

            set
            {
                if (currentSettingsModel == value)
                {
                    return;
                }

                // When the user chooses to save and validation fails, the switch is refused and
                // the current page stays.
                if (!CheckChanges())
                {
                    return;
                }
                currentSettingsModel = value;
                this.RaisePropertyChanged(() => CurrentSettingsModel);
            }
        }

        private int selectedIndex;

        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }

            set
            {
                // Negative values, such as a cleared list selection, are ignored.
                if (selectedIndex == value || value < 0)
                {
                    return;
                }

                selectedIndex = value;
                this.RaisePropertyChanged(() => SelectedIndex);

                CurrentSettingsModel = SettingsModels[selectedIndex];
            }
        }

        public override bool IsChanged
        {
            get
            {
                // The about page holds no settings and is not compared.
                return GeneralSettingsModel.IsChanged || PrinterSettingsModel.IsChanged;
            }
        }

        private void ProcessingBehaviorChangedHandler(PropertyChangedMessage<ProcessingBehavior> message)
        {
            // Only the general model's own ProcessingBehavior broadcast matters. Example: with
            // DisplayMode set to Silent, changing ProcessingBehavior away from FullyAutomatic sets
            // DisplayMode to Full, saves it at once, shows a note, and clears SilentModeEnabled.
            if (message.Sender != GeneralSettingsModel || 
                message.PropertyName != ProcessingBehaviorPropertyName)
            {
                return;
            }

            SetSettingsAccording(showMessage: true);
        }

        public bool CheckChanges()
        {
            // Only the page being left is checked, so unsaved edits on any other page do not
            // trigger the prompt.
            var currentGeneralSettings = CurrentSettingsModel as GeneralSettingsModel;
            var currentPrinterSettings = CurrentSettingsModel as PrinterSettingsModel;
            if ((currentGeneralSettings != null && currentGeneralSettings.IsChanged) ||
                (currentPrinterSettings != null && currentPrinterSettings.IsChanged))
            {
                var confirmationDialog = new ConfirmationDialog(
                    Resources.Confirmation_SettingsChangedMessage_Caption,
                    Resources.Confirmation_SettingsChangedMessage_Text);
                if (confirmationDialog.ShowDialog().GetValueOrDefault())
                {
                    if (!SaveSettings())
                    {
                        return false;
                    }
                }
                else
                {
                    // Declining discards edits on both the general and printer pages, because
                    // ReloadSettings restores both from Settings.Default.
                    ReloadSettings();
                }
            }

            return true;
        }

        public bool SaveSettings()
        {
            // Validation applies only while the general page is current. Both models are then
            // written, and the general store also starts or stops the folder watcher.
            if (CurrentSettingsModel is GeneralSettingsModel && !GeneralSettingsModel.IsValid())
            {
                NoteHelper.ShowNote(Resources.SettingsGeneral_ValidationMessage);
                return false;
            }

            GeneralSettingsModel.StoreGeneralSettingsModel();
            PrinterSettingsModel.StorePrinterSettingsModel();

            return true;
        }

        public static void ReloadSettings()
        {
            // Reloading the general model may reassign ProcessingBehavior, which can broadcast a
            // change and run the Silent mode check again.
            LoadGeneralSettings(GeneralSettingsModel);
            LoadPrinterSettings(PrinterSettingsModel);
        }
    }
}
