using System;
using System.Diagnostics;
using System.Windows;
using weldeRel;
using weldeRel.Classes;
using weldeRel.Ext;
using weldeRel.Util;

namespace selnoTo
{
    /// <summary>
    /// Starts the client: one instance per user. A second start hands its arguments to the
    /// running client (ClientTasks NewWindow) and ends; the first shows the splash screen, loads
    /// the branded strings and opens the main window with the start-up arguments (.efm file or
    /// client API XML).
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            if (IsAnotherInstanceRunning())
            {
                try
                {
                    using (ClientTasksClient client = ServerTaskClientExt.GetClientTaskClient())
                    {
                        client.NewWindow(e.Args);
                    }
                }
                catch (Exception ex)
                {
                    DebugLogger.WriteExceptionWithComments(ex, "Handing the start-up arguments to the running client");
                }
                Shutdown();
                return;
            }

            // Inserted in front of the theme dictionary, which stays last for SetTheme.
            BrandingUtil.LoadBrandedStringDictionary("selnoTo");
            SplashScreen.ShowSplashScreen();

            // The commands are read before the window is built, so its first login handles them.
            winMainWindow.CheckForStartupCommands(e.Args);

            var mainWindow = new winMainWindow();
            MainWindow = mainWindow;
            mainWindow.Loaded += (s, a) =>
            {
                if (SplashScreen.Instance != null)
                {
                    SplashScreen.Instance.Close();
                    SplashScreen.Instance = null;
                }
            };
            mainWindow.Show();
        }

        private static bool IsAnotherInstanceRunning()
        {
            Process current = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // Only the current user's client counts: the ClientTasks pipe is per user.
                if (process.Id != current.Id && process.SessionId == current.SessionId)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
