using System.Windows;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// Removes all files, or only the successfully processed ones, from the recognition list.
    /// </summary>
    public partial class RemoveFilesDialog : Window
    {
        public RemoveFilesDialog()
        {
            InitializeComponent();
            DataContext = new RemoveFilesDialogModel();
            Closed += (sender, e) => ((RemoveFilesDialogModel)DataContext).Cleanup();
        }
    }
}
