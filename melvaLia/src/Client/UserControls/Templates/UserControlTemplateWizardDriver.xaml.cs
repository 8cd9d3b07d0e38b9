/*
 * Runs a three-step template wizard by showing one of four child panels at a time: select, edit,
 * mass apply and finish. Each panel raises events, and the handlers here fill in the next panel,
 * ask the host to change its title through UpdateTitle, call ResetWindowLocation and swap
 * visibility. The template model is created when a template is selected, kept in the edit panel's
 * newTemplateDeq field and later read for its id. The handlers call UpdateTitle and
 * ResetWindowLocation without a null check, so the host subscribes to both before the user moves
 * forward.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using weldeRel.Settings;
using Infragistics.Windows.DataPresenter.Events;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls.Templates
{
    /// <summary>
    /// Interaction logic for UserControlTemplateWizardDriver.xaml
    /// </summary>
    public partial class UserControlTemplateWizardDriver : UserControl, IClosableInPageControl
    {
        public UserControlTemplateWizardDriver()
        {
            // InitializeComponent creates the named child panels, so it must run before any of the
            // handler wiring below.
            InitializeComponent();

            ucUpdateTemplateSelectTemplate.ContinueWithTemplateSelected += new Action(ucUpdateTemplateSelectTemplate_ContinueWithTemplateSelected);
            ucUpdateTemplateSelectTemplate.Cancel += new Action(ucUpdateTemplateSelectTemplate_Cancel);

            ucUpdateTemplateEditTemplate.Apply += new Action(ucUpdateTemplateCreateFolder_Apply);
            ucUpdateTemplateEditTemplate.Cancel += new Action(ucUpdateTemplateCreateFolder_Cancel);
            ucUpdateTemplateEditTemplate.Back += new Action(ucUpdateTemplateCreateFolder_Back);

            ucTemplateWizardApplyTemplate.Apply += new Action(ucTemplateWizardApplyTemplate_Apply);
            ucTemplateWizardApplyTemplate.Cancel += new Action(ucTemplateWizardApplyTemplate_Cancel);
            ucTemplateWizardApplyTemplate.Back += new Action(ucTemplateWizardApplyTemplate_Back);

            ucUpdateTemplateFinish.UpdateAnother += new Action(ucUpdateTemplateFinish_UpdateAnother);
            ucUpdateTemplateFinish.Finish += new Action(ucUpdateTemplateFinish_Finish);
        }

        #region select template
        void ucUpdateTemplateSelectTemplate_Cancel()
        {
            CallClosing(false);
        }

        void ucUpdateTemplateSelectTemplate_ContinueWithTemplateSelected()
        {
            // The same model instance fills the editor, supplies the name text box and is stored
            // for the apply step; the second argument is passed as -1.
            AldenoTemplateModel newTemplate = new AldenoTemplateModel(ucUpdateTemplateSelectTemplate.SelectedTemplate, -1);
            ucUpdateTemplateEditTemplate.ucTemplateWizardEditTemplate.PopulateWithTemplate(newTemplate);
            ucUpdateTemplateEditTemplate.editedTemplateName.Text = newTemplate.DisplayName;
            ucUpdateTemplateEditTemplate.newTemplateDeq = newTemplate;
            UpdateTitle("Step 2 of 3: Edit Template");
            ResetWindowLocation();
            ucUpdateTemplateSelectTemplate.Visibility = Visibility.Collapsed;
            ucUpdateTemplateEditTemplate.Visibility = Visibility.Visible;
        }
        #endregion

        #region create folder
        void ucUpdateTemplateCreateFolder_Cancel()
        {
            CallClosing(false);
        }

        void ucUpdateTemplateCreateFolder_Apply()
        {
            UpdateTitle("Step 3 of 3: Mass Apply Template");
            ResetWindowLocation();
            // The id comes from the model stored in the selection step, so the apply panel works
            // on the template that was just edited.
            ucTemplateWizardApplyTemplate.selectedTemplateIds.Add(ucUpdateTemplateEditTemplate.newTemplateDeq.TemplateId);
            ucTemplateWizardApplyTemplate.ReOrderCabinetsByName();
            ucUpdateTemplateEditTemplate.Visibility = Visibility.Collapsed;
            ucTemplateWizardApplyTemplate.Visibility = Visibility.Visible;
        }

        void ucUpdateTemplateCreateFolder_Back()
        {
            // Templates are reloaded on Back so the list is refreshed, while the edit panel keeps
            // its current contents until a new selection repopulates it.
            ucUpdateTemplateSelectTemplate.LoadTemplates();
            ucUpdateTemplateSelectTemplate.Visibility = Visibility.Visible;
            ucUpdateTemplateEditTemplate.Visibility = Visibility.Collapsed;
        }
        #endregion

        #region Mass Apply Template
        void ucTemplateWizardApplyTemplate_Back()
        {
            ucTemplateWizardApplyTemplate.Visibility = Visibility.Collapsed;
            // The stored template's name is cleared before the edit panel is shown again.
            ucUpdateTemplateEditTemplate.newTemplateDeq.Template.Name = "";
            ucUpdateTemplateEditTemplate.Visibility = Visibility.Visible;
        }

        void ucTemplateWizardApplyTemplate_Cancel()
        {
            CallClosing(false);
        }

        void ucTemplateWizardApplyTemplate_Apply()
        {
            UpdateTitle("Tutorial Finish");
            ResetWindowLocation();
            ucTemplateWizardApplyTemplate.Visibility = Visibility.Collapsed;
            ucUpdateTemplateFinish.Visibility = Visibility.Visible;
        }
        #endregion

        #region finish
        void ucUpdateTemplateFinish_UpdateAnother()
        {
            // Starts the loop over from selection; the apply and edit panels keep whatever state
            // they last held.
            ucUpdateTemplateSelectTemplate.LoadTemplates();
            ucUpdateTemplateFinish.Visibility = Visibility.Collapsed;
            ucUpdateTemplateSelectTemplate.Visibility = Visibility.Visible;
        }

        void ucUpdateTemplateFinish_Finish()
        {
            // The reminder date depends on the current month. In January or February it becomes 1
            // September of this year. In September through December it becomes 1 September of next
            // year. From March to August it is left unchanged.
            if (DateTime.Now.Month < 3 && DateTime.Now.Month >= 1)
            {
                // The date is stored with DateTime.ToString, so its text format follows the
                // current culture.
                UserSettings.Instance.TemplateWizardReminderDate = new DateTime(DateTime.Now.Year, 9, 1).ToString();
            }

            if (DateTime.Now.Month >= 9 && DateTime.Now.Month <= 12)
            {
                UserSettings.Instance.TemplateWizardReminderDate = new DateTime(DateTime.Now.Year + 1, 9, 1).ToString();
            }

            // Settings are written to disk before the host is told to close.
            UserSettings.Instance.SaveSettingsToDisk();
            CallClosing(false);
        }
        #endregion

        public event Action<bool> CloseOutAction;

        /// <summary>
        /// Raises CloseOutAction only when something is subscribed; every caller in this control
        /// passes false.
        /// </summary>
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(result);
            }
        }

        public Window CurentWindow { get; set; }

        public event Action<string> UpdateTitle;
        public event Action ResetWindowLocation;

        private String title;
        /// <summary>
        /// Plain stored value, separate from the UpdateTitle event that the wizard steps use to
        /// change the visible title.
        /// </summary>
        public String Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }
    }
}
