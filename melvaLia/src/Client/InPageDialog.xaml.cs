/*
 * Shows a closable control as an in-page dialog. Show puts the control into the content area,
 * listens for its close event, makes the dialog visible and asks the host to disable its own
 * controls. Closing hides the dialog, empties the area and re-enables the host's controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.GUI;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for InPageDialog.xaml
    /// </summary>
    public partial class InPageDialog : UserControl
    {
        public Action<bool> SetControlsEnabled { get; set; }

        public InPageDialog()
        {
            InitializeComponent();
        }

        public void Show(IClosableInPageControl ucContent)
        {
            this.DataContext = ucContent;
            this.ContentArea2.Children.Clear();
            ucContent.CloseOutAction += ucContent_OnClose;
            var uc = ucContent as UserControl;
            this.ContentArea2.Children.Add(uc);
            Visibility = System.Windows.Visibility.Visible;
            this.EnableControls(false);
        }

        private void ucContent_OnClose(bool result)
        {
            // BeginInvoke queues the hide and cleanup on the UI thread, so the close event may
            // come from any thread, and the work runs after the handler returns.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Visibility = System.Windows.Visibility.Collapsed;
                this.ContentArea2.Children.Clear();
                this.EnableControls(true);
            }));
        }

        private void EnableControls(bool dSetting)
        {
            // The host callback is optional. When it is unset, enabling and disabling do nothing.
            if (this.SetControlsEnabled != null)
                this.SetControlsEnabled(dSetting);
        }
    }
}
