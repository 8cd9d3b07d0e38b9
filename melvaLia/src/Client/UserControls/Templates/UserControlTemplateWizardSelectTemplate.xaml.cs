/*
 * Shows the templates of all libraries on the server in one list, enables Next once a template is
 * selected, and raises ContinueWithTemplateSelected so the host can read SelectedTemplate.
 */
#pragma warning disable 1591

namespace melvaLia.GUI.Client.UserControls.Templates
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using weldeRel.Util;
    using weldeRel.Data.FolderTemplates;
    using weldeRel.Ext;
    /// <summary>
    /// Interaction logic for UserControlTemplateWizardSelectTemplate.xaml
    /// </summary>
    public partial class UserControlTemplateWizardSelectTemplate : UserControl
    {
        #region Events

        public event System.Action ContinueWithTemplateSelected;
        public event System.Action Cancel;
        #endregion

        #region Fields

        public List<TemplateLibrary> Libraries;

        public List<Template> Templates;

        public Template SelectedTemplate;
        #endregion

        #region C'Tor
        
        public UserControlTemplateWizardSelectTemplate()
        {
            Libraries = new List<TemplateLibrary>();
            Templates = new List<Template>();
            // Starts as an empty Template rather than null; it becomes null only when the list
            // selection clears or holds an item that is not a Template.
            SelectedTemplate = new Template();
            InitializeComponent();
            // Needs InitializeComponent first because it sets ItemsSource on the named list box;
            // no exception is caught, so a server failure ends construction with that exception.
            LoadTemplates();
        }

        public void LoadTemplates()
        {
            // Each call starts a fresh list and flattens every library's templates in library
            // order; assigning the new List to ItemsSource is what refreshes the box, as List<T>
            // raises no change notifications.
            Templates = new List<Template>();
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Libraries = client.TemplateLibraryGetLibraryList(false);

                foreach (var library in Libraries)
                {
                    foreach (var template in library.Templates)
                    {
                        Templates.Add(template);
                    }
                }
                this.templateNameDisplayListBx.ItemsSource = Templates;
            }
        }
        #endregion

        #region Event Handling
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Cancel();
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedTemplate != null)
            {
                ContinueWithTemplateSelected();
            }
        }

        private void templateNameDisplayListBx_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedTemplate = this.templateNameDisplayListBx.SelectedItem as Template;
            if(SelectedTemplate != null)
            {
                btnNext.IsEnabled = true;
            } 
            else
            {
                btnNext.IsEnabled = false;
            }
        }
        #endregion

    }
}
#pragma warning restore 1591
