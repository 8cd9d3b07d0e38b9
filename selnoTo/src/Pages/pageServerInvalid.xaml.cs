/*
 * Builds a page whose content comes entirely from its markup; the code behind adds no behavior of
 * its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace selnoTo.Pages
{
    /// <summary>
    /// Interaction logic for pageServerInvalid.xaml
    /// </summary>
    public partial class pageServerInvalid : System.Windows.Controls.Page
    {
        public pageServerInvalid()
        {
            InitializeComponent();
        }
    }
}
