/*
 * Shows a password box prefilled with a given password and reports the outcome through
 * CloseOutAction: Save copies the box into Password and passes true, while Cancel passes false and
 * leaves Password unchanged. A caller reading Password after a false result therefore gets back
 * the value it passed in.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaFilePassword.xaml
    /// </summary>
    public partial class UserControlMelreRaFilePassword : UserControl, IClosableInPageControl
    {
        #region [properties & fields]
        /// <summary>
        /// Holds the constructor value until Save overwrites it with the box contents.
        /// </summary>
        public string Password { get; set; }
        #endregion

        #region [ctor]
        public UserControlMelreRaFilePassword(string password)
        {
            // The .InitializeComponent() call in Window, connects attached events in xaml
            // to events in the code behind.
            InitializeComponent();

            Password = password;
            txtPassword.Password = Password;
        }
        #endregion

        #region [events]
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Focusing the box on load triggers txtPassword_GotFocus, which selects all the text
            // so that typing replaces the prefilled password.
            txtPassword.Focus();
        }
        #endregion

        #region [View]
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Password = txtPassword.Password;

            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        private void txtPassword_GotFocus(object sender, RoutedEventArgs e)
        {
            txtPassword.SelectAll();
        }
        #endregion

        #region [IClosableInPageControl]
        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }

        // this Title property is required to fit into our ClosableInPage interface
        public string Title
        {
            get { return StringExt.GetStringFromResource("AuditLogsTitle"); }
            // The setter discards any value; the title is always read from the resource.
            set { }
        }
        #endregion
    }
}
