/*
 * Backs the WPF screen that lists, edits, imports and exports OCR form templates, built on MVVM
 * Light commands and the Messenger. Selection runs in a chain: SelectedIndex picks a FormView from
 * FormList into CurrentForm, which rebuilds FieldList and selects CurrentField, and each step
 * drives the shared TemplatePreviewerModel. EnterEditMode builds the fields, routes and OCR-mode
 * editors around the current form, and ExitEditMode tears them down. Save, template loading,
 * import and export do their work on background tasks and return to the UI thread through
 * DispatcherHelper, bracketed by a wait dialog and DialogActivity messages. Picking a different
 * profile rewrites the form's fields from that profile's attributes. The constructor registers for
 * RefreshReceived messages, and Cleanup unregisters them and disposes the previewer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using BusinessLogic.Enums;
using DataAccess.EntityModel;
using DataTransmission;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using ExpressApiClient;
using ExpressApiClient.Models;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// Overrides IsChanged so that unsaved edits are reported only while in edit mode, and
    /// overrides Cleanup to release the messenger registration, the sub-editors and the previewer.
    /// </summary>
    public class FormTemplatesModel : MenuItemViewModel
    {
        #region Private Fields

        /// <summary>
        /// Set by InitEditModeCommand and consulted by IsValid when it is not null; ExitEditMode
        /// resets it to null.
        /// </summary>
        private IValidatableView validatableView;
        /// <summary>
        /// Makes InitEditModeCommand keep only the first view it receives in each edit session;
        /// ExitEditMode clears it so the next session can accept a new view.
        /// </summary>
        private bool editModeInitialized;
        /// <summary>
        /// Stays true after the first InitModelViewCommand, so the first form is auto-selected only
        /// once for the lifetime of this view model.
        /// </summary>
        private bool alreadyInitialized;

        private readonly IDataService dataService;
        private readonly ImagePreviewer imagePreviewer;

        /// <summary>
        /// Created by EnterEditMode. IsValid, the CurrentProfile setter in edit mode and
        /// ChooseTemplateFileCommand dereference it without a null check, so those paths expect
        /// edit mode to have been entered at least once.
        /// </summary>
        private EditTemplateFieldsModel editTemplateFieldsModel;
        /// <summary>
        /// Also created by EnterEditMode. ExitEditMode does not reset this field, so once edit mode
        /// has been entered it keeps the last session's routes editor.
        /// </summary>
        private EditTemplateRoutesModel editTemplateRoutesModel;
        private EditTemplateOcrModeModel editTemplateOcrModeModel;

        /// <summary>
        /// Lazily filled by BindProfileList, refilled in place by RefreshProfiles and set to null
        /// by ExitEditMode, which makes the next read rebuild it from ProfileList.
        /// </summary>
        private ObservableCollection<object> bindProfileList;
        /// <summary>
        /// Index into FormList; -1 means no form is selected.
        /// </summary>
        private int selectedIndex;

        private FormView currentForm;
        private ProfileView currentProfile;
        private ControlMode controlMode;

        #region Properties panel fields

        /// <summary>
        /// Holds the editor the properties panel is showing, taken from RoutesAndFieldsModels.
        /// </summary>
        private ViewModelBase routesOrFieldsModel;
        /// <summary>
        /// Index into RoutesAndFieldsModels; EnterEditMode builds that list as fields (0),
        /// automated routing (1) and OCR mode (2).
        /// </summary>
        private int routesOrFieldsModelIndex;

        private int currentFieldIndex;
        private FieldView currentField;

        #endregion

        #endregion


        /// <summary>
        /// Keeps references to the caller's form and profile collections, so additions and removals
        /// made here are visible to whoever else holds them. FieldList is not assigned here and
        /// stays null until UpdateFieldList first runs.
        /// </summary>
        public FormTemplatesModel(IDataService dataService, ObservableCollection<FormView> formList, ObservableCollection<ProfileView> profileList)
        {
            this.dataService = dataService;

            FormList = formList;
            ProfileList = profileList;

            // Create commands
            AddForm = new RelayCommand(AddFormCommand);
            EditForm = new RelayCommand<FormView>(EditFormCommand);
            DeleteForm = new RelayCommand<FormView>(DeleteFormCommand);
            CancelEdit = new RelayCommand(CancelEditCommand);
            SaveForm = new RelayCommand(SaveFormCommand);
            InitModelView = new RelayCommand(InitModelViewCommand);
            InitEditMode = new RelayCommand<IValidatableView>(InitEditModeCommand);
            ChooseTemplateFile = new RelayCommand(ChooseTemplateFileCommand);
            ChangeFormState = new RelayCommand<FormView>(ChangeStateCommand);
            ExportForm = new RelayCommand<FormView>(ExportFormCommand);
            DeleteForm = new RelayCommand<FormView>(DeleteFormCommand);
            RemoveAll = new RelayCommand(RemoveAllCommand);
            ExportAllForms = new RelayCommand(ExportAllFormsCommand);
            ImportAllForms = new RelayCommand(ImportAllFormsCommand);
            RestoreProfile = new RelayCommand<FormView>(RestoreProfileCommand);
            DropProfile = new RelayCommand<FormView>(DropProfileCommand);
            RestoreFields = new RelayCommand<FormView>(RestoreFieldsCommand);
            DropFields = new RelayCommand<FormView>(DropFieldsCommand);

            // The previewer is created and owned here; Cleanup both cleans up and disposes it.
            imagePreviewer = new ImagePreviewer(ZonalOCR.Common.CommonParameters.Instance.License);
            PreviewerModel = new TemplatePreviewerModel(imagePreviewer, ControlMode.ViewMode);

            Refresh = new RelayCommand(RefreshCommand);

            // Every RefreshReceived message reaches RefreshProfiles, which ignores messages that
            // are not addressed to this type. Cleanup must run to remove this registration.
            Messenger.Default.Register<RefreshReceived>(this, RefreshProfiles);
        }


        public TemplatePreviewerModel PreviewerModel { get; set; }

        #region Command Properties

        public ICommand AddForm { get; set; }

        public ICommand EditForm { get; set; }

        public ICommand DeleteForm { get; set; }

        public ICommand CancelEdit { get; set; }

        public ICommand SaveForm { get; set; }

        public ICommand InitModelView { get; set; }

        public ICommand InitEditMode { get; set; }

        public ICommand ChooseTemplateFile { get; set; }

        public ICommand ChangeFormState { get; set; }

        public ICommand ExportForm { get; set; }

        public ICommand ExportAllForms { get; set; }

        public ICommand ImportAllForms { get; set; }

        public ICommand RemoveAll { get; set; }

        public ICommand RestoreProfile { get; set; }

        public ICommand DropProfile { get; set; }

        public ICommand RestoreFields { get; set; }

        public ICommand DropFields { get; set; }

        public ICommand Refresh { get; set; }

        #endregion

        #region Properties Binding

        public ObservableCollection<FormView> FormList { get; set; }

        public ObservableCollection<ProfileView> ProfileList { get; set; }

        /// <summary>
        /// We need to have this field because of a syncfusion problem
        /// after inserting an item in the source list, it throws an error about incorrect SelectedIndex
        /// </summary>
        public ObservableCollection<object> BindProfileList
        {
            // Built once and then reused; this getter never rebuilds the list on later reads.
            get
            {
                if (bindProfileList != null)
                {
                    return bindProfileList;
                }
                bindProfileList = new ObservableCollection<object>();
                ProfileList.ToList().ForEach(profile => bindProfileList.Add(profile));
                // The -1 entry is appended after all profiles, so it sits at index
                // ProfileList.Count. With 3 profiles, indexes 0 to 2 are profiles and index 3 is
                // the entry that IsAddNewProfile treats as creating a new profile.
                bindProfileList.Add(-1);
                return bindProfileList;
            }
        }

        /// <summary>
        /// Builds a new collection on every read, holding every form whose Form.Id differs from the
        /// current one; this requires CurrentForm to be non-null.
        /// </summary>
        public ObservableCollection<FormView> FormsWithoutCurrent
        {
            get
            {
                var formsWithoutCurrent = new ObservableCollection<FormView>();
                FormList.Where(form => form.Form.Id != CurrentForm.Form.Id).ToList().ForEach(form => formsWithoutCurrent.Add(form));
                return formsWithoutCurrent;
            }
        }

        public int FormsCount
        {
            get
            {
                if (FormList == null)
                {
                    return 0;
                }
                return FormList.Count;
            }
        }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            // The unchanged-value shortcut applies only while a form is current, so setting the
            // same index again after CurrentForm was cleared still reloads that form. Values other
            // than -1 index FormList directly and must lie between 0 and Count - 1.
            set
            {
                if (selectedIndex == value && CurrentForm != null)
                {
                    return;
                }
                selectedIndex = value;
                RaisePropertyChanged(() => SelectedIndex);

                if (selectedIndex == -1)
                {
                    CurrentForm = null;
                    return;
                }

                CurrentForm = FormList[selectedIndex];
            }
        }

        /// <summary>
        /// Setting this does not update SelectedIndex; callers that need both in step set
        /// SelectedIndex, or set both.
        /// </summary>
        public FormView CurrentForm
        {
            get
            {
                return currentForm;
            }
            set
            {
                if (currentForm == value)
                {
                    return;
                }
                currentForm = value;
                // The broadcast overload also sends the old and new values through the Messenger,
                // so listeners outside the bound view learn of the change.
                RaisePropertyChanged(() => CurrentForm, null, value, true);

                if (currentForm == null)
                {
                    return;
                }
                // A null form stops before this point, so the previewer and FieldList keep showing
                // whatever they held last.
                PreviewerModel.ShowFormTemplate(currentForm);
                UpdateFieldList();
            }
        }

        private int profileSelectedIndex = -1;
        /// <summary>
        /// Raises a change notification on every set, with no equality check. Any index outside the
        /// profile list, including ProfileList.Count (the add-new entry), sets CurrentProfile to
        /// null.
        /// </summary>
        public int ProfileSelectedIndex
        {
            get { return profileSelectedIndex; }
            set
            {
                profileSelectedIndex = value;
                RaisePropertyChanged(() => ProfileSelectedIndex);

                if (profileSelectedIndex < 0 || profileSelectedIndex >= ProfileList.Count)
                {
                    CurrentProfile = null;
                }
                else
                {
                    CurrentProfile = ProfileList[profileSelectedIndex];
                }
                RaisePropertyChanged(() => IsAddNewProfile);
            }
        }

        public bool IsAddNewProfile
        {
            // True only for the index that holds the sentinel entry appended by BindProfileList.
            // With 3 profiles, index 3 gives true.
            get { return ProfileSelectedIndex == ProfileList.Count; }
        }

        /// <summary>
        /// Any change except reselecting the form's own profile rewrites CurrentForm.Fields from
        /// the chosen profile, so this setter needs CurrentForm to be non-null.
        /// </summary>
        public ProfileView CurrentProfile
        {
            get { return currentProfile; }
            set
            {
                if (currentProfile == value)
                {
                    return;
                }
                currentProfile = value;
                RaisePropertyChanged(() => CurrentProfile);

                if (currentProfile != null)
                {
                    // When the form's own profile is reselected, as EnterEditMode does through
                    // ProfileSelectedIndex, the setter returns here and the form's fields are left
                    // untouched.
                    if (currentProfile.Id == CurrentForm.ProfileId) {
                        return;
                    }
                }

                SetCurrentFormProfile(currentProfile);
                // Refills the existing FieldList instance rather than replacing it, so views
                // already bound to it keep their binding. Each FieldView is a fresh wrapper with
                // OcrText cleared.
                FieldList.Clear();
                CurrentForm.Fields.ToList().ForEach(f => FieldList.Add(new FieldView(f) {OcrText = null}));
                if (FieldList.Count > 0)
                {
                    CurrentFieldIndex = 0;
                }

                // Only the fields editor is told about the new profile, and only in edit mode; in
                // view mode that editor may not exist.
                if (ControlMode == ControlMode.EditMode)
                {
                    editTemplateFieldsModel.ProfileChanged(FieldList, CurrentProfile);
                }
            }
        }

        public ControlMode ControlMode
        {
            get { return controlMode; }
            set
            {
                if (controlMode == value)
                {
                    return;
                }

                controlMode = value;
                RaisePropertyChanged(() => ControlMode);
            }
        }

        public ObservableCollection<MenuItemViewModel> RoutesAndFieldsModels { get; set; }

        public ViewModelBase RoutesOrFieldsModel
        {
            get { return routesOrFieldsModel; }
            set
            {
                if (routesOrFieldsModel == value)
                {
                    return;
                }

                routesOrFieldsModel = value;
                RaisePropertyChanged(() => RoutesOrFieldsModel);
            }
        }

        public int RoutesOrFieldsModelIndex
        {
            get { return routesOrFieldsModelIndex; }
            set
            {
                // The negative-value guard tests the stored index, not the incoming value. A
                // negative incoming value reaches the indexer below.
                if (routesOrFieldsModelIndex == value || routesOrFieldsModelIndex < 0)
                {
                    return;
                }

                routesOrFieldsModelIndex = value;
                RaisePropertyChanged(() => RoutesOrFieldsModelIndex);

                RoutesOrFieldsModel = RoutesAndFieldsModels[routesOrFieldsModelIndex];
                // Only the automated-routing editor reacts to this refresh; the other editors are
                // passed through unchanged.
                RefreshRoutesOrFieldsModel(RoutesOrFieldsModel);
            }
        }

        public ObservableCollection<FieldView> FieldList { get; set; }

        public int CurrentFieldIndex
        {
            get { return currentFieldIndex; }
            set
            {
                // Negative values are ignored, so ClearCurrentTemplateData's -1 leaves the stored
                // index as it was. Non-negative values index FieldList and must be below its
                // Count; a notification is raised even for an unchanged value.
                if (value < 0)
                {
                    return;
                }
                currentFieldIndex = value;
                RaisePropertyChanged(() => CurrentFieldIndex);

                CurrentField = FieldList[currentFieldIndex];
            }
        }

        public FieldView CurrentField
        {
            get { return currentField; }
            set
            {
                if (currentField == value) {
                    return;
                }

                currentField = value;
                // Broadcast like CurrentForm. Any non-null field then has its zone highlighted in
                // the previewer.
                RaisePropertyChanged(() => CurrentField, null, value, true);

                if (PreviewerModel == null || CurrentField == null)
                {
                    return;
                }
                PreviewerModel.SelectPreviewerZone(currentField);
            }
        }

        public override bool IsChanged
        {
            // The conditions short-circuit in order, so the data service is queried only in edit
            // mode with a form selected.
            get { return ControlMode == ControlMode.EditMode && CurrentForm != null && IsFormChanged(CurrentForm); }
        }

        #endregion


        #region Commands

        #region Add / Edit / Save / Cancel form

        /// <summary>
        /// Create new form locally
        /// </summary>
        private void AddFormCommand()
        {
            // Only the Utopia login mode checks account limits before a form is created; every
            // other mode goes straight to DisplayForm.
            if (dataService.LoginMode != LoginMode.Utopia) 
            {
                DisplayForm();

                return;
            }

            try
            {
                bool unlimited = false;
                int maxCount = 0;

                var licensedCount = apiClient.GetAccountFeatures();

                // The limit is the sum of all UniqueDocTypes feature values, and any feature with
                // a null value means unlimited. For example, features of 5 and 10 give a limit of
                // 15, so with 15 stored forms the dialog is shown instead. With no such feature
                // the limit stays 0, and the dialog is shown even when no forms exist.
                var forms = licensedCount.Where(x => x.FeatureType == AccountFeatureEnum.UniqueDocTypes);
                foreach (var feature in forms)
                {
                    if (feature.FeatureValue == null)
                    {
                        unlimited = true;
                        break;
                    }
                    maxCount += (int)feature.FeatureValue;
                }

                if (!unlimited && dataService.GetForms().Count() >= maxCount)
                {
                    var meteringLimitDialog = new MeteringLimitDialog(Resources.Metering_Limit_Header,
                        string.Format(Resources.Metering_Limit_Message, maxCount),
                        Resources.Metering_Limit_Subheader,
                        Resources.Metering_Limit_Phone_Number,
                        Resources.Metering_Limit_Calendar_Dates,
                        Resources.Metering_Limit_Email_Address);
                    meteringLimitDialog.ShowDialog();

                    return;
                }

                DisplayForm();
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        /// <summary>
        /// Fetches the shared client instance on every access instead of holding a reference.
        /// </summary>
        private ExpressApiClient.ExpressApiClient apiClient { get { return ExpressApiClient.ExpressApiClient.GetInstance(); } }

        private void EditFormCommand(FormView formToEdit)
        {
            try
            {
                // The checks that follow read IsCorrect and FormError as they stand after
                // CheckTemplate runs.
                TemplateListHelper.CheckTemplate(dataService, formToEdit);
                // Every incorrect state except RequiredFieldsNotSet blocks editing. Only a removed
                // profile or removed fields get a note; any other error returns silently.
                if (!formToEdit.IsCorrect && formToEdit.FormError != FormError.RequiredFieldsNotSet)
                {
                    if (formToEdit.FormError == FormError.ProfileRemoved)
                    {
                        NoteHelper.ShowNote(Resources.TemplateList_ProfileMissedMessage);
                    }
                    if (formToEdit.FormError == FormError.FieldsRemoved)
                    {
                        NoteHelper.ShowNote(Resources.TemplateList_FieldMissedMessage);
                    }

                    return;
                }

                if (formToEdit.FormError == FormError.RequiredFieldsNotSet)
                {
                    // Adds the profile attributes the form is missing as fields, so the form can
                    // be edited instead of being rejected.
                    RefreshProfileFields(formToEdit);
                }

                // When the form is not in FormList, the selection is left as it is and
                // EnterEditMode works on whatever form is current.
                int index = FormList.IndexOf(formToEdit);
                if (index >= 0)
                {
                    SelectedIndex = index;
                }
                EnterEditMode();
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        private void DeleteFormCommand(FormView formToDelete)
        {
            try
            {
                ConfirmationDialog dialog = new ConfirmationDialog(
                    Resources.TemplateList_RemoveForm,
                    string.Format(Resources.TemplateList_RemoveFormConfirmation, formToDelete.Name));
                if (dialog.ShowDialog() == true)
                {
                    // The form leaves the list before it is deleted from storage. Afterwards the
                    // first remaining form is selected, even if the deleted form was not the
                    // current one.
                    FormList.Remove(formToDelete);
                    dataService.DeleteForm(formToDelete.Form);
                    RaisePropertyChanged(() => FormsCount);
                    if (FormList.Count == 0)
                    {
                        ClearCurrentTemplateData();
                    }
                    else
                    {
                        SelectedIndex = 0;
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        public void CancelEditCommand()
        {
            CancelEditCommand(null, null);
        }

        /// <summary>
        /// When there are unsaved changes and the user confirms, the changes are saved and
        /// afterSave runs once the background save succeeds; afterCancel is skipped. Declining, or
        /// having no changes, discards the edits and runs afterCancel.
        /// </summary>
        public void CancelEditCommand(Action afterSave, Action afterCancel)
        {
            if (IsChanged)
            {
                var dialog = new ConfirmationDialog(
                    Resources.Confirmation_TemplateChangedMessage_Caption,
                    Resources.Confirmation_TemplateChangedMessage_Text);
                if (dialog.ShowDialog() == true)
                {
                    SaveFormCommand(afterSave);
                    return;
                }
            }

            CancelEditInternal(afterCancel);
        }

        private void CancelEditInternal(Action afterCancel)
        {
            try
            {
                // Routes created during this edit session exist in storage as well, so they are
                // deleted from there before the list is emptied.
                CurrentForm.NotSavedFolders.ForEach(route => dataService.DeleteRoute(route));
                CurrentForm.NotSavedFolders.Clear();
                // A form created in this session is removed from the list and from storage. When
                // other forms remain, the first one becomes current.
                if (CurrentForm.Form.IsNewlyCreated)
                {
                    FormList.Remove(CurrentForm);
                    dataService.DeleteForm(CurrentForm.Form);
                    if (FormList.Count > 0)
                    {
                        SelectedIndex = 0;
                    }
                }
                else
                {
                    var formError = CurrentForm.FormError;

                    // Reloads the stored entity and then wraps it in a new FormView at
                    // SelectedIndex, so the edited wrapper is dropped. This depends on
                    // SelectedIndex still pointing at CurrentForm.
                    dataService.ReloadForm(CurrentForm.Form);
                    FormList[SelectedIndex] = new FormView(CurrentForm.Form, ProfileList);
                    CurrentForm = FormList[SelectedIndex];
                    // The error state is carried over from the old wrapper onto the new one.
                    CurrentForm.FormError = formError;
                }
                ExitEditMode();
                if (afterCancel != null)
                {
                    afterCancel.Invoke();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        public void SaveFormCommand()
        {
            SaveFormCommand(null);
        }

        public void SaveFormCommand(Action afterSave)
        {
            // Validation runs first; no save task starts when any editor or the view reports
            // errors.
            if (!IsValid())
            {
                NoteHelper.ShowNote(Resources.ValidationFormSaveMessage);
                return;
            }

            WaitDialog wait = new WaitDialog(Resources.SaveTemplateWaitMessage);
            wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // Every DialogActivity true sent here is matched by a false in both the success and
            // the failure branch of the continuation.
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
            // Saving runs off the UI thread. SaveFormInternal shows its own errors and rethrows, so
            // the continuation clears FormError and leaves edit mode only after a successful save.
            System.Threading.Tasks.Task.Run(() => SaveFormInternal())
                .ContinueWith((task) =>
                {
                    // Faulted tasks carry their exception here. SaveFormInternal has already shown
                    // the error, so this branch only closes the dialog.
                    var failed = task.Exception != null;
                    task.Dispose();
                    DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                    {
                        if (failed)
                        {
                            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                            wait.Close();
                            return;
                        }
                        CurrentForm.FormError = FormError.None;
                        ExitEditMode();
                        RaisePropertyChanged(() => FormsCount);
                        Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                        wait.Close();

                        NoteHelper.ShowNote(Resources.Templates_SavedMessage);
                        if (afterSave != null)
                        {
                            afterSave.Invoke();
                        }
                    }));
                });
            // The wait dialog is shown without blocking; the continuation posts its work to the
            // dispatcher, which then closes the dialog.
            wait.Show();
        }

        /// <summary>
        /// Runs on a background task, except where UI-bound collection changes and error display
        /// are posted to the dispatcher. Statements run in order: stale fields are deleted, new
        /// fields are added, routes and any new profile are saved, and then the form and its
        /// template.
        /// </summary>
        private void SaveFormInternal()
        {
            try
            {
                // Remove enable profile items
                foreach (var field in dataService.GetFormFields(CurrentForm.Form).ToList())
                {
                    // Deletes stored fields tied to a profile other than the form's current one,
                    // keeping fields with -1 and special fields. For example, after a switch from
                    // profile 7 to profile 9, stored fields with ProfileItemId 7 are removed.
                    if (field.ProfileItemId != CurrentForm.ProfileId && field.ProfileItemId != -1 && !field.IsSpecialField)
                    {
                        dataService.DeleteField(field);
                    }
                }

                // Add new fields (including fields from new profile)
                var formFieldsForSave = CurrentForm.Fields.Where(f => f.Id == 0).ToList();
                if (formFieldsForSave.Count > 0)
                {
                    dataService.AddFields(formFieldsForSave);
                }

                // Save changes from AutomatedRouting
                if (editTemplateRoutesModel != null)
                {
                    editTemplateRoutesModel.UpdateRouteFields();
                }
                
                // Save new profile if it is necessary
                if (IsAddNewProfile)
                {
                    AldenoProfile newProfile = new AldenoProfile();
                    newProfile.DisplayName = CurrentForm.NewProfileName;
                    dataService.SaveProfile(newProfile);

                    CurrentForm.ProfileLongId = newProfile.ProfileID;

                    // ProfileList is bound to the UI, so the addition is posted to the dispatcher
                    // instead of being made from this thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() => ProfileList.Add(new ProfileView(newProfile)));
                }

                // Mark each field as added to profile with id=selected profile
                formFieldsForSave.ForEach(item => item.ProfileItemId = (int)CurrentForm.ProfileLongId.Value);

                // Save all changes in current form and corresponding fields
                dataService.UpdateForm(CurrentForm.Form);
                dataService.SyncFormProfile(CurrentForm.Form);

                // Save Template
                if (CurrentForm.Form.TemplateImages.Count == 0)
                {
                    dataService.SaveTemplateFile(CurrentForm.Form.Id, CurrentForm.TemplateFilePath, CurrentForm.TemplateFileDisplayPath);
                }
                else
                {
                    dataService.UpdateTemplateFile(CurrentForm.TemplateFilePath, CurrentForm.Form.TemplateImages.First(), CurrentForm.TemplateFileDisplayPath);
                }

                // Empty NotSavedFolders list
                CurrentForm.NotSavedFolders.Clear();
            }
            catch (Exception ex)
            {
                // Shows the error on the UI thread and then rethrows, so SaveFormCommand's
                // continuation sees a faulted task.
                DispatcherHelper.CheckBeginInvokeOnUI(() => ExceptionHandlingHelper.LogAndShow(ex));
                throw;
            }
        }

        #endregion

        #region Methods from Behaviors

        private void InitModelViewCommand()
        {
            // Queued at Loaded priority, so it runs after the view has finished loading. It sets
            // CurrentForm directly, which leaves SelectedIndex unchanged.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, (Action)(() =>
            {
                if (!alreadyInitialized)
                {
                    if (FormList.Count > 0)
                    {
                        CurrentForm = FormList[0];
                    }
                    alreadyInitialized = true;
                }
            }));
        }

        private void InitEditModeCommand(IValidatableView view)
        {
            // Only the first view passed in after each reset is kept; later calls in the same
            // session are ignored.
            if (!editModeInitialized)
            {
                editModeInitialized = true;
                validatableView = view;
            }
        }

        #endregion

        private void ChooseTemplateFileCommand()
        {
            string fileName = FileHelper.ShowOpenFileDialog();
            // A null file name means the dialog was cancelled.
            if (fileName != null)
            {
                WaitDialog wait = new WaitDialog(Resources.LoadFileWaitMessage);
                wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                Messenger.Default.Send(new DialogActivity(GetType().Name, true));
                Exception exception = null;

                System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    var templatePath = fileName;
                    try
                    {
                        // Images that need it are scaled down to a new file. When scaling throws,
                        // the error is stored and the original path is returned, so the previewer
                        // still tries the original file.
                        if (DownscaleImageHelper.NeedScale(fileName))
                        {
                            templatePath = DownscaleImageHelper.ScaleFile(fileName);
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return templatePath;

                }).ContinueWith((t) =>
                    {
                        t.Dispose();
                        DispatcherHelper.CheckBeginInvokeOnUI(new Action(() =>
                        {
                            var templatePath = t.Result;
                            // TemplateFilePath holds the file actually loaded, which may be the
                            // scaled copy, while TemplateFileDisplayPath keeps the path the user
                            // picked.
                            CurrentForm.TemplateFilePath = templatePath;
                            CurrentForm.TemplateFileDisplayPath = fileName;
                            if (!PreviewerModel.ShowFormTemplate(CurrentForm))
                            {
                                // A file the previewer cannot show is not kept as the template
                                // path.
                                CurrentForm.TemplateFilePath = null;
                            }
                            else if (PreviewerModel != null)
                            {
                                if (FieldList != null)
                                {
                                    PreviewerModel.UpdateFields(FieldList);
                                }
                                // Reselects the fields editor's current field on the new image;
                                // this reads the fields editor, which exists only once edit mode
                                // has been entered.
                                if (editTemplateFieldsModel.CurrentField != null)
                                {
                                    PreviewerModel.SelectPreviewerZone(editTemplateFieldsModel.CurrentField);
                                }
                            }

                            wait.Close();
                            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                            if (exception != null)
                            {
                                // A scaling error is shown only after the dialog has closed and
                                // the template has been attempted.
                                ExceptionHandlingHelper.LogAndShow(exception);
                            }
                        }));
                    });
                wait.Show();
            }
        }

        private void ChangeStateCommand(FormView form)
        {
            // The template is checked only when the form is being activated; deactivation uses the
            // IsCorrect and FormError values already on the form.
            if (!form.IsActive) {
                TemplateListHelper.CheckTemplate(dataService, form);
            }
            if (!form.IsCorrect && form.FormError != FormError.RequiredFieldsNotSet)
            {
                if (form.FormError == FormError.ProfileRemoved)
                {
                    NoteHelper.ShowNote(Resources.TemplateList_ProfileMissedMessage);
                }
                if (form.FormError == FormError.FieldsRemoved)
                {
                    NoteHelper.ShowNote(Resources.TemplateList_FieldMissedMessage);
                }

                return;
            }
            // The new state is persisted at once, outside any edit session.
            form.IsActive = !form.IsActive;
            dataService.UpdateForm(form.Form);
        }

        private void ExportFormCommand(FormView form)
        {
            var forms = new List<Form>() { form.Form };
            ExportForms(forms);
        }

        private void ExportAllFormsCommand()
        {
            // Exports every form in the list, whatever its state.
            var forms = FormList.Select(item => item.Form).ToList();
            ExportForms(forms);
        }

        private void ImportAllFormsCommand()
        {
            // Only a single JSON file can be chosen.
            var openFileDialog = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = false,
                CheckFileExists = true,
                Filter = "JSON Files (*.json) | *.json",
                FilterIndex = 1
            };

            if (openFileDialog.ShowDialog() == true)
            {
                ImportForms(openFileDialog.FileName);
            }
        }

        private void RemoveAllCommand()
        {
            try
            {
                var dialog = new ConfirmationDialog(
                    Resources.TemplateList_RemoveAllForms,
                    Resources.TemplateList_RemoveAllFormsConfirmation);
                if (dialog.ShowDialog() == true)
                {
                    // Each form is deleted from storage before the list is emptied, and then the
                    // selection, fields and previewer are cleared.
                    FormList.Select(item => item.Form).ToList().ForEach(form => dataService.DeleteForm(form));
                    FormList.Clear();

                    RaisePropertyChanged(() => FormsCount);
                    ClearCurrentTemplateData();
                }
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        /// <summary>
        /// Tries to find another profile with matching attributes.
        /// Handles only first found profile from list of suitable ones, if there are more.
        /// </summary>
        /// <param name="formToEdit"></param>
        /// <returns></returns>
        private AldenoProfile TryFindProfileByAttributes(FormView formToEdit)
        {
            // Takes the first profile that has exactly as many attributes as the form has fields,
            // and whose attribute names include every field name. For example, fields A and B
            // match a profile with attributes B and A, but not one with A, B and C.
            foreach (var profile in this.ProfileList)
            {
                if (formToEdit.Fields.Count != profile.Profile.Attributes.Count)
                    continue;

                if (formToEdit.Fields.All(field => profile.Profile.Attributes.Any(attr => attr.DisplayName == field.Name)))
                {
                    // this is the same profile. We can use this profile instead of recreating profile
                    return profile.Profile;
                }
            }

            return null;
        }
        /// <summary>
        /// Relinks broken profile link with Saved Profile, that has identical attributes. If there are any. If no such profile is found, Restored profile gets created Links to the profile
        /// </summary>
        /// <param name="formToEdit"></param>
        private void RestoreProfileCommand(FormView formToEdit)
        {
            // The first delegate does the work and the second reselects the form afterwards.
            // UI-bound calls in both are posted with CheckBeginInvokeOnUI.
            WaitingWindowHelper.ExecuteCommand(this, Resources.FormResults_ProcessingWaitMessage, () =>
            {
                AldenoProfile restoredProfile = TryFindProfileByAttributes(formToEdit);
                if (restoredProfile == null)
                {
                    // No match was found, so the data service builds a profile from the form under
                    // the restored-profile name.
                    restoredProfile = dataService.RestoreProfile(formToEdit.Form, Resources.TemplateList_RestoredProfileName);
                }

                // The form is pointed at the profile and reactivated, and its routes are relinked,
                // before everything is stored in a single UpdateForm.
                formToEdit.ProfileLongId = restoredProfile.ProfileID;
                formToEdit.IsActive = true;

                FixRoutings(formToEdit);

                dataService.UpdateForm(formToEdit.Form);
                formToEdit.FormError = FormError.None;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // Asks MainViewModel to refresh its data now that the profile set may have
                    // changed.
                    Messenger.Default.Send(new RefreshReceived() { Sender = this.GetType(), Receiver = typeof(MainViewModel) });
                });
            }, () =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    int index = this.FormList.IndexOf(formToEdit);
                    if (index >= 0)
                    {
                        SelectedIndex = index;
                    }
                });
            });
        }

        private void DropProfileCommand(FormView formToEdit)
        {
            WaitingWindowHelper.ExecuteCommand(this, Resources.FormResults_ProcessingWaitMessage, () =>
            {
                // The form is left with no profile, reactivated, stored and has its error cleared.
                dataService.SetNoProfile(formToEdit.Form);
                formToEdit.IsActive = true;
                dataService.UpdateForm(formToEdit.Form);
                formToEdit.FormError = FormError.None;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send(new RefreshReceived() { Sender = this.GetType(), Receiver = typeof(MainViewModel) });
                    int index = this.FormList.IndexOf(formToEdit);
                    if (index >= 0)
                    {
                        SelectedIndex = index;
                        // Setting SelectedIndex to the index it already has returns early while a
                        // form is current, so the field list is rebuilt explicitly to show the
                        // form without its profile's fields.
                        UpdateFieldList();
                    }
                });
            }, null);
        }

        private void RestoreFieldsCommand(FormView formToEdit)
        {
            WaitingWindowHelper.ExecuteCommand(this, Resources.FormResults_ProcessingWaitMessage, () =>
            {
                // Restores the fields the profile still defines, then reactivates the form, stores
                // it and clears its error.
                dataService.RestoreProfileFields(formToEdit.Form);
                formToEdit.IsActive = true;
                dataService.UpdateForm(formToEdit.Form);
                formToEdit.FormError = FormError.None;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send(new RefreshReceived() { Sender = this.GetType(), Receiver = typeof(MainViewModel) });
                });
            }, () =>
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    int index = this.FormList.IndexOf(formToEdit);
                    if (index >= 0)
                    {
                        SelectedIndex = index;
                    }
                });
            });
        }

        private void FixRoutings(FormView formToEdit) {
            // Only AldenoOnline login relinks routes. It matches the cabinet route and then
            // the drawer route by name, and only for ExactLocation actions. A zero id means no
            // match, and the route is left as it was.
            if (dataService.LoginMode == LoginMode.AldenoOnline) {
                var cabinetRoute = formToEdit.Form.Routes.Where(c => c.RouteTypeId == (int)RouteType.Cabinet).FirstOrDefault();
                if (cabinetRoute == null || cabinetRoute.ActionTypeId != (int)ActionType.ExactLocation) {
                    return;
                }
                var cabinetId = dataService.GetAvailableCabinets().Where(c => c.Name == cabinetRoute.Name).Select(i => i.CabinetID).FirstOrDefault();
                if (cabinetId == 0) {
                    return;
                }
                cabinetRoute.AldenoRouteId = cabinetId;
                var drawerRoute = formToEdit.Form.Routes.Where(c => c.RouteTypeId == (int)RouteType.Drawer).FirstOrDefault();
                if (drawerRoute == null || drawerRoute.ActionTypeId != (int)ActionType.ExactLocation) {
                    return;
                }
                // Drawers are searched only within the matched cabinet, comparing each drawer's
                // DisplayName with the route's Name.
                var drawerId = dataService.GetDrawersByCabinetId(cabinetId).Where(d => d.DisplayName == drawerRoute.Name).Select(i => i.DocID).FirstOrDefault();
                if (drawerId == 0) {
                    return;
                }
                drawerRoute.AldenoRouteId = drawerId;
            }
        }

        private void DropFieldsCommand(FormView formToEdit)
        {
            WaitingWindowHelper.ExecuteCommand(this, Resources.FormResults_ProcessingWaitMessage, () =>
            {
                // Removes fields whose profile attributes no longer exist, then reactivates the
                // form, stores it and clears its error.
                dataService.DropRemovedProfileFields(formToEdit.Form);
                formToEdit.IsActive = true;
                dataService.UpdateForm(formToEdit.Form);
                formToEdit.FormError = FormError.None;
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    Messenger.Default.Send(new RefreshReceived() { Sender = this.GetType(), Receiver = typeof(MainViewModel) });
                    var index = this.FormList.IndexOf(formToEdit);
                    if (index >= 0)
                    {
                        SelectedIndex = index;
                    }
                    // Unlike DropProfileCommand, the field list is rebuilt even when the form is
                    // not found in FormList.
                    UpdateFieldList();
                });
            }, null);
        }

        private void RefreshCommand() {
            // FromCommand marks this refresh as one the user asked for.
            Messenger.Default.Send(new RefreshReceived() { Sender = this.GetType(), Receiver = typeof(MainViewModel), FromCommand = true });
        }

        private void RefreshProfiles(RefreshReceived message) {
            // Only messages whose Receiver is this type are handled.
            if (message.Receiver != this.GetType()) {
                return;
            }
            // A null bindProfileList means BindProfileList has not been read since the last
            // ExitEditMode, so there is nothing bound to refresh.
            if(bindProfileList == null || ProfileList == null)
            {
                return;
            }
            // Refills the same instance with every profile plus the -1 sentinel, keeping the
            // sentinel at index ProfileList.Count.
            bindProfileList.Clear();
            ProfileList.ToList().ForEach(profile => bindProfileList.Add(profile));
            bindProfileList.Add(-1);
            RaisePropertyChanged(() => BindProfileList);

            // Looks up the selected profile by reference. If the list no longer holds that same
            // instance, IndexOf gives -1, which sets CurrentProfile to null and, through its
            // setter, clears the form's fields unless the form's error is ProfileRemoved.
            ProfileSelectedIndex = ProfileList.IndexOf(CurrentProfile);

            RefreshRoutesOrFieldsModel(RoutesOrFieldsModel);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Validates the view when one is registered, and always validates the fields and routes
        /// editors, so it is meaningful only after EnterEditMode has created them. Evaluation stops
        /// at the first failure.
        /// </summary>
        public bool IsValid()
        {
            // Don't let save template if any validation fails
            if ((validatableView != null && !validatableView.IsValid())
                || !editTemplateFieldsModel.IsValid() || !editTemplateRoutesModel.IsValid())
            {
                return false;
            }
            return true;
        }

        #endregion

        #region Private Methods

        private void EnterEditMode()
        {
            try
            {
                // All three editors share the same CurrentForm, and the fields editor also shares
                // FieldList and the previewer, so edits made in the editors land directly on those
                // objects.
                editTemplateFieldsModel = new EditTemplateFieldsModel(dataService, PreviewerModel, CurrentForm, FieldList, CurrentProfile)
                    {
                        Caption = Resources.EditTemplate_SubMenu_Caption_Fields
                    };
                editTemplateRoutesModel = new EditTemplateRoutesModel(dataService, CurrentForm)
                {
                    Caption = Resources.EditTemplate_SubMenu_Caption_AutomatedRouting,
                };
                editTemplateOcrModeModel = new EditTemplateOcrModeModel(CurrentForm)
                    {
                        Caption = Resources.EditTemplate_SubMenu_Caption_OcrMode
                    };
                RoutesAndFieldsModels = new ObservableCollection<MenuItemViewModel>
                    {
                        editTemplateFieldsModel,
                        editTemplateRoutesModel,
                        editTemplateOcrModeModel
                    };
                // Setting RoutesOrFieldsModelIndex to its current value would not update RoutesOrFieldsModel,
                // so set both directly
                routesOrFieldsModelIndex = 0;
                RoutesOrFieldsModel = RoutesAndFieldsModels[0];

                // Runs while ControlMode is still view mode, so any profile change triggered here
                // does not reach the fields editor. When the form's own profile is found, the
                // CurrentProfile setter leaves the fields alone.
                ProfileSelectedIndex = GetSelectedProfileIndex(CurrentForm);
                CurrentForm.NewProfileName = string.Empty;

                CurrentForm.IsEditing = true;
                ControlMode = ControlMode.EditMode;
                // The result is not used here.
                IsValid();
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        private void ExitEditMode()
        {
            try
            {
                // Switches to view mode first, so that later setters that check the mode no longer
                // call into the editors being cleaned up.
                ControlMode = ControlMode.ViewMode;

                // clear all view models
                foreach (var model in RoutesAndFieldsModels)
                {
                    model.Cleanup();
                }
                bindProfileList.Clear();
                bindProfileList = null;
                RoutesAndFieldsModels.Clear();
                RoutesAndFieldsModels = null;
                editModeInitialized = false;
                validatableView = null;
                // Backing fields are reset directly instead of through their setters, which would
                // rewrite the form's fields.
                currentProfile = null;
                profileSelectedIndex = -1;

                CurrentForm.IsEditing = false;
                UpdateFieldList();
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        private void UpdateFieldList()
        {
            try
            {
                // Replaces the FieldList instance rather than refilling it, so views must rebind
                // through the raised FieldList notification. The wrappers are new, with OcrText
                // cleared.
                FieldList = new ObservableCollection<FieldView>(
                    CurrentForm.Fields.Select(f => new FieldView(f) {OcrText = null}));
                RaisePropertyChanged(() => FieldList);

                PreviewerModel.UpdateFields(FieldList);
                // When the form has no fields, CurrentFieldIndex and CurrentField keep their
                // previous values.
                if (FieldList.Count > 0)
                {
                    CurrentFieldIndex = 0;
                }
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        /// <summary>
        /// Looks at names containing "New Form" and parses the text after the last space, counting
        /// unparsable text as 0, then returns one more than the largest number. For example, "New
        /// Form 3" and "New Form 7" give "New Form 8", and an empty list gives "New Form 1".
        /// </summary>
        private string GetNewFormName()
        {
            int max = 0;
            foreach (var item in FormList)
            {
                if (item.Name.Contains("New Form"))
                {
                    int value;
                    int.TryParse(item.Name.Substring(item.Name.LastIndexOf(' ') + 1), out value);
                    if (value > max)
                    {
                        max = value;
                    }
                }
            }

            return string.Format("New Form {0}", ++max);
        }

        /// <summary>
        /// Runs the export on a background task and stores any error; the UI-thread continuation
        /// then closes the dialog and shows either the error or a success note.
        /// </summary>
        private void ExportForms(IEnumerable<Form> forms, string fileName)
        {
            Exception exception = null;

            WaitDialog wait = new WaitDialog(Resources.FormResults_ProcessingWaitMessage);
            wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    ExportManager.Export(forms, fileName);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }).ContinueWith((task) =>
            {
                task.Dispose();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    wait.Close();
                    Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                    if (exception != null)
                    {
                        ExceptionHandlingHelper.LogAndShow(exception);
                    }
                    else
                    {
                        NoteHelper.ShowNote("Export completed successfully.");
                    }
                });
            });
            wait.Show();
        }

        private void ExportForms(IEnumerable<Form> formsToExport)
        {
            var saveFileDialog = new Microsoft.Win32.SaveFileDialog
            {
                DefaultExt = ".json",
                Filter = "JSON Files (*.json) | *.json",
                RestoreDirectory = true
            };

            // Exports only when the user confirms a target file.
            if (saveFileDialog.ShowDialog() == true)
            {
                ExportForms(formsToExport, saveFileDialog.FileName);
            }
        }

        private void ImportForms(string fileName)
        {
            IEnumerable<ImportFormResult> importFormResultList = null;
            Exception exception = null;

            WaitDialog wait = new WaitDialog(Resources.FormResults_ProcessingWaitMessage);
            wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
            // Captured before importing, so the first form is auto-selected only when the list was
            // empty beforehand.
            bool isForms = FormList.Count > 0;
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    importFormResultList = ImportManager.Import(fileName);
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
            }).ContinueWith((task) =>
            {
                task.Dispose();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    if (exception != null)
                    {
                        wait.Close();
                        Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                        ExceptionHandlingHelper.LogAndShow(exception);
                    }
                    else
                    {
                        if (importFormResultList != null)
                        {
                            try
                            {
                                foreach (var form in importFormResultList.Select(fr => fr.Form))
                                {
                                    // Each imported form is renamed to avoid clashes with names
                                    // already in the list, including forms added earlier in this
                                    // same loop.
                                    form.Name = GetUniqueTemplateName(form.Name);
                                    dataService.SaveForm(form);
                                    try
                                    {
                                        // A failure to look up one form's profile is shown and the
                                        // import goes on; the profile is added to ProfileList only
                                        // when no entry has both the same ID and the same name.
                                        var curProfile = dataService.GetProfileById(form.ProfileId.GetValueOrDefault());
                                        if (curProfile != null && !ProfileList.Any(item => item.Id == curProfile.ProfileID && item.Name == curProfile.DisplayName))
                                        {
                                            ProfileList.Add(new ProfileView(curProfile));
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionHandlingHelper.LogAndShow(ex);
                                    }
                                    FormList.Add(new FormView(form, ProfileList));
                                }

                                if (!isForms)
                                {
                                    SelectedIndex = 0;
                                }
                            }
                            catch (Exception ex)
                            {
                                ExceptionHandlingHelper.LogAndShow(ex);
                                return;
                            }
                            finally
                            {
                                wait.Close();
                                Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                            }

                            // Forms come back with their per-form exceptions, and every form that
                            // has any is named in one warning.
                            var importWithErrors = importFormResultList.Where(fr => fr.Exceptions.Any());
                            if (importWithErrors.Any())
                            {
                                MessageBox.Show(
                                    string.Format("Errors occurred during the Import of following forms: {0}.\nPlease check Automated Routing.",
                                    string.Join(", ", importWithErrors.Select(ef => ef.Form.Name).ToArray())),
                                    "Import",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Warning);
                            }
                            else
                            {
                                NoteHelper.ShowNote("Import completed successfully.");
                            }
                        }
                        else
                        {
                            wait.Close();
                            Messenger.Default.Send(new DialogActivity(GetType().Name, false));

                            NoteHelper.ShowNote("Nothing was imported.");
                        }
                    }
                });
            });
            wait.Show();
        }

        /// <summary>
        /// Appends a counter to the original name until no form uses it. For example, with
        /// "Invoice" and "Invoice(1)" taken, the result is "Invoice(2)".
        /// </summary>
        private string GetUniqueTemplateName(string name)
        {
            var templateName = name;
            var index = 1;
            while (FormList.Any(f => f.Name == templateName))
            {
                templateName = string.Format("{0}({1})", name, index);
                index++;
            }
            return templateName;
        }

        private void SetCurrentFormProfile(ProfileView profile)
        {
            // A form whose profile was removed keeps its fields when no profile is chosen, so that
            // error state is not overwritten.
            if (profile == null && CurrentForm.FormError == FormError.ProfileRemoved) 
            {
                return;
            }
            // Routing links to the current fields are removed before those fields are cleared.
            RemoveConnectedAutomatedRoutingFields();

            CurrentForm.Fields.Clear();
            if (profile == null)
            {
                // -1 marks the form as having no profile.
                CurrentForm.ProfileLongId = -1;
                return;
            }

            // One new field is created per profile attribute, with Id 0 and ProfileItemId set to
            // the profile, so SaveFormInternal will add them when the form is saved.
            foreach (var attribute in profile.Profile.Attributes)
            {
                var field = new Field();
                field.Name = attribute.DisplayName;
                field.ProfileItemId = (int)profile.Profile.ProfileID;

                CurrentForm.Fields.Add(field);
            }
            CurrentForm.ProfileLongId = profile.Profile.ProfileID;
            RefreshRoutesOrFieldsModel(RoutesOrFieldsModel);
        }

        private void RemoveConnectedAutomatedRoutingFields()
        {
            if (editTemplateRoutesModel == null)
            {
                return;
            }

            // Unlinks the fields that each route folder in the routes editor refers to.
            foreach (var editor in editTemplateRoutesModel.RouteFolders)
            {
                var route = editor.RouteView;
                editTemplateRoutesModel.RemoveConnectedRouteFields(route);
            }
        }

        /// <summary>
        /// Returns -1 when the form has no profile ID or when no profile in ProfileList has that
        /// ID; otherwise returns the profile's position.
        /// </summary>
        private int GetSelectedProfileIndex(FormView form)
        {
            if (!form.ProfileLongId.HasValue)
            {
                return -1;
            }
            var selectedProfile = ProfileList.FirstOrDefault(item => item.Id == form.ProfileLongId);
            if (selectedProfile == null)
            {
                return -1;
            }
            return ProfileList.IndexOf(selectedProfile);
        }

        private void ClearCurrentTemplateData()
        {
            // CurrentForm is cleared first so that the SelectedIndex setter does not return early
            // on an unchanged index.
            CurrentForm = null;
            SelectedIndex = -1;
            FieldList.Clear();
            CurrentField = null;
            // The CurrentFieldIndex setter ignores negative values, so this leaves the stored
            // index unchanged.
            CurrentFieldIndex = -1;
            PreviewerModel.CloseImage();
        }

        /// <summary>
        /// Only the automated-routing editor reacts; any other model, or null, is ignored.
        /// </summary>
        private void RefreshRoutesOrFieldsModel(ViewModelBase routesOrFieldsModel)
        {
            if (routesOrFieldsModel is EditTemplateRoutesModel)
            {
                (routesOrFieldsModel as EditTemplateRoutesModel).RefreshRoutesAfterProfilesRefreshed();
            }
        }

        /// <summary>
        /// In this method, a different profile rewrites the form's fields, the same profile only
        /// rebuilds FieldList, and null simply empties FieldList.
        /// </summary>
        private void ProfileChanged(ProfileView currentProfile)
        {
            try
            {
                if (currentProfile == null)
                {
                    FieldList.Clear();
                }
                else
                {
                    if (currentProfile.Id != CurrentForm.ProfileId)
                    {
                        SetCurrentFormProfile(currentProfile);
                    }
                    UpdateFieldList();
                }

                if (FieldList.Count > 0)
                {
                    CurrentFieldIndex = 0;
                }

                if (ControlMode == ControlMode.EditMode)
                {
                    if (currentProfile.Id != CurrentForm.ProfileId)
                    {
                        editTemplateFieldsModel.ProfileChanged(FieldList, CurrentProfile);
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        private void RefreshProfileFields(FormView formToEdit)
        {
            try
            {
                if (!formToEdit.ProfileLongId.HasValue)
                {
                    return;
                }

                // The profile is reloaded from storage, and its ProfileList entry is replaced with
                // a fresh wrapper. The backing field is set directly, bypassing the CurrentProfile
                // setter and its field rewrite.
                var profile = dataService.GetProfileById(formToEdit.ProfileLongId.Value);
                var correspondingItem = ProfileList.Where(item => item.Profile.ProfileID == formToEdit.ProfileLongId.Value).FirstOrDefault();
                if (correspondingItem != null && profile != null)
                {
                    var index = ProfileList.IndexOf(correspondingItem);
                    correspondingItem = new ProfileView(profile);
                    if (index >= 0)
                    {
                        ProfileList[index] = correspondingItem;
                        currentProfile =correspondingItem;
                    }
                }

                // Adds only the attributes that have no field of the same name; existing fields
                // stay as they are. For example, with attributes A, B and C and fields A and B, a
                // field C is added and linked to the profile.
                foreach (var attr in correspondingItem.Profile.Attributes)
                {
                    var formField = formToEdit.Fields.Where(f => f.Name == attr.DisplayName).FirstOrDefault();
                    if (formField == null)
                    {
                        formField = new Field();
                        formField.Name = attr.DisplayName;
                        formField.ProfileItemId = (int)correspondingItem.Profile.ProfileID;
                        formToEdit.Fields.Add(formField);
                    }
                }
                dataService.UpdateForm(formToEdit.Form);
                UpdateFieldList();
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        private bool IsFormChanged(FormView formToEdit)
        {
            // The data service's own change check comes first; the template file name is compared
            // only when it finds no change.
            if (dataService.IsFormChanged(formToEdit.Form))
            {
                return true;
            }

            var dbForm = dataService.GetForm(formToEdit.Form.Id);
            // Only the file name is compared. For example, a display name ending in "inv.png"
            // counts as changed unless a stored image is named "inv.png".
            string templateName = Path.GetFileName(CurrentForm.TemplateFileDisplayName);
            if (!dbForm.TemplateImages.Any(img => img.ImageName == templateName))
            {
                return true; // since template path is incorrect
            }
            return false;
        }

        private void DisplayForm()
        {
            try
            {
                // The form is stored before it is shown, so cancelling its first edit must delete
                // it again, as CancelEditInternal does for newly created forms.
                FormView newForm = new FormView(dataService.AddForm(GetNewFormName()), ProfileList);
                FormList.Add(newForm);
                SelectedIndex = FormList.IndexOf(newForm);
                // Covers the case where the SelectedIndex setter returned early because the index
                // was unchanged while a form was current.
                CurrentForm = FormList[SelectedIndex];
                EnterEditMode();
            }
            catch (Exception exception)
            {
                ExceptionHandlingHelper.LogAndShow(exception);
            }
        }

        #endregion

        public override void Cleanup()
        {
            try
            {
                // Unregisters first, so no refresh message can reach this view model while it is
                // being torn down.
                Messenger.Default.Unregister<RefreshReceived>(this, RefreshProfiles);
                if (RoutesAndFieldsModels != null)
                {
                    foreach (var model in RoutesAndFieldsModels)
                    {
                        model.Cleanup();
                    }
                }
                PreviewerModel.Cleanup();

                base.Cleanup();
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex);
            }
            finally
            {
                // Disposal runs in the finally block, so the previewer is released even when an
                // earlier cleanup step throws.
                PreviewerModel.Dispose();
            }
        }
    }
}
