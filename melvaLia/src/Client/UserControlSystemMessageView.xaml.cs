using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// One system message of the messages list (its DataContext is the message model). A click on
    /// the text and the close button are handed to the list, which receives this control as the
    /// sender.
    /// </summary>
    public partial class UserControlSystemMessageView : UserControl
    {
        public delegate void MessageEventDelegate(object sender);
        public event MessageEventDelegate MessageClick = delegate { };
        public event MessageEventDelegate MessageClose = delegate { };

        public UserControlSystemMessageView()
        {
            InitializeComponent();
        }

        private void txtMessage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MessageClick(this);
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            MessageClose(this);
        }
    }
}
