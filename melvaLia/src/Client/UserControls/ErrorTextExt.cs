using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Lets a control show a message in its error line (a TextBlock that starts collapsed) as
    /// txtError.ShowText(message).
    /// </summary>
    internal static class ErrorTextExt
    {
        public static void ShowText(this TextBlock block, string message)
        {
            block.Text = message;
            block.Visibility = Visibility.Visible;
        }
    }
}
