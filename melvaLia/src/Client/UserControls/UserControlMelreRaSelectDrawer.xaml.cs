/*
 * Shows a grid of drawers that share a name or a guest user and lets the user pick one, skip,
 * cancel or stop. The constructor picks the explanatory text by whether a guest user name is
 * given, binds the grid to duplicateDrawers and then fills that collection. Each way out raises
 * CloseOutAction: true only after a drawer has been stored in SelectedDrawer, and false otherwise.
 * The stop button sets Stop before it raises false, so a host can tell stopping apart from
 * skipping or cancelling.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Infragistics.Windows.DataPresenter;
using weldeRel.Classes;
using weldeRel.Classes.Util.MelreRa;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlMelreRaSelectDrawer.xaml
    /// </summary>
    public partial class UserControlMelreRaSelectDrawer : UserControl, IClosableInPageControl
    {
        #region Events
        public delegate void DialogClosingDelegate();
        /// <summary>
        /// The bool is true only when SelectedDrawer has been set by the select button; every other
        /// button passes false.
        /// </summary>
        public event Action<bool> CloseOutAction;
        public event DialogClosingDelegate DialogClosing;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public UserControlMelreRaSelectDrawer(List<SdFolder> drawers, string guestUser)
        {
            InitializeComponent();
            this.Stop = false;
            // A null or empty guest user means the drawers clash by name, so the guest user row is
            // hidden; otherwise the guest user is shown.
            if (string.IsNullOrEmpty(guestUser))
            {
                this.txtInfo.Text = weldeRel.Ext.StringExt.GetStringFromResource("MelreRaMultipleSameName");
                this.dpnlGuestUser.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.txtInfo.Text = weldeRel.Ext.StringExt.GetStringFromResource("MelreRaMultipleSameGuestUser");
                this.txtGuestUser.Text = guestUser;
            }
            // duplicateDrawers is already built by its field initializer at this point, and as an
            // ObservableCollection it pushes each later Add into the grid.
            this.xamDataGrid.DataSource = duplicateDrawers;
            this.LoadDrawers(drawers);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets the selected drawer.
        /// </summary>
        /// <value>The selected drawer.</value>
        public SdFolder SelectedDrawer { get; set; }

        /// <summary>
        /// Gets or sets the CurentWindow to which this user Control is added.
        /// </summary>
        /// <value>The current window.</value>
        public Window CurentWindow { get; set; }

        /// <summary>
        /// Gets the window title.
        /// </summary>
        /// <value>The window title.</value>
        public string Title { get { return "MelreRa Drawers"; } set { } }
        #endregion

        #region Loading Data
        /// <summary>
        /// Appends each drawer to the bound collection in list order, so it shows up in the grid in
        /// that order.
        /// </summary>
        private void LoadDrawers(List<SdFolder> drawers)
        {
            foreach (SdFolder drawer in drawers)
            {
                this.duplicateDrawers.Add(drawer);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Skipping closes the control without a selection, the same way cancelling does.
        /// </summary>
        private void btnSkipMapping_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseOutAction != null)
            {
                this.CloseOutAction(false);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (this.CloseOutAction != null)
            {
                this.CloseOutAction(false);
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Only the first selected record is used, even if several are selected.
            if (this.xamDataGrid.SelectedItems.Records.Count > 0)
            {
                DataRecord record = this.xamDataGrid.SelectedItems.Records[0] as DataRecord;
                this.SelectedDrawer = record.DataItem as SdFolder;
                if (this.CloseOutAction != null)
                {
                    this.CloseOutAction(true);
                }
            }
            else
            {
                // With nothing selected the control stays open and shows a hint in plain black
                // rather than error red.
                this.ShowMessage("Please select a drawer to map", false);
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            // Set before the event is raised so a handler that reads Stop already sees true.
            this.Stop = true;
            if (this.CloseOutAction != null)
            {
                this.CloseOutAction(false);
            }
        }
        #endregion

        #region Methods

        public ObservableCollection<SdFolder> duplicateDrawers = new ObservableCollection<SdFolder>();
        /// <summary>
        /// Puts the text in the message panel, chooses red for errors and black otherwise, and
        /// makes the panel visible.
        /// </summary>
        private void ShowMessage(string message, bool isErrorMessage)
        {
            this.txtMessage.Text = message;
            if (isErrorMessage)
            {
                this.txtMessage.Foreground = Brushes.Red;
            }
            else
            {
                this.txtMessage.Foreground = Brushes.Black;
            }
            this.pnlMessage.Visibility = System.Windows.Visibility.Visible;
        }

        private void ClearMessages()
        {
            this.pnlMessage.Visibility = System.Windows.Visibility.Collapsed;
            this.txtMessage.Text = "";
        }

        /// <summary>
        /// False after construction and set to true only by the stop button.
        /// </summary>
        public bool Stop
        {
            get;
            set;
        }
        #endregion
    }
}
