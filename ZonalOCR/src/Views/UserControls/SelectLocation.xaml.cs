/*
 * Code-behind for the location selection view; the constructor only loads its XAML-defined
 * content, with no added logic.
 */
using System.Windows.Controls;
using weldeRel.Data.Profiling;

namespace ZonalOCR.Views.UserControls
{
    /// <summary>
    /// Interaction logic for SelectLocation.xaml
    /// </summary>
    public partial class SelectLocation 
    {
        #region Constructors

        public SelectLocation()
        {
            InitializeComponent();
        }

        #endregion Constructors
    }
}
