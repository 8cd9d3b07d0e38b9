using System;
using System.Windows;
using Microsoft.Win32;
using weldeRel;

namespace brisaRex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The branded strings are loaded here, before any GetStringFromResource call made by
            // the setup.
            BrandingUtil.LoadBrandedStringDictionary("brisaRex");

            // Each child reports completion through a delegate; every handler here simply closes
            // the window, whatever the outcome.
            ucSetupQuickBooks.Completed = SetupQuickBooks_Completed;
            ucInstallQuickBooks.Completed = QuickBooksInstall_Completed;
            ucUpdateAddin.Completed = QuickBooksUpdate_Completed;
        }

        /// <summary>
        /// Handle when the window has loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded( object sender, RoutedEventArgs e )
        {
            // GetCommandLineArgs puts the executable path at index 0, so a bare launch has length
            // 1 and is treated the same as "-i".
            string[] args = Environment.GetCommandLineArgs();
            if ( args.Length == 1 || args[1] == "-i" )
            {
                ucInstallQuickBooks.Visibility = System.Windows.Visibility.Visible;
                ucInstallQuickBooks.Install( );
            }
            else if ( args[1] == "-u" )
            {
                ucSetupQuickBooks.Visibility = System.Windows.Visibility.Visible;
                ucSetupQuickBooks.RunUninstall( );
            }
            else if ( args[1] == "-update" )
            {
                ucUpdateAddin.Visibility = System.Windows.Visibility.Visible;
            }
            else if ( args[1] == "-removeold" )
            {
                // Runs the legacy unregister synchronously on the UI thread with no progress view,
                // then closes without reporting the result.
                LegacyAddinUninstaller.Unregister();
                Close();
            }
            else
            {//invalid command line
            }
        }

        /// <summary>
        /// Handle when the Install QuickBooks user control has completed.
        /// </summary>
        private void QuickBooksInstall_Completed( )
        {
            Close( );
        }

        /// <summary>
        /// Handle when the Setup QuickBooks user control has completed.
        /// </summary>
        /// <param name="success"></param>
        private void SetupQuickBooks_Completed( bool success )
        {
            Close();
        }

        /// <summary>
        /// Handle when the Update Addin user control has been closed/completed its task.
        /// </summary>
        private void QuickBooksUpdate_Completed( )
        {
            Close( );
        }
    }
}
