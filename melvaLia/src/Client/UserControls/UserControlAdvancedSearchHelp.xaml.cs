/*
 * Shows an HTML search-help page from the client install directory in a frame and signals closing
 * by raising its close event with false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlAdvancedSearchHelp.xaml
    /// </summary>
    public partial class UserControlAdvancedSearchHelp : UserControl, IClosableInPageControl
    {
        public System.Windows.Window CurentWindow { get; set; }

        /// <summary>
        /// The empty default handler lets the event be raised without a null check when nobody has
        /// subscribed.
        /// </summary>
        public event Action<bool> CloseOutAction = b => { };

        public UserControlAdvancedSearchHelp()
        {
            this.InitializeComponent();
            string helpFileName = Path.Combine(weldeRel.Install.AldenoInstalls.Instance.Client.InstallDir, "searchhelp.htm");
            // The Uri constructor throws on a relative path, so the install directory must be
            // absolute.
            frmSearchHelpFile.Source = new Uri(helpFileName);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOutAction(false);
        }
        
        /// <summary>
        /// Assignments are discarded; the title is always read from the resource string.
        /// </summary>
        public string Title { get { return weldeRel.Ext.StringExt.GetStringFromResource("SearchHelpTitle"); } set { } }
    }
}
