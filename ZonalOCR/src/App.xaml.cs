using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using Microsoft.Shell;
using UpdateDbTool;
using ZonalOCR.Constants;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;
using ZonalOCR.Peripherals;
using ZonalOCR.Utils;
using ZonalOCR.Views;

namespace ZonalOCR
{
    /// <summary>
    /// The program: one instance per user session. A second launch hands its arguments (a file from the
    /// printer or the Send-To launcher) to the running instance and ends.
    /// </summary>
    public partial class App : Application, ISingleInstanceApp
    {
        private const string UniqueName = "ZonalOCR_SingleInstance";

        /// <summary>
        /// The tray icon's menu: show the window again, or leave the program after a confirmation.
        /// </summary>
        public static ICommand ShowCommand { get; } = new RelayCommand(() =>
            Messenger.Default.Send(new ChangeMainWindowMode(MainWindowMode.Full)));

        public static ICommand ExitCommand { get; } = new RelayCommand(() =>
        {
            var confirmation = new ConfirmationDialog(ZonalOCR.Properties.Resources.ExitNotification_Caption, ZonalOCR.Properties.Resources.ExitNotification_Text);
            if (confirmation.ShowDialog() == true)
            {
                Current.Shutdown();
            }
        });

        [STAThread]
        public static void Main()
        {
            if (SingleInstance<App>.InitializeAsFirstInstance(UniqueName))
            {
                var application = new App();
                application.InitializeComponent();
                application.Run();

                SingleInstance<App>.Cleanup();
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            log4net.Config.XmlConfigurator.Configure();
            DispatcherHelper.Initialize();

            // The local template store (DataAccess) resolves |DataDirectory| in its connection string.
            AppDomain.CurrentDomain.SetData("DataDirectory", UpdateDbManager.DbFolder);

            if (PostInstallActions.RunPostInstallActions() == PostInstallResult.RestartedAsAdmin)
            {
                // The elevated copy carries on; this one leaves at once.
                SingleInstance<App>.Cleanup();
                Shutdown();
                return;
            }

            // Until the login succeeds the commands wait in PeripheralsCommandsBuffer.
            PeripheralsParametersReceiver.CheckForStartupCommands(Environment.GetCommandLineArgs());

            new LoginWindow().Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ClearResourcesHelper.ClearOnExit();
            base.OnExit(e);
        }

        public bool SignalExternalCommandLineArgs(IList<string> args)
        {
            PeripheralsParametersReceiver.CheckForStartupCommands(args.ToArray());
            return true;
        }
    }
}
