using System.Windows;

namespace ZonalOCR.Views
{
    /// <summary>
    /// Takes the login window's place when the credentials are known to several online services:
    /// the user picks the service (and account) and logs in again.
    /// </summary>
    public partial class LoginSelectOnlineApp : Window
    {
        public LoginSelectOnlineApp()
        {
            InitializeComponent();
        }
    }
}
