/*
 * Presents a two-choice prompt. Each button raises its own parameterless event, Overwrite or New,
 * and then raises CloseOutAction with false so the hosting page can dismiss the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ServiceModel;
using System.Windows.Threading;

using Infragistics.Windows.Editors;
using Infragistics.Windows.DataPresenter;

using weldeRel;
using weldeRel.Settings;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls.Templates
{
    /// <summary>
    /// Interaction logic for UserControlOverWriteComfirmation.xaml
    /// </summary>
    public partial class UserControlOverWriteComfirmation : UserControl, IClosableInPageControl
    {

        public UserControlOverWriteComfirmation()
        {
            InitializeComponent();
            Title = "Overwrite or New";
        }
        private void btnOverwrite_Click(object sender, RoutedEventArgs e)
        {
            // A handler must be subscribed before the button is clicked, because Invoke is called
            // without a null check. The choice event fires before the close notification.
            Overwrite.Invoke();
            CallClosing(false);
        }
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            New.Invoke();
            CallClosing(false);
        }
        public event Action Overwrite;
        public event Action New;
        #region IClosableInPageControl Members


        public event Action<bool> CloseOutAction;
        private void CallClosing(bool result)
        {
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// The setter discards its value, so the getter always returns this fixed text and the
        /// assignment in the constructor has no effect.
        /// </summary>
        public string Title { get { return "Template Wizard"; } set { } }
        #endregion
       
    }
}
