/*
 * Shows a warning and asks the current user to confirm it by entering their password. OK hashes
 * the typed password and compares it with the stored hash of the logged-in user, closing with true
 * only on a match and otherwise showing an inline error. Cancel closes with false.
 */
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlRequirePasswordWithWarning.xaml
    /// </summary>
    public partial class UserControlRequirePasswordWithWarning : UserControl, IClosableInPageControl, INotifyPropertyChanged
    {
        public UserControlRequirePasswordWithWarning(string warningMessage, string title)
        {
            InitializeComponent();
            txtWarning.Text = warningMessage;
            Title = title;
        }

        #region Private Methods

        private bool IsInfoValid()
        {
            // Clears any earlier error before the new check.
            SetErrorText(string.Empty);
            // Compares hashes, so the typed password is checked without the stored password being
            // needed.
            if (AldenoUser.Current.PasswordHash != weldeRel.Cryptography.PasswordHasher.ComputePasswordHash(pwdPassword.Password))
            {
                SetErrorText(StringExt.GetStringFromResource("UserControlRequirePasswordWithWarningInvalidPassword"));
                return false;
            }
            return true;
        }

        private void SetErrorText(string error)
        {
            txtError.Text = error;
            // An empty or whitespace-only message collapses the error text.
            txtError.Visibility = (string.IsNullOrWhiteSpace(error)) ? Visibility.Collapsed : Visibility.Visible;
        }
        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // CloseOutAction is invoked without a null check, so the host must subscribe before
            // either button is clicked.
            CloseOutAction(false);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (IsInfoValid())
            {
                CloseOutAction(true);
            }
        }

        #endregion

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;


        public System.Windows.Window CurentWindow
        {
            get;
            set;
        }


        /// <summary>
        /// Set from the constructor's title argument.
        /// </summary>
        public string Title
        {
            get;
            set;
        }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        private void Changed(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
