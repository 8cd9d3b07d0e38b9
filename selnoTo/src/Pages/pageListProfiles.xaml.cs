/*
 * Thin page around ucListProfiles that exposes the control's active profile, selected profiles and
 * refresh, so callers can reach the list through the page.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using weldeRel.GUI.Client;
using System.Windows;

namespace selnoTo.Pages
{
    /// <summary>
    /// Interaction logic for pageListProfiles.xaml
    /// </summary>
    public partial class pageListProfiles : Page
    {
        public pageListProfiles()
        {
            InitializeComponent();
        }

        public AldenoProfileModel GetActiveProfile()
        {
            return ucListProfiles.GetActiveProfile();
        }

        public List<AldenoProfileModel> GetSelectedProfiles()
        {
            return ucListProfiles.GetSelectedProfiles();
        }

        /// <summary>
        /// Runs synchronously on the calling thread, unlike RefreshUsers on the users page.
        /// </summary>
        public void RefreshProfiles()
        {
            ucListProfiles.RefreshProfiles();
        }
    }
}
