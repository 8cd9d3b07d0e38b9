using System.Windows;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// A short message shown over a window until the user closes it.
    /// </summary>
    public partial class Notification : Window
    {
        public Notification(string message)
        {
            InitializeComponent();
            DataContext = new NotificationModel(message);
        }
    }
}
