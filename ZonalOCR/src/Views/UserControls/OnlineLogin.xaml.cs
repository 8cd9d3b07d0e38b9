/*
 * Code-behind for a login user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
    public partial class OnlineLogin : UserControl
    {
        public OnlineLogin()
        {
            InitializeComponent();
        }
    }
}
