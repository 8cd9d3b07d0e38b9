/*
 * Forwards clicks on its two buttons to the UpdateAnother and Finish events, leaving what happens
 * next to the subscribers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls.Templates
{
    /// <summary>
    ///  Interaksjonslogikk for UserControlTemplateWizardFinish.xaml
    /// </summary>
    public partial class UserControlTemplateWizardFinish
    {
        public event Action UpdateAnother;
        public event Action Finish;

        public UserControlTemplateWizardFinish()
        {
            InitializeComponent();
        }
        private void btnUpdateAnother_Click(object sender, RoutedEventArgs e)
        {	
	        // A click with no subscriber attached is ignored, as with Finish below.
	        if (UpdateAnother != null)
            UpdateAnother();
        }
        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {	
	        if (Finish != null)
            Finish();
        }
    }
}
