using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Data;

namespace melvaLia.GUI
{
    /// <summary>
    /// Shows the profile of a document: its name, its profile and the attribute values. The Edit
    /// Profile button raises aldenoCommands.DocEditProfile, which the host window handles.
    /// </summary>
    public partial class UserControlViewDocProfile : UserControl, INotifyPropertyChanged
    {
        private IProfileEditable _profileInfo;

        public UserControlViewDocProfile()
        {
            InitializeComponent();
            // The DataContext is set on the inner panel, so a DataContext the host gives the
            // control stays untouched.
            dpnlContentArea.DataContext = this;
        }

        /// <summary>
        /// The item shown; setting it reloads its profile data and attributes from the server.
        /// </summary>
        public IProfileEditable ProfileInfo
        {
            get
            {
                return _profileInfo;
            }
            set
            {
                if (_profileInfo != null)
                    _profileInfo.AttributesChanged -= ProfileInfo_AttributesChanged;

                _profileInfo = value;

                if (_profileInfo != null)
                {
                    _profileInfo.AttributesChanged += ProfileInfo_AttributesChanged;
                    _profileInfo.LoadProfileData();
                }
                Dispatcher.BeginInvoke(new Action(RefreshAttributes));
                Changed("ProfileInfo");
            }
        }

        /// <summary>
        /// Used where the profile is shown inside another step (workflow processing), which does
        /// its own editing.
        /// </summary>
        public void HideButtons()
        {
            pnlButtons.Visibility = Visibility.Collapsed;
        }

        private void ProfileInfo_AttributesChanged()
        {
            Dispatcher.BeginInvoke(new Action(RefreshAttributes));
        }

        private void RefreshAttributes()
        {
            icAttributes.ItemsSource = null;
            icAttributes.ItemsSource = _profileInfo != null ? _profileInfo.Attributes : null;
            txtPhysicalFileName.Visibility = (_profileInfo != null && _profileInfo.ShowPhysicalFileName) ? Visibility.Visible : Visibility.Collapsed;
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
