/*
 * Wraps a Form entity for data binding: most properties read and write straight through to the
 * Form and raise PropertyChanged, so every edit changes the entity at once. The new profile name,
 * template paths, error, editing, selection and check flags live only in this view and are never
 * written to the Form. The constructor takes the shared profile collection, seeds the display name
 * from the first template image and marks the matching profile as selected. Derived values such as
 * ProfileLongId, IsCorrect and ButtonEditImage are refreshed by their sources' setters.
 * IsTemplateHasFields is refreshed only when a caller runs NotifyFormFieldsChanges after changing
 * Fields.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataAccess.EntityModel;
using ZonalOCR.Constants;

namespace ZonalOCR.Models
{
    /// <summary>
    /// Binding wrapper over a Form entity. It also keeps transient edit state (template paths,
    /// error, editing flag) that is not stored on the Form.
    /// </summary>
    public class FormView : INotifyPropertyChanged
    {
        #region Fields

        string newProfileName;
        string templateFilePath;
        string templateFileDisplayPath;
        string templateFileDisplayName;
        bool isEditing;
        FormError formError;
        /// <summary>
        /// Its setter raises no PropertyChanged, so a bound control does not see a change made from
        /// code until it reads the value again.
        /// </summary>
        bool _isSelected;
        bool isChecked;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// The profiles collection is kept by reference, and the loop below sets IsSelected on its
        /// items, so the caller's ProfileView objects are changed too. form.TemplateImages is read
        /// without a null check.
        /// </summary>
        public FormView(Form form, System.Collections.ObjectModel.ObservableCollection<ProfileView> profiles)
        {
            this.Form = form;
            this.Profiles = profiles;

            // Shows the first template image's name until a new template path is chosen.
            if(form.TemplateImages.Count > 0)
            {
                TemplateFileDisplayName = form.TemplateImages.First().ImageName;
            }

            // Marks only the first profile whose Id equals the form's ProfileId as selected, and
            // leaves the other profiles as they are.
            foreach (var profile in profiles)
            {
                // A form with a null ProfileId equals no profile Id here, so no profile is marked.
                if (profile.Id == form.ProfileId)
                {                    
                    profile.IsSelected = true;
                    break;
                }
            }
            // The list starts empty and nothing in this class fills it.
            NotSavedFolders = new List<Route>();
        }


        #endregion

        #region Properties

        public Form Form { get; set; }

        public string Name
        {
            get { return Form.Name; }
            set
            {
                Form.Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<ProfileView> Profiles
        {
            get;
            set;
        }

        public int? ProfileId
        {
            get { return Form.ProfileId; }
            set
            {
                Form.ProfileId = value;
                NotifyPropertyChanged("ProfileId");
                // ProfileLongId reads the same Form.ProfileId, so listeners bound to either name
                // are told.
                NotifyPropertyChanged("ProfileLongId");
            }
        }

        /// <summary>
        /// A long view of the same int ProfileId, for controls bound to long profile ids. The
        /// setter narrows value to int and keeps null as null.
        /// </summary>
        public long? ProfileLongId
        {
            get
            {
                // Widening int? to long? keeps the value, so 42 reads as 42L and null stays null.
                return (long?)Form.ProfileId;
            }
            set
            {
                Form.ProfileId = (int?)value;
                NotifyPropertyChanged("ProfileId");
                NotifyPropertyChanged("ProfileLongId");
            }
        }

        public string NewProfileName
        {
            get
            {
                return newProfileName;
            }
            set
            {
                newProfileName = value;
                NotifyPropertyChanged("NewProfileName");
            }
        }

        public string TemplateFilePath
        {
            get
            {
                return templateFilePath;
            }
            set
            {
                templateFilePath = value;
                NotifyPropertyChanged("TemplateFilePath");
            }
        }

        public string TemplateFileDisplayPath
        {
            get
            {
                return templateFileDisplayPath;
            }
            set
            {
                templateFileDisplayPath = value;
                NotifyPropertyChanged("TemplateFileDisplayPath");
                // The display name always follows the display path. Its own setter raises no
                // event, so it is raised here.
                TemplateFileDisplayName = System.IO.Path.GetFileName(templateFileDisplayPath);
                NotifyPropertyChanged("TemplateFileDisplayName");
            }
        }

        public string TemplateFileDisplayName
        {
            get
            {
                return templateFileDisplayName;
            }
            set
            {
                // Setting this directly raises no event. Only the TemplateFileDisplayPath setter
                // announces a new name.
                templateFileDisplayName = value;
            }
        }

        public ICollection<Field> Fields
        {
            get
            {
                return Form.Fields;
            }
            // Replacing the collection raises no event. Call NotifyFormFieldsChanges afterwards so
            // IsTemplateHasFields and automated routing stay in step.
            set
            {
                Form.Fields = value;
            }
        }

        public IEnumerable<Field> TextFields
        {
            get
            {
                // Read from the Form on every access, so bindings see new text fields only when
                // they query again.
                return Form.TextFields;
            }
        }

        public bool IsEditing
        {
            get
            {
                return isEditing;
            }
            set
            {
                isEditing = value;
                NotifyPropertyChanged("IsEditing");
                // The button icon switches between save and edit with IsEditing.
                NotifyPropertyChanged("ButtonEditImage");
            }
        }

        public string ButtonEditImage
        {
            get
            {
                // The two strings are pack URIs for image resources inside the ZonalOCR assembly.
                if (isEditing)
                    return "/ZonalOCR;component/Resources/save-BW.png";
                else
                    return "/ZonalOCR;component/Resources/editBlack.png";
            }
        }

        public bool IsActive
        {
            get { return Form.IsActive; }
            set
            {
                Form.IsActive = value;
                NotifyPropertyChanged("IsActive");
            }
        }

        public TemplateOcrMode OcrMode
        {
            get
            {
                // The stored int is cast without a range check, so an int with no matching
                // TemplateOcrMode member still comes back as that number.
                return (TemplateOcrMode)Form.OcrMode;
            }
            set
            {
                Form.OcrMode = (int)value;
                NotifyPropertyChanged("OcrMode");
            }
        }

        public bool ExcludeFirstPage
        {
            get { return Form.ExcludeFirstPage; }
            set

            {
                Form.ExcludeFirstPage = value;
                NotifyPropertyChanged("ExcludeFirstPage");
            }
        }

        public FormError FormError
        {
            get { return formError; }
            set
            {
                formError = value;
                NotifyPropertyChanged("FormError");
                // IsCorrect is true only for FormError.None, so it is refreshed with FormError.
                NotifyPropertyChanged("IsCorrect");
            }
        }

        public bool IsCorrect
        {
            // There is no setter, so this changes only through FormError, whose setter raises
            // IsCorrect.
            get { return formError == FormError.None; }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
            }
        }

        public List<Route> NotSavedFolders { get; set; }
        #endregion
        public bool CheckedAutomatedRouting
        {
            get
            {
                // A null stored value reads as false, but the setter always stores a value, so
                // after one assignment the Form holds true or false.
                return Form.CheckedAutomatedRouting.GetValueOrDefault();
            }
            set
            {
                Form.CheckedAutomatedRouting = value;
                NotifyPropertyChanged("CheckedAutomatedRouting");
            }
        }
        public bool IsTemplateHasFields
        {
            get
            {
                // The count is read on every access. No setter raises an event for it, so
                // NotifyFormFieldsChanges must announce it.
                return Form.Fields.Count > 0;
            }
        }
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                NotifyPropertyChanged("IsChecked");
            }
        }
        private void NotifyPropertyChanged(string propertyName)
        {
            // PropertyChanged is null while nothing is subscribed, so the check avoids calling an
            // empty delegate.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Call this after changing Fields. Automated routing is switched off once the form has no
        /// fields, since routing reads field values.
        /// </summary>
        public void NotifyFormFieldsChanges()
        {
            // The event goes out before the reset. Example: the last field is removed, Count is 0,
            // IsTemplateHasFields is false, and CheckedAutomatedRouting is set to false, which
            // raises its own event. If fields remain, the routing flag is left as it is.
            NotifyPropertyChanged("IsTemplateHasFields");
            if (!this.IsTemplateHasFields)
                this.CheckedAutomatedRouting = false;
        }
    }
}
