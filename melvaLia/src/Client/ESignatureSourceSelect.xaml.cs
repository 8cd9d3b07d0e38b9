/*
 * Lets the user pick an e-signature product and a setup action, then reports the close to its own
 * listener. Clicking a tab, or the sign-up, learn-more or OAuth link, records SelectedProduct; the
 * links also record SelectedAction. Nothing closes until dsView or rsView raises CloseOutAction.
 * That close runs through WindowCloseOutAction, which copies the setup action from the view
 * matching SelectedProduct, unhooks both child views and then forwards the result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client {
    /// <summary>
    /// Interaction logic for ESignatureSourceSelect.xaml
    /// </summary>
    public partial class ESignatureSourceSelect : IClosableInPageControl {
        public event Action<bool> CloseOutAction;
        public SetupAction SelectedAction;
        public ESigApplication SelectedProduct;

        public Window CurentWindow { get; set; }
        public string Title {
            get { return ResourceUtility.RetrieveResource("RightSignatureAccountSetup"); }
            set { }
        }
        public bool ShowTitleBox {
            get { return false; }
            set { }
        }

        public ESignatureSourceSelect() {
            InitializeComponent();
            LinkEvents();
        }

        /// <summary>
        /// The action comes from the view named by SelectedProduct, not from whichever view raised
        /// the event; if SelectedProduct matches neither case, SelectedAction keeps its last value.
        /// </summary>
        private void WindowCloseOutAction(bool obj) {
            switch (SelectedProduct) {
                case ESigApplication.RightSignature:
                    SelectedAction = rsView.setupAction;
                    SelectedProduct = ESigApplication.RightSignature;
                    break;
                case ESigApplication.Docusign:
                    SelectedAction = dsView.setupAction;
                    SelectedProduct = ESigApplication.Docusign;
                    break;
            }
            

            CallClose(obj);
        }

        private void DocusignTab_MouseDown(object sender, MouseButtonEventArgs e) {
            SelectedProduct = ESigApplication.Docusign;
        }

        private void RightSignatureTab_MouseDown(object sender, MouseButtonEventArgs e) {
            SelectedProduct = ESigApplication.RightSignature;
        }

        /// <summary>
        /// The links only record the choice; the control stays open until a child view closes.
        /// </summary>
        private void lnkSignUp_Click(object sender, RoutedEventArgs e) {
            SelectedProduct = ESigApplication.RightSignature;
            SelectedAction = SetupAction.SignUp;
        }

        private void lnkLearnMore_Click(object sender, RoutedEventArgs e) {
            SelectedProduct = ESigApplication.RightSignature;
            SelectedAction = SetupAction.Demo;
        }

        private void lnkOAuth_Click(object sender, RoutedEventArgs e) {
            SelectedProduct = ESigApplication.RightSignature;
            SelectedAction = SetupAction.OAuthSignUp;
        }

        /// <summary>
        /// Unhooking before notifying means a later close from either child view cannot reach this
        /// control or fire CloseOutAction a second time.
        /// </summary>
        private void CallClose(bool value) {
            UnlinkEvents();

            if (CloseOutAction != null) {
                CloseOutAction(value);
            }
        }

        private void LinkEvents() {
            dsView.CloseOutAction += WindowCloseOutAction;
            rsView.CloseOutAction += WindowCloseOutAction;
        }

        private void UnlinkEvents() {
            dsView.CloseOutAction -= WindowCloseOutAction;
            rsView.CloseOutAction -= WindowCloseOutAction;
        }

    }
}
