/*
 * Wraps one Field entity for data binding. Most setters write straight through to the Field and
 * raise PropertyChanged for the property and for the derived properties that depend on it, such as
 * the draw/clear icon after the zone changes. Assigning a RectangleTool as Zone copies its
 * bounding rectangle into the Field's X, Y, Width and Height, and clearing it nulls them. Changing
 * Type calls CorrectFieldName, which swaps the name to PageNumber and back. That swap relies on
 * the FieldName setter to remember the name it replaced.
 */
namespace ZonalOCR.Models
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using Drarivan.NotateXpressSdk;
    using DrarivanOCR;
    using BarcodeReader;
    using GalaSoft.MvvmLight.Messaging;
    using global::DataAccess.EntityModel;
    using ZonalOCR.Constants;

    public class FieldView : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The wrapped entity. Nearly every property reads and writes it directly, so it must be
        /// non-null before any member is used.
        /// </summary>
        public Field Field { get; set; }
        /// <summary>
        /// The name forced onto a field whose Type is PageNumber. The FieldName setter and
        /// CorrectFieldName both compare against it.
        /// </summary>
        private const string PageNumberFieldName = "PageNumber";
        /// <summary>
        /// The name held before the field was renamed to PageNumber, restored when the type changes
        /// away again. It stays empty until such a rename happens.
        /// </summary>
        private string previousFieldName = string.Empty;
        private FieldRecognitionResult _recognitionResult;
        private bool _isSelected = false;
        private bool _isRecognized = false;

        public FieldView(Field field)
        {
            Field = field;
            // Each instance gets a fresh GUID string that is not taken from the Field, so two
            // views over the same Field get different values.
            ZoneGuid = Guid.NewGuid().ToString();
        }

        public int Id
        {
            get { return Field.Id; }
            set { Field.Id = value; }
        }
        public string FieldName
        {
            get { return Field.Name; }
            set
            {
                // Save the current name before it is overwritten, so CorrectFieldName can restore
                // it later. This happens on any assignment of this value, not only those made by
                // CorrectFieldName.
                if (value == PageNumberFieldName)
                {
                    previousFieldName = FieldName;   
                }
                Field.Name = value;
                NotifyPropertyChanged("FieldName");
                // Keep the on-image text label showing the new name when a label is attached.
                if (ZoneDescription != null)
                {
                    ZoneDescription.Text = value;
                }
            }
        }
        public int PageNumber
        {
            get { return Field.PageNumber; }
            set { Field.PageNumber = value; }
        }
        public string OcrText
        {
            get { return Field.OcrText; }
            set
            {
                Field.OcrText = value;
                NotifyPropertyChanged("OcrText");
                // OcrTextFieldVisible and IsShownAsRecognized both read OcrText, so bindings to
                // them are refreshed here too.
                NotifyPropertyChanged("OcrTextFieldVisible");
                NotifyPropertyChanged("IsShownAsRecognized");
            }
        }
        /// <summary>
        /// Setting this raises no notification, so IsShownAsRecognized is re-read only on a later
        /// OcrText or IsRecognized change.
        /// </summary>
        public FieldRecognitionResult RecognitionResult
        {
            get { return _recognitionResult; }
            set { _recognitionResult = value; }
        }
        public bool IsShownAsRecognized
        {
            // Until a result has been assigned, only IsRecognized decides. Text that differs from the
            // raw OCR result counts as recognized, for example after a manual edit.
            get { return IsRecognized || (RecognitionResult != null && RecognitionResult.ocrResult != OcrText); }
        }
        
        /// <summary>
        /// ZoneSelected, HasZone and DoesNotHaveZone all test the same _zone reference.
        /// </summary>
        public bool ZoneSelected { get { return Zone != null; } }
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
        public bool IsRecognized
        {
            get { return _isRecognized; }
            set
            {
                _isRecognized = value;
                NotifyPropertyChanged("IsRecognized");
                NotifyPropertyChanged("IsShownAsRecognized");
            }
        }
        
        public bool OcrTextFieldVisible { get { return Field.OcrText != null; } }
        /// <summary>
        /// Resource path of the button image: paint when no zone is drawn, sweep when one exists.
        /// The Zone setter raises the notification for it.
        /// </summary>
        public string DrawClearIcon
        {
            get
            {
                 return this._zone == null ? "/ZonalOCR;component/Resources/paint.png" : "/ZonalOCR;component/Resources/sweep.png" ;
            } 
        }
        public string DrawClearToolTip
        {
            get
            {
                return this._zone == null ? "Draw Field" : "Clear Field";
            }
        }
        RectangleTool _zone;
        public RectangleTool Zone
        {
            get { return this._zone; }
            set
            {
                this._zone = value;
                // Mirror the drawn rectangle into the Field so its coordinates are stored with it.
                // The numbers are read at the moment of assignment, so Zone must be set again for
                // later changes to reach the Field.
                if (this._zone != null)
                {
                    Field.X = this._zone.BoundingRectangle.X;
                    Field.Y = this._zone.BoundingRectangle.Y;
                    Field.Width = this._zone.BoundingRectangle.Width;
                    Field.Height = this._zone.BoundingRectangle.Height;
                }
                else
                {
                    // Null coordinates mark the field as having no zone, and FieldColorInList then
                    // shows it in red.
                    Field.X = null;
                    Field.Y = null;
                    Field.Width = null;
                    Field.Height = null;
                }
                // Each of these properties derives from _zone or from the Field's size, so all of
                // them are refreshed together.
                NotifyPropertyChanged("ZoneSelected");
                NotifyPropertyChanged("DrawClearIcon");
                NotifyPropertyChanged("DrawClearToolTip");
                NotifyPropertyChanged("FieldColorInList");
                NotifyPropertyChanged("DoesNotHaveZone");
            }
        }
        TextTool _zoneDescription;
        public TextTool ZoneDescription
        {
            get { return this._zoneDescription; }
            set
            {
                this._zoneDescription = value;
                NotifyPropertyChanged("ZoneDescription");
            }
        }
        public string ZoneGuid { get; set; }
        public bool HasZone()
        {
            return Zone != null;
        }
        public bool DoesNotHaveZone { get { return !HasZone(); } }
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public Brush FieldColorInList
        {
            get
            {
                // Red flags a field with no stored size, for example after its zone is cleared. A
                // field with both Width and Height set is black.
                return Field.Height == null || Field.Width == null ? Brushes.Red : Brushes.Black;
            }
        }


        public FieldCharacterSet CharacterSet
        {
            // Field stores these settings as plain ints. The casts here and in the setters convert
            // without checking that the value is a defined enum member.
            get { return (FieldCharacterSet)Field.CharacterSet;}
            set
            {
                Field.CharacterSet = (int)value;
                NotifyPropertyChanged("CharacterSet");
            }
        }
        
        public FieldLanguage Language
        {
            get { return (FieldLanguage)Field.Language; }
            set
            {
                Field.Language = (int) value;
                NotifyPropertyChanged("Language");
            }
        }
        
        public FieldType Type
        {
            get { return (FieldType)Field.FieldType; }
            set
            {
                Field.FieldType = (int) value;
                NotifyPropertyChanged("Type");
                // The rename follows the stored type change and may raise FieldName notifications
                // in turn.
                CorrectFieldName(value);
            }
        }
        
        /// <summary>
        /// FieldType and BarcodeType both read and write Field.Type, so setting one changes what
        /// the other reports.
        /// </summary>
        public FieldTextType FieldType
        {
            get { return (FieldTextType)Field.Type; }
            set
            {
                Field.Type = (int) value;
                NotifyPropertyChanged("FieldType");
            }
        }
        
        public BarcodeType BarcodeType
        {
            get { return (BarcodeType)Field.Type; }
            set
            {
                Field.Type = (int) value;
                NotifyPropertyChanged("BarcodeType");
            }
        }
        public bool IsTemplateDropOut
        {
            get { return Field.IsTemplateDropOut; }
            set
            {
                Field.IsTemplateDropOut = value;
                NotifyPropertyChanged("IsTemplateDropOut");
            }
        }

        private bool hasError;
        public bool HasError 
        {
            get { return hasError;}
            set
            {
                hasError = value;
                NotifyPropertyChanged("HasError");
            }
        }

        /// <summary>
        /// Keeps the name in step with the type. Switching to PageNumber renames the field, and
        /// switching away restores the saved name only while the name is still PageNumber, so a
        /// name edited in between is left alone.
        /// </summary>
        private void CorrectFieldName(ZonalOCR.Constants.FieldType type)
        {
            if (type == ZonalOCR.Constants.FieldType.PageNumber)
            {
                // This goes through the FieldName setter, which saves the old name and updates the
                // zone label.
                FieldName = FieldView.PageNumberFieldName;
            }
            else
            {
                if (this.FieldName == FieldView.PageNumberFieldName)
                {
                    this.FieldName = previousFieldName;
                    // A field loaded already named PageNumber and then switched to another type
                    // has no saved name, so the restored name is empty. In that case this view is
                    // sent through the MVVM Light default messenger to recipients registered for
                    // FieldView messages.
                    if (string.IsNullOrEmpty(FieldName))
                    {
                        Messenger.Default.Send(this);
                    }
                }
            }
        }
    }
}
