/*
 * Supplies the About settings page with its caption, link addresses read from resource strings and
 * the running assembly's file version. The page-navigation command takes an address as its
 * parameter and hands it to the shell to open.
 */
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf;
using Resources = ZonalOCR.Properties.Resources;

namespace ZonalOCR.ViewModels
{
    public class AboutSettingsModel : MenuItemViewModel
    {
        public ICommand NavigateToPage { get; set; }

        public ICommand NavigateToSupport { get; set; }

        public AboutSettingsModel()
        {
            NavigateToPage = new RelayCommand<string>(NavigateToPageCommand);
        }

        public override string Caption
        {
            get { return Resources.Settings_Caption_About; }
        }

        public string HomePageUrl
        {
            get { return Resources.sybeLix_Homepage; }
        }

        public string SupportUrl
        {
            get { return Resources.sybeLix_Support; }
        }

        public string Version
        {
            get
            {
                // Reads the file version from the executing assembly's file on disk each time the
                // property is read; the value is not cached.
                return FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
            }
        }

        public string VersionInfoUrl
        {
            get { return Resources.sybeLix_VersionInfo; }
        }

        private void NavigateToPageCommand(string url)
        {
            Process.Start(new ProcessStartInfo(url));
        }
    }
}
