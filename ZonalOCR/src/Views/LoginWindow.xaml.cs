using System.Windows;

namespace ZonalOCR.Views
{
    /// <summary>
    /// The first window: log-in to the desktop server or an online service (LoginModel).
    /// </summary>
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
        }
    }
}
