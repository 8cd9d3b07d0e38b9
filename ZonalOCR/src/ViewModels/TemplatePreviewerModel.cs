using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Drarivan.NotateXpressSdk;
using ZonalOCR.Constants;
using ZonalOCR.Helpers;
using ZonalOCR.Models;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// The previewer of the templates page: shows a template's image with its field zones, locked in
    /// view mode and editable (draw, move, delete) in edit mode.
    /// </summary>
    public class TemplatePreviewerModel : PreviewerModel
    {
        private ObservableCollection<FieldView> fields;
        private bool isDrawingNewField;

        public TemplatePreviewerModel(ImagePreviewer imagePreviewer, ControlMode controlMode)
            : base(imagePreviewer)
        {
            ControlMode = controlMode;
            imagePreviewer.AnnotationCreated += ZoneCreated;
            imagePreviewer.AnnotationMoved += ZoneMoved;
            imagePreviewer.AnnotationSelected += ZoneSelected;
            imagePreviewer.AnnotationDeleted += ZoneDeleted;
        }

        /// <summary>
        /// A zone drawn on the image; the flag is true when it was drawn for a new field (AddNewField)
        /// and false when it redraws an existing field (DrawZone).
        /// </summary>
        public event Action<RectangleTool, bool> AnnotationCreated;

        public event Action<RectangleTool> AnnotationMoved;

        public event Action<RectangleTool> AnnotationSelected;

        /// <summary>
        /// A zone deleted on the image, with its ZoneGuid.
        /// </summary>
        public event Action<string> AnnotationDeleted;

        public ControlMode ControlMode { get; set; }

        public int CurrentPageIndex
        {
            get { return imagePreviewer.CurrentPageIndex; }
        }

        /// <summary>
        /// Loads the template image: the newly chosen file when there is one, else the stored image.
        /// False when there is nothing to show or it can't be opened.
        /// </summary>
        public bool ShowFormTemplate(FormView form)
        {
            fields = null;
            if (form == null)
            {
                LoadFile((string)null);
                return false;
            }

            if (!string.IsNullOrEmpty(form.TemplateFilePath) && File.Exists(form.TemplateFilePath))
            {
                LoadFile(form.TemplateFilePath);
                return imagePreviewer.HasImageLoaded;
            }

            var templateImage = form.Form.TemplateImages.FirstOrDefault();
            if (templateImage == null || templateImage.Image == null)
            {
                LoadFile((string)null);
                return false;
            }

            imagePreviewer.ClearAllZones();
            imagePreviewer.ResetPagesLimit();
            imagePreviewer.CloseImage();
            imagePreviewer.LoadedFilePath = null;
            if (!imagePreviewer.LoadFile(templateImage.Image, templateImage.ImageExtension))
            {
                return false;
            }

            PagesCount = imagePreviewer.PageCount;
            CurrentPageNumber = 1;
            return true;
        }

        /// <summary>
        /// Shows the zones of the fields on the current page.
        /// </summary>
        public void UpdateFields(ObservableCollection<FieldView> fieldList)
        {
            fields = fieldList;
            imagePreviewer.ClearAllZones();
            AddFieldsToViewer(imagePreviewer.CurrentPageIndex, fields, ControlMode == ControlMode.ViewMode);
        }

        /// <summary>
        /// Turns to the field's page when needed and selects its zone.
        /// </summary>
        public void SelectPreviewerZone(FieldView field)
        {
            if (field == null || field.Zone == null || !imagePreviewer.HasImageLoaded)
            {
                return;
            }

            if (field.PageNumber != imagePreviewer.CurrentPageIndex && field.PageNumber >= 0 && field.PageNumber < imagePreviewer.PageCount)
            {
                imagePreviewer.ShowPage(field.PageNumber);
                CurrentPageNumber = imagePreviewer.CurrentPageIndex + 1;
                UpdateFields(fields);
            }

            imagePreviewer.ClearAllSelections();
            imagePreviewer.SelectZone(field.Zone);
        }

        /// <summary>
        /// Starts drawing a zone for a field that does not exist yet.
        /// </summary>
        public void AddNewField()
        {
            isDrawingNewField = true;
            imagePreviewer.DrawNewZone(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Starts redrawing the zone of an existing field.
        /// </summary>
        public void DrawZone(FieldView field)
        {
            DeleteZone(field);
            isDrawingNewField = false;
            imagePreviewer.DrawNewZone(field.ZoneGuid);
        }

        public void DeleteZone(FieldView field)
        {
            if (field.Zone != null)
            {
                // Removed from code, so not reported as deleted: the previewer would report the
                // zone last selected, which need not be this one.
                imagePreviewer.AnnotationDeleted -= ZoneDeleted;
                imagePreviewer.RemoveZone(field.Zone);
                imagePreviewer.AnnotationDeleted += ZoneDeleted;
            }

            field.Zone = null;
            field.ZoneDescription = null;
        }

        /// <summary>
        /// Labels the field's zone with the field name.
        /// </summary>
        public void CreateZoneText(FieldView field)
        {
            if (field.Zone == null)
            {
                return;
            }

            field.ZoneDescription = imagePreviewer.CreateDescriptionForZone(field.Zone, field.FieldName);
            imagePreviewer.AddZoneDescription(field.ZoneDescription);
        }

        public override void CloseImage()
        {
            fields = null;
            base.CloseImage();
        }

        protected override void PreviousPageCommand()
        {
            base.PreviousPageCommand();
            UpdateFields(fields);
        }

        protected override void NextPageCommand()
        {
            base.NextPageCommand();
            UpdateFields(fields);
        }

        private void ZoneCreated(RectangleTool zone)
        {
            var isNewField = isDrawingNewField;
            isDrawingNewField = false;
            AnnotationCreated?.Invoke(zone, isNewField);
        }

        private void ZoneMoved(RectangleTool zone)
        {
            AnnotationMoved?.Invoke(zone);
        }

        private void ZoneSelected(RectangleTool zone)
        {
            AnnotationSelected?.Invoke(zone);
        }

        private void ZoneDeleted(string zoneGuid)
        {
            AnnotationDeleted?.Invoke(zoneGuid);
        }

        public override void Cleanup()
        {
            imagePreviewer.AnnotationCreated -= ZoneCreated;
            imagePreviewer.AnnotationMoved -= ZoneMoved;
            imagePreviewer.AnnotationSelected -= ZoneSelected;
            imagePreviewer.AnnotationDeleted -= ZoneDeleted;
            base.Cleanup();
        }
    }
}
