using System.Collections.ObjectModel;
using System.Windows;
using ZonalOCR.Models;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views
{
    /// <summary>
    /// Picks the one template used for every document (template OCR mode).
    /// </summary>
    public partial class SelectTemplateDialog : Window
    {
        public SelectTemplateDialog(ObservableCollection<FormView> formList, FormView currentForm)
        {
            InitializeComponent();
            SelectTemplateDialogModel = new SelectTemplateDialogModel(formList, currentForm);
            DataContext = SelectTemplateDialogModel;
        }

        public SelectTemplateDialogModel SelectTemplateDialogModel { get; private set; }
    }
}
