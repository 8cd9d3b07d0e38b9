using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для SortAndFilter.xaml
	/// </summary>
	public partial class SortAndFilter : UserControl
	{
		/// <summary>
		/// Sort and filter controls are defined in XAML.
		/// </summary>
		public SortAndFilter()
		{
			InitializeComponent();
		}
	}
}
