using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.GUI;
using weldeRel.Ext;



namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlShredItem.xaml
    /// </summary>
    public partial class UserControlShredItem : UserControl, IClosableInPageControl
    {

        #region Properties

        /// <summary>
        /// Becomes true only when the Shred button is clicked; Cancel leaves it false.
        /// </summary>
        public Boolean DoShredAction { get; set; }

        /// <summary>
        /// Gets or sets the Window to which this user Control is added.
        /// </summary>
        /// <value>The popup window.</value>
        public Window CurentWindow { get; set; }

        /// <summary>
        /// The shred confirm text.
        /// </summary>
        String shredConfirmText = "confirm";

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserControlShredItem"/> class.
        /// </summary>
        public UserControlShredItem()
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;
            this.DoShredAction = false;
        }


        #endregion

        #region Events

        /// <summary>
        /// Handles the Click event of the ButtonRow control.  Sets that an Action needs the be done and close the UC.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void BottomeButtonRow(object sender, RoutedEventArgs e) 
        {
            // Both bottom buttons share this handler and are told apart by Name, so renaming
            // btnShred in the XAML would make every click behave as a cancel.
            if ((sender as System.Windows.Controls.Button).Name == "btnShred")
            {
                this.DoShredAction = true;
            }
            this.CallClosing();
        }

        #endregion

        #region Actions

        /// <summary>
        /// Occurs when close out action.
        /// </summary>
        public event Action<Boolean> CloseOutAction;

        /// <summary>
        /// Calls the closing.
        /// </summary>
        private void CallClosing() 
        {
            if (this.CloseOutAction != null)
            {
                // CloseOutAction always receives true, even on cancel; DoShredAction carries the
                // user's choice.
                this.CloseOutAction(true);
            }
        }

       

        #endregion

        #region IClosableInPageControl Members
        /// <summary>
        /// Gets or sets the window title.
        /// </summary>
        /// <value>The window title.</value>
        public String Title { get { return StringExt.GetStringFromResource("ShredItemTitle");; } set { } }
        #endregion

        /// <summary>
        /// Checks for confirm text.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void CheckForConfirmText(object sender, TextChangedEventArgs e)
        {
            // The text is lower-cased and trimmed first, so " Confirm " also matches. Once
            // enabled, the button stays enabled even if the text is edited afterwards.
            if (this.tbxShredText.Text.ToLower().Trim() == this.shredConfirmText)
            {
                this.btnShred.IsEnabled = true;
            }
        }
       

    }
}
