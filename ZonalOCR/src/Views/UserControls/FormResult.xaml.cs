using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для FormResult.xaml
	/// </summary>
	public partial class FormResult : UserControl
	{
		/// <summary>
		/// Result display is defined in XAML.
		/// </summary>
		public FormResult()
		{
			InitializeComponent();
		}

	}
}
