/*
 * A static constructor sets the UI culture from two settings before any App is created.
 */
using System.Configuration;
using System.Windows;
using System.Globalization;
using System.Threading;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        static App()
        {
            try
            {
                // bool.Parse throws on a missing or non-boolean useculture value, and an unknown
                // culture name throws too; the empty catch absorbs both.
                bool b = bool.Parse( ConfigurationManager.AppSettings["useculture"] );
                if( b == true )
                {
                    string cultureName = ConfigurationManager.AppSettings["culture"];
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo( cultureName );
                }
            }
            catch
            { //Use the current thread's locale (NO-OP)
            }      
        }
    }
}
