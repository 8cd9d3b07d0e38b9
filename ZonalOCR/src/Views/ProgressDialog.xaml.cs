using System.Windows;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// The progress of a recognition run; ProgressChanged messages update it and a CloseDialog
    /// message closes it. Cancel stops the running tasks.
    /// </summary>
    public partial class ProgressDialog : Window
    {
        public ProgressDialog(int formsCount, string fileName)
        {
            InitializeComponent();
            DataContext = new ProgressDialogModel { FormsCount = formsCount, FileName = fileName };
            Closed += (sender, e) => ((ProgressDialogModel)DataContext).Cleanup();
        }
    }
}
