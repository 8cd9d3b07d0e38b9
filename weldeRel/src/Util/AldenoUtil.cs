using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.GUI;

namespace weldeRel.Util
{
    /// <summary>
    /// Hands server errors and file move progress from any thread to the main window, which binds
    /// the matching aldenoCommands (HandleServerError, UpdateFileMoveStatus).
    /// </summary>
    public static class AldenoUtil
    {
        [DllImport("Shell32.dll")]
        private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

        /// <summary>
        /// Raises HandleServerError on the main window with the error as parameter. Without a
        /// running application (a service or a test) the error is only logged.
        /// </summary>
        public static void RunServerErrorHandler(this AldenoServerError error)
        {
            if (error == null)
            {
                return;
            }
            DebugLogger.WriteLine("AldenoUtil", "Server error: " + error.Error);
            RunOnMainWindow(window => aldenoCommands.HandleServerError.Execute(error, (IInputElement)window));
        }

        /// <summary>
        /// Raises UpdateFileMoveStatus on the main window with the progress of one file move.
        /// </summary>
        public static void RunFileMoveStatusUpdateHandler(UpdateFileStatusArgs args)
        {
            RunOnMainWindow(window => aldenoCommands.UpdateFileMoveStatus.Execute(args, (IInputElement)window));
        }

        /// <summary>
        /// Expands or collapses the main window's file move bar.
        /// </summary>
        public static void RunExpandFileMoveBar(bool expanded)
        {
            RunOnMainWindow(window =>
            {
                var status = window as IFileMoveStatus;
                if (status != null)
                {
                    status.SetFileMoveBarExpanded(expanded);
                }
            });
        }

        /// <summary>
        /// Opens the url in the default browser.
        /// </summary>
        public static void LaunchWebSite(string url)
        {
            if (String.IsNullOrWhiteSpace(url))
            {
                return;
            }
            try
            {
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Unable to open the web site " + url);
            }
        }

        /// <summary>
        /// Tells the Windows shell that files changed, so open Explorer windows show the new items.
        /// </summary>
        public static void RefreshWindowsExplorer()
        {
            try
            {
                // SHCNE_ASSOCCHANGED with SHCNF_FLUSH
                SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Unable to refresh Windows Explorer");
            }
        }

        /// <summary>
        /// Only a WPF program has a main window; where PresentationFramework is not loaded (a service,
        /// a test, a runtime without WPF) there is nothing to run an action on. A WPF program has it
        /// loaded from its start, before this class is first used.
        /// </summary>
        private static readonly bool IsWpfProgram =
            AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == "PresentationFramework");

        private static void RunOnMainWindow(Action<object> action)
        {
            if (IsWpfProgram)
            {
                RunOnWpfMainWindow(action);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunOnWpfMainWindow(Action<object> action)
        {
            Application app = Application.Current;
            if (app == null)
            {
                return;
            }
            Dispatcher dispatcher = app.Dispatcher;
            Action run = () =>
            {
                Window window = app.MainWindow;
                if (window != null)
                {
                    action(window);
                }
            };
            if (dispatcher.CheckAccess())
            {
                run();
            }
            else
            {
                dispatcher.BeginInvoke(run);
            }
        }
    }
}
