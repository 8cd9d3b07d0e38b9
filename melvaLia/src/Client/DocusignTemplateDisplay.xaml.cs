/*
 * Holds an observable collection of template models, appends lists of templates to it and reads
 * back the template selected in the TemplateList grid as a template model. LoadTemplates only
 * adds, so loading the same list twice shows each entry twice.
 */
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client {
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using weldeRel.GUI;


    public partial class DocusignTemplateDisplay {
        public ObservableCollection<AldenoDocusignTemplateModel> TemplatesToDisplay = new ObservableCollection<AldenoDocusignTemplateModel>();

        public DocusignTemplateDisplay() {
            InitializeComponent();
        }

        public void LoadTemplates(List<AldenoDocusignTemplateModel> listToLoad) {
            listToLoad.ForEach(t => TemplatesToDisplay.Add(t));
        }

        public AldenoDocusignTemplateModel GetSelectedTemplate() {
            // Returns null when nothing is selected or the selected item is not a
            // AldenoDocusignTemplateModel.
            return TemplateList.SelectedDataItem as AldenoDocusignTemplateModel;
        }
    }
}
