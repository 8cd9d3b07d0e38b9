using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для FilePages.xaml
	/// </summary>
	public partial class FilePages : UserControl
	{
		/// <summary>
		/// Page display is defined in XAML.
		/// </summary>
		public FilePages()
		{
			InitializeComponent();
		}
	}
}
