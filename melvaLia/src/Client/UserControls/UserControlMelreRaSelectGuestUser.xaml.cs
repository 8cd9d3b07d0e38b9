/*
 * Lets the user pick one guest user from a grid when several share the same login, then reports
 * the outcome through CloseOutAction. The constructor chooses between two layouts. With
 * showCancel, the drawer, skip and stop controls are hidden. Otherwise the drawer text and the
 * skip and stop buttons are shown, and Cancel is hidden. The passed list is copied into an
 * observable collection that is bound as the grid's data source. When the event fires with true,
 * the host reads SelectedGuestUserView; when it fires with false, the host can check Stop to tell
 * the stop button apart from skip or cancel.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

using Infragistics.Windows.DataPresenter;

using weldeRel.GUI;
using weldeRel.Ext;


namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlMelreRaSelectGuestUser : UserControl, IClosableInPageControl 
    {
        public event Action<bool> CloseOutAction;

        /// <summary>
        /// Set only by btnSelect_Click from the first selected grid record, and otherwise left
        /// null.
        /// </summary>
        public SdGuestUserView SelectedGuestUserView { get; set; }

        /// <summary>
        /// Becomes true only in btnStop_Click; skip and cancel also raise CloseOutAction(false), so
        /// this flag is what distinguishes stop from them.
        /// </summary>
        public bool Stop { get; set; }

        /// <summary>
        /// The grid is bound to this instance, so replacing it would detach the grid; items are
        /// added to it after binding.
        /// </summary>
        public ObservableCollection<SdGuestUserView> guestUserViews = new ObservableCollection<SdGuestUserView>();

        public UserControlMelreRaSelectGuestUser(List<SdGuestUserView> guestUserViews, string drawer, bool showCancel = false)
        {
            InitializeComponent();

            Stop = false;
            if (showCancel)
            {
                this.txtInfo.Text = "MelreRaMultipleUsersSameLogin".GetStringFromResource();
                this.dpnlDrawer.Visibility = Visibility.Collapsed;
                this.btnSkipMapping.Visibility = Visibility.Collapsed;
                this.btnStop.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.txtInfo.Text = "MelreRaMultipleUsersSameLogin".GetStringFromResource();
                this.txtDrawer.Text = drawer;
                this.btnCancel.Visibility = Visibility.Collapsed;
            }
            // The binding happens before loading; the collection's change notifications let the
            // grid show the items added next.
            this.xamDataGrid.DataSource = this.guestUserViews;
            LoadGuestUsers(guestUserViews);
        }

        private void LoadGuestUsers(List<SdGuestUserView> guestUserViews)
        {
            foreach(SdGuestUserView guestUserView in guestUserViews)
            {
                this.guestUserViews.Add(guestUserView);
            }
        }

        private void btnSkipMapping_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            if (xamDataGrid.SelectedItems.Records.Count > 0)
            {
                // When several records are selected, only the first one is used.
                SelectedGuestUserView = (xamDataGrid.SelectedItems.Records[0] as DataRecord).DataItem as SdGuestUserView;
                if (CloseOutAction != null)
                {
                    CloseOutAction(true);
                }
            }
            else
            {
                // Shown in black as a non-error message, and the control stays open so the user
                // can select a row.
                ShowMessage("Please select a guest user", false);
            }
        }

        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Stop = true;
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        private void ShowMessage(string message, bool isErrorMessage)
        {
            txtMessage.Text = message;
            if (isErrorMessage)
            {
                txtMessage.Foreground = System.Windows.Media.Brushes.Red;
            }
            else
            {
                txtMessage.Foreground = System.Windows.Media.Brushes.Black;
            }

            pnlMessage.Visibility = Visibility.Visible;
        }

        private void ClearMessages()
        {
            pnlMessage.Visibility = Visibility.Collapsed;
            txtMessage.Text = "";
        }

        #region IClosableInPageControl

        public System.Windows.Window CurentWindow { get; set; }

        public string Title
        {
            get
            {
                return "MelreRaGuestUsers".GetStringFromResource();
            }
            set
            {

            }
        }

        public delegate void DialogClosingDelegate();

        #endregion

        
    }
}
