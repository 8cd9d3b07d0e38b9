using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Cryptography;

namespace weldeRel.GUI
{
    /// <summary>
    /// Asks for the password of a protected melrera file before it is imported. Password holds
    /// the typed password once it matches the file's password hash, and stays empty otherwise.
    /// </summary>
    public partial class UserControlMelreRaFileDownload : UserControl, IClosableInPageControl
    {
        private readonly string _passwordHash;

        public UserControlMelreRaFileDownload(string passwordHash, string filename)
        {
            InitializeComponent();
            _passwordHash = passwordHash;
            Password = string.Empty;
            Title = filename;
            txtFileName.Text = filename;
        }

        public string Password { get; private set; }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (PasswordHasher.ComputePasswordHash(pwdPassword.Password) != _passwordHash)
            {
                txtError.Visibility = Visibility.Visible;
                return;
            }
            Password = pwdPassword.Password;
            CloseOutAction(true);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Password = string.Empty;
            CloseOutAction(false);
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction = b => { };

        public Window CurentWindow { get; set; }

        public string Title { get; set; }

        #endregion
    }
}
