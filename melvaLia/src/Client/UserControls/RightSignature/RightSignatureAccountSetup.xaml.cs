/*
 * Two user controls that ask the user how to set up a signing account and report the choice. Each
 * button records a SetupAction and then raises CloseOutAction, with true for a chosen action and
 * false for close, so setupAction is already set when handlers run. RightSignatureNewAccountSetup
 * offers sign-up and log-in, plus a hyperlink that opens its target in the shell without closing.
 * RightSignatureAccountSetup adds a learn-more choice and resets the action to None on close. Both
 * read their title from the same resource key and report false for ShowTitleBox.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using weldeRel.Data;
using weldeRel.GUI;
using System.Windows.Threading;
using weldeRel.Ext;
using System.Diagnostics;

namespace melvaLia.GUI.Client.UserControls.RightSignature {
    /// <summary>
    /// Interaction logic for RightSignatureNewAccountSetup.xaml
    /// </summary>
    public partial class RightSignatureNewAccountSetup : UserControl {
        /// <summary>
        /// Public field that keeps its default until a link or button sets it. Close_Click does not
        /// reset it, so a value from an earlier click remains.
        /// </summary>
        public SetupAction setupAction;
        public RightSignatureNewAccountSetup() {
            InitializeComponent();
        }

        /// <summary>
        /// Records SignUp and opens the link's absolute URI through the shell. CallClose is not
        /// called, so the control stays open. Setting Handled stops WPF from navigating itself.
        /// </summary>
        private void SignUpHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            setupAction = SetupAction.SignUp;
            System.Diagnostics.Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void NewAccount_Click(object sender, RoutedEventArgs e)
        {
            setupAction = SetupAction.SignUp;
            CallClose(true);
        }

        private void LogIn_Click(object sender, RoutedEventArgs e)
        {
            setupAction = SetupAction.LogIn;
            CallClose(true);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            CallClose(false);
        }

        /// <summary>
        /// The event has no default handler, so it is raised only when one is attached. With none
        /// attached, a click only changes setupAction.
        /// </summary>
        private void CallClose(bool value)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(value);
            }
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        public System.Windows.Window CurentWindow
        {
            get;
            set;
        }


        #endregion

        /// <summary>
        /// The title is looked up in resources on every read; the setter discards assignments.
        /// </summary>
        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("RightSignatureAccountSetup");
            }
            set
            {
                // Not Used
            }
        }

        /// <summary>
        /// Returns false on every read, and assignments are discarded.
        /// </summary>
        public bool ShowTitleBox
        {
            get
            {
                return false;
            }
            set
            {
                // Not used
            }
        }
    }

    /// <summary>
    /// Interaction logic for RightSignatureAccountSetup.xaml
    /// </summary>
    public partial class RightSignatureAccountSetup : UserControl, IClosableInPageControl {
        /// <summary>
        /// Every button in this control sets it, including close, which sets None, so it always
        /// reflects the last click.
        /// </summary>
        public SetupAction setupAction { get; set; }

        public RightSignatureAccountSetup() {
            InitializeComponent();
        }

        private void lnkSignUp_Click(object sender, RoutedEventArgs e)
        {
            setupAction = SetupAction.SignUp;
            CloseUserControl(true);
        }

        private void lnkOAuth_Click(object sender, RoutedEventArgs e)
        {
            setupAction = SetupAction.LogIn;
            CloseUserControl(true);
        }

        private void lnkLearnMore_Click(object sender, RoutedEventArgs e)
        {
            setupAction = SetupAction.LearnMore;
            CloseUserControl(true);
        }

        /// <summary>
        /// Resetting to None before closing with false keeps an earlier choice from remaining.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            setupAction = SetupAction.None;
            CloseUserControl(false);
        }

        /// <summary>
        /// Same null check as CallClose, since CloseOutAction here also starts with no handler.
        /// </summary>
        private void CloseUserControl(bool value)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(value);
            }
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        public System.Windows.Window CurentWindow
        {
            get;
            set;
        }

        public string Title
        {
            get
            {
                return ResourceUtility.RetrieveResource("RightSignatureAccountSetup");
            }
            set
            {
                // Not Used
            }
        }

        #endregion

        /// <summary>
        /// Returns false on every read, and the setter ignores assignments.
        /// </summary>
        public bool ShowTitleBox
        {
            get
            {
                return false;
            }
            set
            {
                // Not used
            }
        }
    }
}
