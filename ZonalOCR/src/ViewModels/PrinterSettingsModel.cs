/*
 * Backs the printer settings page. AutoRunOcr and DisplayMode mirror Settings.Default, are written
 * back by StorePrinterSettingsModel, and are the only values IsChanged compares. SilentModeEnabled
 * is not stored; SettingsModel sets it from the general processing behavior. Uninstall runs the
 * installer with elevation and then refreshes the button that invoked it, so IsInstalled is read
 * again.
 */
using ZonalOCR.Constants;
using ZonalOCR.Helpers;
using ZonalOCR.Properties;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;

namespace ZonalOCR.ViewModels
{
    public class PrinterSettingsModel : MenuItemViewModel
    {
        /// <summary>
        /// Starts as true, but SettingsModel overwrites it with the stored value when it creates
        /// the shared instance.
        /// </summary>
        private bool autoRunOcr = true;
        
        private MainWindowMode displayMode;

        public ICommand Uninstall { get; set; }

        public ICommand SaveSettings { get; set; }

        private bool silentModeEnabled;

        public PrinterSettingsModel()
        {
            Uninstall = new RelayCommand<Button>(UninstallCommand);
            SaveSettings = new RelayCommand(SaveSettingsCommand);
        }

        public bool AutoRunOcr
        {
            get
            {
                return autoRunOcr;
            }

            set
            {
                if (autoRunOcr != value)
                {
                    autoRunOcr = value;
                    this.RaisePropertyChanged(() => AutoRunOcr);
                }
            }
        }
        
        public MainWindowMode DisplayMode
        {
            get
            {
                return displayMode;
            }

            set
            {
                if (displayMode != value)
                {
                    displayMode = value;
                    this.RaisePropertyChanged(() => DisplayMode);
                }
            }
        }

        public bool SilentModeEnabled
        {
            get
            {
                return silentModeEnabled;
            }
            set
            {
                if (silentModeEnabled != value)
                {
                    silentModeEnabled = value;
                    this.RaisePropertyChanged(() => SilentModeEnabled);
                }
            }
        }

        public bool IsInstalled
        {
            get
            {
                // Queried on every read rather than cached, so refreshing a binding to it reflects
                // an uninstall.
                return RegistryAndPathUtils.PrinterPath.IsPrinterWasInstalledBefore();
            }
        }
        
        public bool IsChanged
        {
            get
            {
                // DisplayMode can also be changed by SettingsModel, which saves it at once, so
                // such a change never counts as unsaved here.
                return !(Settings.Default.AutoRunOcr == AutoRunOcr &&
                     Settings.Default.DisplayMode == DisplayMode);
            }
        }

        public override string Caption
        {
            get
            {
                return Resources.Settings_Caption_PrinterSettings;
            }
        }

        private void UninstallCommand(Button sender)
        {
            // Runs the installer executable from the folder holding this assembly; the runas verb
            // together with shell execute requests elevation.
            Process process = new Process();
            process.StartInfo.FileName = "ZonalOcrPrinterInstall.exe";
            var location = Assembly.GetExecutingAssembly().Location;
            process.StartInfo.WorkingDirectory = Path.GetDirectoryName(location);
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.Verb = "runas";
            try
            {
                process.Start();

                // Polls every 20 ms, blocking the calling thread until the installer exits.
                while (!process.HasExited)
                {
                    Thread.Sleep(20);
                }

                if (process.HasExited)
                {
                    // Re-reads the button's Content binding so its text reflects the new
                    // installation state.
                    sender.GetBindingExpression(ContentControl.ContentProperty).UpdateTarget();
                }
            }
            catch (Exception e)
            {
                // Any failure to start or wait, including a refused elevation prompt, is logged
                // and goes no further.
                ZonalOcrLogger.Logger.Error(e);
            }
        }

        private void SaveSettingsCommand()
        {
            StorePrinterSettingsModel();
            NoteHelper.ShowNote(Resources.Settings_SavedMessage);
        }

        public void StorePrinterSettingsModel()
        {
            Settings.Default.AutoRunOcr = AutoRunOcr;
            Settings.Default.DisplayMode = DisplayMode;
            Settings.Default.Save();
        }
    }
}
