using System.Windows;
using System.Windows.Controls;

namespace weldeRel.GUI.Client
{
    /// <summary>
    /// A dialog that shows a long error or result text (for example one line per failed item) in
    /// a scrollable, selectable box with a Close button.
    /// </summary>
    public class WindowExceptionViewer : Window
    {
        private readonly TextBox _txtMessage;

        public WindowExceptionViewer()
        {
            Width = 500;
            Height = 350;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;

            _txtMessage = new TextBox
            {
                IsReadOnly = true,
                TextWrapping = TextWrapping.Wrap,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                Margin = new Thickness(10)
            };
            var btnClose = new Button { Content = "Close", MinWidth = 75, Margin = new Thickness(10), HorizontalAlignment = HorizontalAlignment.Right, IsCancel = true, IsDefault = true };
            btnClose.Click += (s, e) => Close();

            var panel = new DockPanel();
            DockPanel.SetDock(btnClose, Dock.Bottom);
            panel.Children.Add(btnClose);
            panel.Children.Add(_txtMessage);
            Content = panel;
        }

        /// <summary>
        /// Shows message as a dialog.
        /// </summary>
        public bool? ShowDialog(string message)
        {
            _txtMessage.Text = message;
            return ShowDialog();
        }

        public static void Show(Window owner, string message)
        {
            Show(owner, message, string.Empty);
        }

        public static void Show(Window owner, string message, string title)
        {
            var viewer = new WindowExceptionViewer { Title = title };
            if (owner != null && owner.IsLoaded)
                viewer.Owner = owner;
            viewer.ShowDialog(message);
        }
    }
}
