using System.IO;
using System.Windows;
using weldeRel.Data.Profiling;
using ZonalOCR.Models;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// Stores a recognised file in the document store by hand: the location, the file name, the
    /// profile values and the version options (SaveOnlineDialogModel, shared through the locator).
    /// </summary>
    public partial class SaveOnlineDialog : Window, IValidatableView
    {
        public SaveOnlineDialog(AldenoProfile profile, FileView file, string outputFilePath, bool isStepByStep, string defaultPath)
        {
            InitializeComponent();
            var model = (SaveOnlineDialogModel)DataContext;
            model.Profile = profile;
            model.FileView = file;
            model.FilePath = outputFilePath;
            model.FileName = Path.GetFileName(outputFilePath);
            model.IsStartedStepByStep = isStepByStep;
            model.SelectedPath = defaultPath;
        }

        public bool IsValid()
        {
            tbFileName.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            return !System.Windows.Controls.Validation.GetHasError(tbFileName);
        }
    }
}
