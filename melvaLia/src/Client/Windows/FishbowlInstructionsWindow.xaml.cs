using System.Windows;

namespace melvaLia.GUI.Client.Windows
{
    /// <summary>
    /// Tells the user how to let the Fishbowl server accept the connection, opened from the
    /// Fishbowl log-in when the server refused it.
    /// </summary>
    public partial class FishbowlInstructionsWindow : Window
    {
        public FishbowlInstructionsWindow()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
