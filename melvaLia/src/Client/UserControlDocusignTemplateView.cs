/*
 * Shows DocuSign templates and asks the server for a template URL to create or edit one. The URL
 * is stored in EditTemplateUri before CloseOutAction is raised with true, so the listener can read
 * it. Cancel raises CloseOutAction with false and leaves the URL unchanged. Server failures show a
 * message box and keep the control open.
 */
namespace melvaLia.GUI.Client {
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using weldeRel.Ext;
    using weldeRel.GUI;

    /// <summary>
    /// Interaction logic for UserControlDocusignTemplateView.xaml
    /// </summary>
    public partial class UserControlDocusignTemplateView : IClosableInPageControl {
        public event Action<bool> CloseOutAction;
        public string EditTemplateUri = string.Empty;

        public Window CurentWindow { get; set; }
        public string Title {
            get { return ResourceUtility.RetrieveResource("RightSignatureAccountSetup"); }
            set { }
        }
        public bool ShowTitleBox {
            get { return false; }
            set { }
        }
        
        public UserControlDocusignTemplateView() {
            InitializeComponent();
        }

        public void LoadTemplates(System.Collections.Generic.List<AldenoDocusignTemplateModel> listToLoad) {
            TemplateDisplay.LoadTemplates(listToLoad);
        }

        public void CallClose(bool success) {
            if (CloseOutAction != null) {
                CloseOutAction(success);
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e) {
            CallClose(false);
        }

        /// <summary>
        /// Create differs from Edit only in passing an empty id instead of the selected template's
        /// id.
        /// </summary>
        private void CreateBtn_Click(object sender, RoutedEventArgs e) {
            try {
                // The proxy is disposed before CallClose, so the listener runs after the server
                // call has finished.
                using (var proxy = ServerTaskClientExt.GetServerTaskClient()) {
                    EditTemplateUri = proxy.GetDocusignTemplateUrl("");
                }
                CallClose(true);
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// With no template selected, GetSelectedTemplate returns null and reading TemplateId
        /// throws; the catch shows that error and the control stays open.
        /// </summary>
        private void EditBtn_Click(object sender, RoutedEventArgs e) {
            try {
                var templateId = TemplateDisplay.GetSelectedTemplate().TemplateId;
                using (var proxy = ServerTaskClientExt.GetServerTaskClient()) {
                    EditTemplateUri = proxy.GetDocusignTemplateUrl(templateId);
                }
                CallClose(true);
            }
            catch (Exception ex) {
                MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SendBtn_Click(object sender, RoutedEventArgs e) {
        }
    }
}
