using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlUserSelectCustomDataPath.xaml
    /// </summary>
    public partial class UserControlUserSelectCustomDataPath : UserControl, IClosableInPageControl
    {
        public UserControlUserSelectCustomDataPath(List<string> dataPaths)
        {
            // DataContext is set to the control itself so the ListBox's SelectedItem binding
            // writes the chosen entry into SelectedPath.
            DataContext = this;
            InitializeComponent();
            lbxDataPaths.ItemsSource = dataPaths;
        }

        /// <summary>
        /// Stays null until the user selects an entry, so a caller reading it after OK must allow
        /// for no selection.
        /// </summary>
        public string SelectedPath { get; set; }

        /// <summary>
        /// Handles the Click event of the btnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        /// <summary>
        /// Handles the Click event of the btnOK control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        #region IClosableInPageControl Members
        /// <summary>
        /// Starts with an empty handler so raising it never throws when no caller has subscribed;
        /// true means OK, false means Cancel.
        /// </summary>
        public event Action<bool> CloseOutAction = b => { };

        public Window CurentWindow { get; set; }
        #endregion

        private String _title = StringExt.GetStringFromResource("SelectCustomDataPath");

        public String Title
        {
            get { return _title; }
            set { _title = value; }
        }

    }
}
