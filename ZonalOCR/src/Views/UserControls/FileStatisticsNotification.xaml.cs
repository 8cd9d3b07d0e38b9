/*
 * User control whose code only loads its XAML and exposes its DataContext as a
 * FileStatisticsModel, or null for any other type.
 */
using System.Windows.Controls;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Views.UserControls
{
	/// <summary>
	/// Логика взаимодействия для FileStatisticsNotification.xaml
	/// </summary>
	public partial class FileStatisticsNotification : UserControl
	{
		private FileStatisticsModel FileStatisticsModel
		{
			get => DataContext as FileStatisticsModel;
		}

		public FileStatisticsNotification()
		{
			InitializeComponent();
		}

	}
}
