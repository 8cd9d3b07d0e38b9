using System.Windows;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// A yes/no question; ShowDialog returns true for yes.
    /// </summary>
    public partial class ConfirmationDialog : Window
    {
        public ConfirmationDialog(string caption, string text)
        {
            InitializeComponent();
            DataContext = new ConfirmationDialogModel(caption, text);
            Closed += (sender, e) => ((ConfirmationDialogModel)DataContext).Cleanup();
        }
    }
}
