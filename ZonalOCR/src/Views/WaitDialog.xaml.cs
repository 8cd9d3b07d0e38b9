using System.Windows;
using ZonalOCR.Constants;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// A modeless "please wait" window shown while work runs in the background; the veil type tells
    /// which surface it covers (the main window by default).
    /// </summary>
    public partial class WaitDialog : Window
    {
        public WaitDialog(string message)
            : this(message, VeilControlType.MainWindow)
        {
        }

        public WaitDialog(string message, VeilControlType veilControl)
        {
            InitializeComponent();
            DataContext = new WaitDialogModel { Message = message, VeilControl = veilControl };
        }
    }
}
