/*
 * Shows a message in an in-page panel whose icon and Title depend on a flag, and lets the user
 * either copy the message to the clipboard or dismiss it. Both buttons end in CallClose, which
 * passes true after a copy and false after a dismiss to whatever host has subscribed to
 * CloseOutAction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;



using System.Windows.Resources;

using weldeRel.Settings;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlMessageWindow.xaml
    /// </summary>
    public partial class UserControlMessageWindow : UserControl,IClosableInPageControl
    {
        /// <summary>
        /// The flag changes only the icon image and Title; the message text is shown exactly as
        /// passed in.
        /// </summary>
        public UserControlMessageWindow(string message, bool isShareFile = false) {
            InitializeComponent();
            LinkTxt.Text = message;
            #region Initialize Icon

            if (isShareFile) {
                // A relative pack URI, so the image is read from the assembly's embedded component
                // resources rather than from disk.
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("/melvaLia;component/GUI/Client/Resource/ShareFileBrandIcon.png", UriKind.Relative));
                ProductIcon.Source = bitmapImage;
                Title = "ShareFile Notification";
            } else {
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri("/melvaLia;component/GUI/Client/Resource/aldeno_blue32.png", UriKind.Relative));
                ProductIcon.Source = bitmapImage;
                Title = "sybeLix Notification";
            }

            #endregion Initialize Icon

        }

        #region Closeable User Control Interface
        public string Title {
            get;
            set;
        }
        public Window CurentWindow {
            get;
            set;
        }
        public event Action<bool> CloseOutAction;

        /// <summary>
        /// With no subscriber the call does nothing, so the panel cannot close itself; the host
        /// must attach to CloseOutAction to react.
        /// </summary>
        public void CallClose(bool result) {
            if(CloseOutAction!=null){
                CloseOutAction(result);
            }
        }

        #endregion Closeable User Control Interface

        #region Action Buttons
        /// <summary>
        /// Pressed look: the background darkens on mouse down and goes back to transparent only on
        /// mouse leave, not on button up.
        /// </summary>
        private void CopyButton_MouseDown(object sender, MouseButtonEventArgs e) {
            CopyButton.Background = Brushes.DarkGray;
        }

        private void CopyButton_MouseLeave(object sender, MouseEventArgs e) {
            CopyButton.Background = Brushes.Transparent;
        }

        private void DismissButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            CallClose(false);
        }

        private void CopyButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // Copies the text currently in LinkTxt, which is the constructor's message, then
            // reports true so the host knows the copy happened.
            Clipboard.SetText(LinkTxt.Text);
            CallClose(true);
        }
        #endregion Action Buttons
    }
}
