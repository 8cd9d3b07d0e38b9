using System.Windows;

namespace welteRen
{
    /// <summary>
    /// Interaction logic for App.xaml: the client uninstaller opens MainWindow, which asks for
    /// confirmation before it uninstalls.
    /// </summary>
    public partial class App : Application
    {
    }
}
