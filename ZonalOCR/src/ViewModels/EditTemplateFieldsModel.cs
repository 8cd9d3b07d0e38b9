/*
 * Lets a user edit a form template's fields by drawing, redrawing, moving, clearing and deleting
 * rectangular zones on a previewer. It keeps three things in step: the FieldView list, the form's
 * Field entities and the data service. The constructor puts the previewer in edit mode and hooks
 * its four annotation events, and Cleanup reverses that. Previewer events drive selection through
 * CurrentFieldIndex, which sets CurrentField, and CurrentField asks the previewer to select that
 * field's zone. A field is required when its name matches the display name of a required profile
 * attribute, and IsValid flags each required field that has no zone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Drarivan.NotateXpressSdk;
using DataAccess.EntityModel;
using weldeRel.Data.Profiling;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Extensions;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    public class EditTemplateFieldsModel : MenuItemViewModel
    {
        private IDataService dataService;
        private FormView currentForm;
        private ProfileView profile;

        /// <summary>
        /// Only the first view passed to InitEditMode is kept; later calls are ignored.
        /// </summary>
        private bool editModeInitialized;
        private IValidatableView validatableView;
        private int currentFieldIndex;
        private FieldView currentField;

        public ICommand AddField { get; set; }
        public ICommand DeleteField { get; set; }
        public ICommand ClearField { get; set; }
        public ICommand DrawField { get; set; }

        public ICommand InitEditMode { get; set; }
        public ICommand CheckSelectedField { get; set; }

        public EditTemplateFieldsModel(IDataService dataService,
                                       TemplatePreviewerModel previewer,
                                       FormView currentForm,
                                       ObservableCollection<FieldView> fieldList,
                                       ProfileView profile)
        {
            this.dataService = dataService;
            PreviewerModel = previewer;
            this.currentForm = currentForm;
            this.profile = profile;
            FieldList = fieldList;

            InitEditPreviewerMode();

            AddField = new RelayCommand(AddFieldCommand);
            DeleteField = new RelayCommand<FieldView>(DeleteFieldCommand);
            ClearField = new RelayCommand<FieldView>(ClearFieldCommand);
            DrawField = new RelayCommand<FieldView>(DrawFieldCommand);

            InitEditMode = new RelayCommand<IValidatableView>(InitEditModeCommand);
            CheckSelectedField = new RelayCommand<object>(CheckSelectedFieldCommand, CanCheckSelectedFieldCommand);

            // Any FieldView sent through the default messenger is renamed to the next free "New
            // Field n" name, computed from the current list.
            Messenger.Default.Register<FieldView>(this, message => message.FieldName = GetNewFieldName());
        }

        public TemplatePreviewerModel PreviewerModel { get; set; }

        public ObservableCollection<FieldView> FieldList { get; set; }

        public int CurrentFieldIndex
        {
            get => currentFieldIndex;
            set
            {
                // IndexOf gives -1 for a field not in the list, and that value is dropped here, so
                // the selection stays unchanged. With an empty list the index is stored but no
                // field is selected.
                if (value < 0)
                    return;
                currentFieldIndex = value;
                RaisePropertyChanged(() => CurrentFieldIndex);
                if (FieldList.Count > 0)
                    CurrentField = FieldList[currentFieldIndex];
            }
        }

        public FieldView CurrentField
        {
            get => currentField;
            set
            {
                // Returning early means the previewer is not asked to reselect the zone that is
                // already selected.
                if (currentField == value)
                {
                    return;
                }

                currentField = value;
                // The broadcast flag also sends a property-changed message through the messenger,
                // with null passed as the old value.
                RaisePropertyChanged(() => CurrentField, null, value, true);
                if (PreviewerModel != null && CurrentField != null)
                {
                    PreviewerModel.SelectPreviewerZone(currentField);
                }
            }
        }

        private void AddFieldCommand()
        {
            try
            {
                ShowDrawFieldNotification();
                // FieldList does not grow here; AddNewField does that when the previewer raises
                // AnnotationCreated with the new-field flag set.
                PreviewerModel.AddNewField();
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex, true);
            }
        }

        private void DeleteFieldCommand(FieldView field)
        {
            try
            {
                // A required field cannot be removed, so the check comes before the confirmation
                // dialog.
                if (IsFieldRequired(field))
                {
                    NoteHelper.ShowNote(Resources.ValidationDeleteRequiredFieldMessage);
                    return;
                }

                var dialog = new ConfirmationDialog(Resources.EditTemplate_RemoveField,
                    string.Format(Resources.EditTemplate_RemoveFieldConfirmation, field.FieldName));
                if (dialog.ShowDialog().GetValueOrDefault())
                {
                    // The zone is removed from the previewer first, then the entity from the store
                    // and from the form, and only after that from the visible list.
                    PreviewerModel.DeleteZone(field);
                    dataService.DeleteField(field.Field);
                    currentForm.Fields.Remove(field.Field);
                    // The field to select is picked on the old list and its index is taken after
                    // removal: when the deleted field was selected, the next field is selected, or
                    // the first when the deleted one was last. Otherwise the selection is kept.
                    // With only one field left, the selection is not changed.
                    var nextField = field == CurrentField && FieldList.Count - 1 > 0 ? FieldList[(FieldList.IndexOf(field) + 1) % FieldList.Count] : CurrentField;

                    // Example: for the list [A, B, C] with C selected, deleting C picks index
                    // (2+1)%3 = 0, which is A, and A keeps index 0 after the removal.
                    FieldList.Remove(field);
                    if (FieldList.Count > 0)
                        CurrentFieldIndex = FieldList.IndexOf(nextField);

                    // Asks the routes model to refresh, since its data depends on the set of
                    // fields.
                    Messenger.Default.Send(new RefreshReceived {Sender = this.GetType(), Receiver = typeof(EditTemplateRoutesModel)});
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex, true);
            }
        }

        private void ClearFieldCommand(FieldView field)
        {
            try
            {
                // Clearing removes only the zone; the field itself and its entity stay.
                PreviewerModel.DeleteZone(field);
                RaisePropertyChanged(() => CurrentField);

                // A required field with no zone is an error, so it is flagged again at once.
                field.HasError = IsFieldRequired(field);
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex, true);
            }
        }

        private void DrawFieldCommand(FieldView field)
        {
            try
            {
                ShowDrawFieldNotification();

                // The error flag is cleared before any zone is actually drawn.
                PreviewerModel.DrawZone(field);
                RaisePropertyChanged(() => CurrentField);

                field.HasError = false;
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex, true);
            }
        }

        private void InitEditModeCommand(IValidatableView view)
        {
            if (!editModeInitialized)
            {
                editModeInitialized = true;
                validatableView = view;
            }
        }

        private void ZoneAdded(RectangleTool zone, bool isNewField)
        {
            // When the flag is false the zone is a redraw for the selected field, so CurrentField
            // must be set. Its page becomes the previewer's current page.
            if (isNewField)
            {
                AddNewField(zone);
            }
            else
            {
                CurrentField.Zone = zone;
                CurrentField.PageNumber = PreviewerModel.CurrentPageIndex;
                PreviewerModel.CreateZoneText(CurrentField);
            }
        }

        private void ZoneSelected(RectangleTool zone)
        {
            // Zones are matched by reference; a zone that belongs to no field leaves the selection
            // unchanged.
            var selectedObject = FieldList.FirstOrDefault(f => ReferenceEquals(f.Zone, zone));
            if (selectedObject != null)
            {
                CurrentFieldIndex = FieldList.IndexOf(selectedObject);
            }
        }

        private void ZoneDeleted(string zoneGuid)
        {
            // Deleted zones are matched by the guid string stored in each FieldView. The field
            // stays in the list without a zone.
            var selectedField = FieldList.FirstOrDefault(f => f.ZoneGuid == zoneGuid);
            if (selectedField != null)
            {
                selectedField.Zone = null;
            }
        }

        private void ZoneMoved(RectangleTool zone)
        {
            // The moved zone is always assigned to the current field, whichever field it came
            // from.
            CurrentField.Zone = zone;
        }

        public void ProfileChanged(ObservableCollection<FieldView> fields, ProfileView profile)
        {
            FieldList = fields;
            this.profile = profile;
            PreviewerModel.UpdateFields(FieldList);
            // Selects the first field, then recomputes the HasError flags; the result of IsValid
            // is not used here.
            CurrentFieldIndex = 0;
            IsValid();

            RaisePropertyChanged(() => FieldList);
        }

        public void InitEditPreviewerMode()
        {
            // Runs from the constructor. Each further call subscribes the handlers again, so each
            // previewer event would then be handled once more per call.
            PreviewerModel.ControlMode = ControlMode.EditMode;
            PreviewerModel.AnnotationCreated += ZoneAdded;
            PreviewerModel.AnnotationMoved += ZoneMoved;
            PreviewerModel.AnnotationSelected += ZoneSelected;
            PreviewerModel.AnnotationDeleted += ZoneDeleted;

            PreviewerModel.UpdateFields(FieldList);
            if (FieldList != null && FieldList.Count > 0)
                CurrentField = FieldList[0];
        }

        public void ReturnToViewPreviewerMode()
        {
            // Unlike InitEditPreviewerMode, this assumes FieldList is not null.
            PreviewerModel.ControlMode = ControlMode.ViewMode;
            PreviewerModel.AnnotationCreated -= ZoneAdded;
            PreviewerModel.AnnotationMoved -= ZoneMoved;
            PreviewerModel.AnnotationSelected -= ZoneSelected;
            PreviewerModel.AnnotationDeleted -= ZoneDeleted;

            PreviewerModel.UpdateFields(FieldList);
            if (FieldList.Count > 0)
                CurrentField = FieldList[0];
        }

        public void CheckSelectedFieldCommand(object fieldObj)
        {
            if (!(fieldObj is FieldView field))
                return;

            if (validatableView != null && !validatableView.IsValid())
            {
                // Raising the index unchanged makes the bound selector snap back to the current
                // field instead of the one the user clicked.
                RaisePropertyChanged(() => CurrentFieldIndex);
                NoteHelper.ShowNote(Resources.ValidationFieldErrorMessage);
                return;
            }

            CurrentFieldIndex = FieldList.IndexOf(field);
        }

        public bool CanCheckSelectedFieldCommand(object fieldObj)
        {
            return fieldObj is FieldView;
        }

        public bool IsValid()
        {
            // With no profile there are no required fields, and the validatable view is not
            // consulted.
            if (profile == null)
                return true;

            IEnumerable<AldenoAttribute> requiredAttributes = profile.Profile.Attributes.Where(attr => attr.Required);
            foreach (var field in FieldList)
            {
                var isContainsField = requiredAttributes.Any(attr => attr.DisplayName == field.FieldName);
                // Example: with a required attribute "Total", a field named "Total" that has no
                // zone gets HasError set, so IsValid returns false.
                field.HasError = isContainsField && !field.HasZone();
            }

            // This is also false until InitEditMode has supplied a view.
            return !(FieldList.Any(field => field.HasError)) && validatableView != null && validatableView.IsValid();
        }

        private bool IsFieldRequired(FieldView field)
        {
            if (profile == null || profile.Profile == null || profile.Profile.Attributes == null)
                return false;

            return profile.Profile.Attributes.Where(attr => attr.Required).Any(attr => attr.DisplayName == field.FieldName);
        }

        private void AddNewField(RectangleTool zone)
        {
            // The entity is inserted first so the FieldView wraps a stored Field.
            var newField = new Field {Name = GetNewFieldName(), FormId = currentForm.Form.Id, PageNumber = PreviewerModel.CurrentPageIndex};
            dataService.InsertField(newField);
            currentForm.Fields.Add(newField);

            var newFieldView = new FieldView(newField) {Zone = zone};
            FieldList.Add(newFieldView);
            CurrentFieldIndex = FieldList.IndexOf(newFieldView);
            // Tags the drawn zone with the view's guid; ZoneDeleted matches on this value.
            zone.UserString = newFieldView.ZoneGuid;
            PreviewerModel.CreateZoneText(newFieldView);
        }

        private void ShowDrawFieldNotification()
        {
            NoteHelper.ShowNote(Resources.Templates_DrawFieldNotification);
        }

        private string GetNewFieldName()
        {
            var maxFieldIndex = 0;

            foreach (var field in FieldList)
            {
                // Example: "New Field 2" and "New Field 7" give 8. A name whose last word is not a
                // number parses to 0 and adds nothing, and an empty list gives "New Field 1".
                if (field.FieldName.Contains("New Field"))
                {
                    int.TryParse(field.FieldName.Substring(field.FieldName.LastIndexOf(' ') + 1), out int value);
                    if (value > maxFieldIndex)
                    {
                        maxFieldIndex = value;
                    }
                }
            }

            return $"New Field {++maxFieldIndex}";
        }

        public override void Cleanup()
        {
            // Switches the previewer back to view mode and detaches the four annotation handlers
            // before the messenger registration is dropped.
            ReturnToViewPreviewerMode();
            Messenger.Default.Unregister<FieldView>(this, message => message.FieldName = GetNewFieldName());
            base.Cleanup();
        }
    }
}
