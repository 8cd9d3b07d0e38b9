using System.Windows;
using weldeRel;

namespace welnevio
{
    /// <summary>
    /// Interaction logic for App.xaml. Started without arguments (the Start menu) it shows the print
    /// wait settings; started by the printer or Send To with a file it processes that print job,
    /// showing the wait countdown, and exits.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length == 0)
            {
                new Window1().Show();
                return;
            }

            // The countdown dialogs open and close one after another; none of them ends the app.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            BrandingUtil.LoadBrandedStringDictionary("welnevio");

            PrintManagerCode pmc = new PrintManagerCode();
            pmc.TimerDialog = seconds => new WindowWaitTimer().ShowDialog(seconds);
            pmc.ProcessPrintJob(e.Args);

            Shutdown();
        }
    }
}
