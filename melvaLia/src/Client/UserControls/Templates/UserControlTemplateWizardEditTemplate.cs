/*
 * Saves an edited template either in place or as a renamed copy, and raises Apply only after the
 * server save succeeds. Apply compares the entered name with newTemplateDeq's template name. On a
 * match, an overwrite confirmation opens: Overwrite saves in place, and New asks for a new name
 * first. A different name saves a copy directly. Both save paths go through SendTemplateToServer,
 * which handles a name collision by offering a rename and retrying.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.GUI;
using weldeRel.Ext;

namespace melvaLia.GUI.Client.UserControls.Templates
{
    /// <summary>
    /// Interaction logic for UserControlTemplateWizardEditTemplate.xaml
    /// </summary>
    public partial class UserControlTemplateWizardEditTemplate
    {
        public event Action Apply;
        public event Action Cancel;
        public event Action Back;

        public Window CurentWindow { get; set; }
        /// <summary>
        /// Template that the entered name is checked against, so it must be set before Apply is
        /// clicked. The copy path replaces it with the new clone, and each successful send copies
        /// the saved TemplateId into it.
        /// </summary>
        public AldenoTemplateModel newTemplateDeq;

        public UserControlTemplateWizardEditTemplate()
        {
            InitializeComponent();
        }
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
	        // Each button handler checks for null, so a click with no subscriber does nothing.
	        if (Back != null)
            Back();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
	        if (Cancel != null)
            Cancel();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            VerityUserWantsNewTemplate();
        }

        private void VerityUserWantsNewTemplate()
        {
            // The match is exact and case-sensitive, so a name that differs only in case goes
            // straight to a copy save.
            if (editedTemplateName.Text == newTemplateDeq.Template.Name)
            {
                var ocOverWrite = new UserControlOverWriteComfirmation();
                var conf = new WindowModalDialog(ocOverWrite, "");
                conf.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Both handlers are attached before ShowDialog because the user makes the choice
                // while the modal dialog is open.
                ocOverWrite.Overwrite += ocOverWrite_Overwrite;
                ocOverWrite.New += ocOverWrite_New;
                conf.ShowDialog(CurentWindow);
            }
            else
            {
                SaveTemplateWithSpecifiedName();
            }
        }
        void ocOverWrite_New()
        {
            // Reached from the confirmation, so the names normally match and a rename is required;
            // if the rename is cancelled, nothing is saved and Apply is not raised.
            if (editedTemplateName.Text == newTemplateDeq.Template.Name)
            {
                // tempRename sets only DisplayName, so the value written back to the text box is
                // the DisplayName entered in the rename dialog.
                if (tempRename(newTemplateDeq))
                {
                    editedTemplateName.Text = newTemplateDeq.DisplayName;
                    SaveTemplateWithSpecifiedName();
                }
            }
            else
            {
                SaveTemplateWithSpecifiedName();
            }
        }

        public void SaveTemplateWithSpecifiedName()
        {
            // SaveContent runs on the edited template before CloneTemplate, so the copy includes
            // whatever it stored. The clone then takes the text box name as both DisplayName and
            // Template.Name, and its TemplateId is set to -1.
            AldenoTemplateModel templateDeq = ucTemplateWizardEditTemplate.DataContext as AldenoTemplateModel;
            string newTemplateName = editedTemplateName.Text;
            HideErrorMessage();
            templateDeq.SaveContent();
            newTemplateDeq = templateDeq.CloneTemplate();
            newTemplateDeq.DisplayName = newTemplateName;
            newTemplateDeq.Template.Name = newTemplateName;
            newTemplateDeq.TemplateId = -1;

            if (SendTemplateToServer(newTemplateDeq)) {
	            if (Apply != null)
                Apply();
            }
        }

        private bool SendTemplateToServer(AldenoTemplateModel templateDeq)
        {
            try
            {
                templateDeq.SaveToServer();
                this.DataContext = templateDeq;
                newTemplateDeq.TemplateId = templateDeq.TemplateId;
                return true;
            }
            catch (TemplateColission)
            {
                var ocTemplateCollission = new UserControlTemplateNameCollision();
                var collission = new WindowModalDialog(ocTemplateCollission, Application.Current.MainWindow.Title);
                collission.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                collission.ShowDialog(CurentWindow);
                if (ocTemplateCollission.ReturnCode == ColisionResults.Rename)
                {
                    if (tempRename(newTemplateDeq))
                    {
                        // The result of the retry is returned, so false is returned if the
                        // second save fails or collides again.
                        return SendTemplateToServer(newTemplateDeq);
                    }
                }
                // Reached when the user picks anything other than Rename or cancels the rename, so
                // the caller does not raise Apply.
                return false;
            }
        }

        void ocOverWrite_Overwrite()
        {
            SaveEditedTemplate();
        }

        public void SaveEditedTemplate()
        {
            // Overwrites in place: the edited template itself takes the text box name, saves its
            // content and is sent, unless the name is empty, which skips both the send and Apply.
            AldenoTemplateModel templateDeq = ucTemplateWizardEditTemplate.DataContext as AldenoTemplateModel;
            string newTemplateName = editedTemplateName.Text;
            templateDeq.DisplayName = newTemplateName;
            templateDeq.Template.Name = newTemplateName;
            templateDeq.SaveContent();
            if (!string.IsNullOrEmpty(templateDeq.Template.Name))
            {
                if (SendTemplateToServer(templateDeq))
                {
	                if (Apply != null)
                    Apply();
                }
            }
        }

        private void HideErrorMessage()
        {
            // Collapsed, unlike Hidden, lets the error block take no layout space.
            textBlockSaveTemplateError.Visibility = Visibility.Collapsed;
            textBlockSaveTemplateError.Text = "";
        }

        private void ShowErrorMessage(string p)
        {
            textBlockSaveTemplateError.Visibility = Visibility.Visible;
            textBlockSaveTemplateError.Text = p;
        }

        private bool tempRename(AldenoTemplateModel tPlate)
        {
            // The dialog is prefilled with the current DisplayName and shown over the main window,
            // not CurentWindow.
            var text = new UserControlInputDialog()
            {
                ImpCancelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpCancelText"),
                ImpLabelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpLabelText"),
                ImpOkText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpOkText"),
                ImpTitelText = StringExt.GetStringFromResource("UserControlTemplateLibManagerRenameTemplateImpTitelText"),
                ImpInputText = tPlate.DisplayName
            };
            var dialog = new WindowModalDialog(text, text.ImpTitelText);
            dialog.ShowDialog(Application.Current.MainWindow);
            // Only Ok is taken as confirmation; any other code leaves DisplayName unchanged.
            if (text.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                tPlate.DisplayName = text.ImpInputText;
                return true;
            }
            return false;
        }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // An emptied box is refilled with a placeholder after a key release, so that text
            // becomes the name if the user then saves.
            if (editedTemplateName.Text == "") {
	            editedTemplateName.Text = "<New Template Name>";
            }

        }

    }
}
