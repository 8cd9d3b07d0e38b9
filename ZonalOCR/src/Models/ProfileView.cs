/*
 * Adapts a profile object for binding. Id and Name read and write the wrapped profile's ProfileID
 * and DisplayName directly, while IsSelected is kept here. Only the IsSelected and Name setters
 * raise PropertyChanged; setting Id or replacing Profile raises nothing.
 */
using System.ComponentModel;
using weldeRel.Data.Profiling;

namespace ZonalOCR.Models
{
    /// <summary>
    /// Binding wrapper over an AldenoProfile. The parameterless constructor creates a new empty
    /// profile.
    /// </summary>
    public class ProfileView : INotifyPropertyChanged
    {
        #region Fields
        bool isSelected;
        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Constructors

        public ProfileView()
        {
            this.Profile = new AldenoProfile();
        }

        public ProfileView(AldenoProfile profile)
        {
            this.Profile = profile;
        }

        #endregion

        #region Properties

        public AldenoProfile Profile
        {
            get;
            set;
        }

        public long Id
        {
            get { return Profile.ProfileID; }
            // Writes straight into the profile, without a change notification.
            set { Profile.ProfileID = value; }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public string Name
        {
            get { return Profile.DisplayName; }
            set
            {
                Profile.DisplayName = value;
                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public override bool Equals(object obj)
        {
            // Anything that is not a ProfileView, including null, falls back to object's reference
            // comparison, which gives false for null.
            if (!(obj is ProfileView))
                return base.Equals(obj);

            // Two views over different profile objects are equal when their ProfileIDs match, for
            // example both 5.
            return this.Profile.ProfileID == (obj as ProfileView).Profile.ProfileID;
        }
    }
}
