using System.Windows.Controls;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для FileList.xaml
	/// </summary>
	public partial class FileList : UserControl
	{
		/// <summary>
		/// List contents are defined in XAML.
		/// </summary>
		public FileList()
		{
			InitializeComponent();
		}
	}
}
