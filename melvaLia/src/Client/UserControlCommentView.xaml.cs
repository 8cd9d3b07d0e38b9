using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// One comment of the comments list (its DataContext is the comment model). Delete is left to
    /// the list, which receives this control as the sender.
    /// </summary>
    public partial class UserControlCommentView : UserControl
    {
        public delegate void DeleteCommentDelegate(object sender);
        public event DeleteCommentDelegate DeleteComment = delegate { };

        public UserControlCommentView()
        {
            InitializeComponent();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteComment(this);
        }
    }
}
