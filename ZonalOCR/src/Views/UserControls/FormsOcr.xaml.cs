using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для FormsOcr.xaml
	/// </summary>
	public partial class FormsOcr : UserControl
	{
		/// <summary>
		/// Layout is defined in XAML.
		/// </summary>
		public FormsOcr()
		{
			InitializeComponent();
		}
	}
}
