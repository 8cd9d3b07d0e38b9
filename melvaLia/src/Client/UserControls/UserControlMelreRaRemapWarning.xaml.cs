/*
 * Shows a warning panel with two help links and a restore action, and reports how it was dismissed
 * through CloseOutAction. Closing reports false; restoring runs the main window's restore command
 * and then reports true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.GUI;
using weldeRel.Ext;
using weldeRel.Util;
using melvaLia.GUI.Client.UserControls;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaRemapWarning : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Starts as an empty lambda, so the handlers can raise the event without a null check.
        /// </summary>
        public event Action<bool> CloseOutAction = b => { };        

        public UserControlMelreRaRemapWarning()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static fields, so both URLs are read from resources once, when the type is first used,
        /// and are shared by every instance.
        /// </summary>
        private static string urlRemapVideo = "MelreRaRemapVideoUrl".GetStringFromResource();
        private static string urlContactSupport = "MelreRaRemapContactSupport".GetStringFromResource();

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        private void lnkRemapVideo_Click(object sender, RoutedEventArgs e)
        {
            AldenoUtil.LaunchWebSite(urlRemapVideo);
        }

        private void lnkContactSupport_Click(object sender, RoutedEventArgs e)
        {
            AldenoUtil.LaunchWebSite(urlContactSupport);
        }

        public Window CurentWindow { get; set; }

        public string Title { get { return "MelreRaVirtualDrawerMappings".GetStringFromResource(); } set { }}

        private void btnRestoreMappings_Click(object sender, RoutedEventArgs e)
        {
            // The restore command runs only if a main window exists, but CloseOutAction(true) is
            // raised either way.
            if (Application.Current.MainWindow != null)
            {
                aldenoCommands.RestoreMelreRaFolderMappings.Execute(null, Application.Current.MainWindow);
            }
            CloseOutAction(true);
        }
    }
}
