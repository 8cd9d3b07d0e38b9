/*
 * Shows a name-collision message and prompt, then tells its host to close. ReturnCode starts as
 * Cancel, and only the button named btnRename changes it to Rename before closing, so the host
 * should read ReturnCode once CloseOutAction fires.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlTemplateNameCollision.xaml
    /// </summary>
    public partial class UserControlTemplateNameCollision : UserControl, IClosableInPageControl
    {
        #region constructors

        public UserControlTemplateNameCollision()
        {
            InitializeComponent();
            // Any close that does not come through the rename button reports Cancel.
            ReturnCode = ColisionResults.Cancel;
        }

        public UserControlTemplateNameCollision(string reason, string prompt = null) : this()
        {
            // A null argument keeps the text already set in the XAML.
            if (reason != null) { reasonTextBlock.Text = reason;}
            if (prompt != null) { promptTextBlock.Text = prompt; } ;
        }

        #endregion

        #region properties

        public ColisionResults ReturnCode { get; set; }

        #endregion

        #region 

        private void BottomeRowButtonManager(object sender, RoutedEventArgs e)
        {
            // The sender must be a Button, or the null from the cast throws here.
            if ((sender as Button).Name == "btnRename")
            {
                ReturnCode = ColisionResults.Rename;
            }
            CallClosing();
        }
        #endregion


        #region IClosableInPageControl members

        public event Action<bool> CloseOutAction;

        private void CallClosing()
        {
            // With no subscriber, nothing is signalled and the control stays open.
            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        public System.Windows.Window CurentWindow { get; set; }
        /// <summary>
        /// The setter discards its value, so the title always comes from the resource lookup.
        /// </summary>
        public string Title { get { return "TemplateNameCollision".GetStringFromResource(); } set { } }

        #endregion

    }
}
