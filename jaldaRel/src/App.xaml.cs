using System.Windows;

namespace jaldaRel
{
    /// <summary>
    /// Interaction logic for App.xaml: the QuickBooks add-in options open MainWindow, started by the
    /// add-in's Settings menu item.
    /// </summary>
    public partial class App : Application
    {
    }
}
