/*
 * Shows a message as read-only text under a title, inside a control that its host closes through
 * the CloseOutAction event. The Close button reports true to that event. A second button starts a
 * new process for a fixed web address that offers a reader download.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using weldeRel.GUI;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlWarning.xaml
    /// </summary>
    public partial class UserControlPreviewerWarning : UserControl, IClosableInPageControl
    {
        string _title;
        Window _currentWindow;


        public UserControlPreviewerWarning(string message, string title="User Warning")
        {
            InitializeComponent();

            Title = title;

            // MessageBox is the named text element from the XAML, not the WPF dialog class; it is
            // made read-only so the user cannot change the message.
            MessageBox.Text = message;
            MessageBox.IsReadOnly = true;
        }

        #region IClosableInPageControl Members

        public event Action<bool> CloseOutAction;

        public void CallClose(bool result)
        {
            // Nothing happens when no host has subscribed to the event.
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public string Title { get { return _title; } set { _title = value; } }

        public Window CurentWindow { get { return _currentWindow; } set { _currentWindow = value; } }

        #endregion


        private void CloseBtn_Click(object sender, RoutedEventArgs e)
        {
            CallClose(true);
        }

        private void AdobeLink_Click(object sender, RoutedEventArgs e)
        {
            Process myProcess = new Process();

            myProcess.StartInfo = new ProcessStartInfo("https://get.adobe.com/reader/otherversions/");
            myProcess.Start();         
        }
    }
}
