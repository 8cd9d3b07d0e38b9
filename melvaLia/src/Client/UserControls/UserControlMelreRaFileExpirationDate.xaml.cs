using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Picks the date a file (or all files) uploaded to MelreRa expires. DateTime.MinValue stands
    /// for no expiration date, and an empty picker saves it.
    /// </summary>
    public partial class UserControlMelreRaFileExpirationDate : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Holds the starting value until Save, so callers read it only after a true result.
        /// </summary>
        public DateTime ExpirationDate { get; set; }

        public UserControlMelreRaFileExpirationDate(DateTime expirationDate)
        {
            InitializeComponent();

            ExpirationDate = expirationDate;
            dpExpirationDate.SelectedDate = expirationDate == DateTime.MinValue ? (DateTime?)null : expirationDate;
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Copied before CloseOutAction so the listener reads the new value.
            ExpirationDate = dpExpirationDate.SelectedDate ?? DateTime.MinValue;

            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(false);
            }
        }

        #region [IClosableInPageControl]
        public event Action<bool> CloseOutAction;

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return StringExt.GetStringFromResource("UserControlMelreRaExpirationDateForFileTitle"); }
            set { }
        }
        #endregion
    }
}
