using System;
using System.Windows;
using System.Windows.Controls;

using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.GUI;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Edits the retention of a document, cabinet, profile or workflow action: a fixed date or a
    /// period (years, months, days), the suggested action and the delete and modify protection.
    /// The fields are bound to Doc, so edits go straight to it. Opened on its own with a document
    /// (Edit Retention) it shows OK and Cancel; embedded in another editor it has none.
    /// </summary>
    public partial class UserControlEditDocRetention : UserControl, IClosableInPageControl
    {
        private IDocumentRetention _doc;
        private bool _forceEnabled;

        public event Action<bool> CloseOutAction = delegate { };

        public UserControlEditDocRetention()
        {
            InitializeComponent();
            cmbSuggestedAction.ItemsSource = new[] { SuggestedRetentionAction.None, SuggestedRetentionAction.Move, SuggestedRetentionAction.Copy, SuggestedRetentionAction.Purge };
            pnlRetention.IsEnabled = false;
        }

        public UserControlEditDocRetention(IDocumentRetention doc)
            : this()
        {
            Doc = doc;
            pnlCloseButtons.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The retention edited; without one the fields stay disabled unless ForceEnableRetention
        /// was called.
        /// </summary>
        public IDocumentRetention Doc
        {
            get
            {
                return _doc;
            }
            set
            {
                _doc = value;
                DataContext = value;
                pnlRetention.IsEnabled = _forceEnabled || value != null;
            }
        }

        /// <summary>
        /// Cabinets and profiles hold a period counted from when a file is stored, so the fixed
        /// date is hidden.
        /// </summary>
        public void LoadForCabinet()
        {
            HideRetentionDatePicker();
            pnlPeriod.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// The retention wizard gives the moved or copied files one fixed date, so the period is
        /// hidden.
        /// </summary>
        public void LoadForRetentionWizard()
        {
            pnlDate.Visibility = Visibility.Visible;
            pnlPeriod.Visibility = Visibility.Collapsed;
        }

        public void HideRetentionDatePicker()
        {
            pnlDate.Visibility = Visibility.Collapsed;
        }

        public void HideControlButtons()
        {
            pnlControlButtons.Visibility = Visibility.Collapsed;
        }

        public void ForceEnableRetention()
        {
            _forceEnabled = true;
            pnlRetention.IsEnabled = true;
        }

        /// <summary>
        /// Removes the retention: no date (MinValue), no period, no suggested action and no
        /// protection.
        /// </summary>
        private void btnClearRetention_Click(object sender, RoutedEventArgs e)
        {
            if (_doc == null)
                return;

            _doc.RetentionDate = DateTime.MinValue;
            _doc.RetentionDateYears = 0;
            _doc.RetentionDateMonths = 0;
            _doc.RetentionDateDays = 0;
            _doc.RetentionSuggestedAction = SuggestedRetentionAction.None;
            _doc.RetentionProtectDelete = false;
            _doc.RetentionProtectModify = false;

            // Rebinds, since not every retention model raises a change for each field.
            DataContext = null;
            DataContext = _doc;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(false);
        }

        /// <summary>
        /// The caller saves the edited retention when the control closes with true.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            CloseOutAction(true);
        }

        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Retention"; }
            set { }
        }

        #endregion
    }
}
