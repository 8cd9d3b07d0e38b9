/*
 * A WPF page that lays out a folder content grid, a document profile pane and a details pane in a
 * grid with a row splitter and a column splitter, and forwards selection, callbacks and column
 * settings to the content area control. When the content area raises PropertyChanged for its
 * active view item, the item's document is pushed into the profile and details panes. The show and
 * hide methods collapse rows and columns to zero while keeping their last nonzero size in fields,
 * so showing a pane again brings back its old size. Divider tracks stay open only when both
 * neighbours have size, and sizes go to and from UserSettings as star values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using weldeRel.GUI;
using weldeRel.Data;
using melvaLia.GUI;
using melvaLia.GUI.Client;
using weldeRel.Settings;
using weldeRel.Commands;
using System.Windows.Controls.Primitives;

namespace selnoTo.Pages
{
    /// <summary>
    /// Interaction logic for pageContentViewArea.xaml
    /// </summary>
    public partial class pageContentViewArea : Page
    {
        /// <summary>
        /// Setting the node also pushes its document into the profile and detail panes; a null
        /// node, or a Doc that is not a AldenoDocModel, clears both panes.
        /// </summary>
        public IAldenoTreeViewContentLoadable ActiveTreeNode {
            get
            {
                return ucFolderContentArea.ActiveTreeNode;
            }
            set
            {
                ucFolderContentArea.ActiveTreeNode = value;
                AldenoDocModel doc = value != null ? value.Doc as AldenoDocModel : null;
                ucViewDocProfile.ProfileInfo = doc;
                ucDetails.CurrentItem = doc;
            }
        }

        /// <summary>
        /// Stored only on the content area; the page keeps no copy, so reading it returns whatever
        /// the control currently holds.
        /// </summary>
        public Action<ClientLastActiveWorkArea> ActiveItemChange
        {
            get
            {
                return ucFolderContentArea.ActiveItemChange;
            }
            set
            {
                ucFolderContentArea.ActiveItemChange=value; 
            }
        }

        public Action<ClientLastActiveWorkArea> SelectedItemChange
        {
            get
            {
                return ucFolderContentArea.SelectedItemChange;
            }
            set
            {
                ucFolderContentArea.SelectedItemChange = value;
            }
        }

        public Action<string> FolderViewExpanchionFunction
        {
            get
            {
                return ucFolderContentArea.FolderViewExpanchionFunction;
            }
            set
            {
                ucFolderContentArea.FolderViewExpanchionFunction = value;
            }
        }

        private string _xamTheme = String.Empty;

        /// <summary>
        /// Starts with a no-op handler, so raising the event with no outside subscribers does
        /// nothing instead of failing.
        /// </summary>
        public event Action<List<long>> OnSuccessfulDragItems = (cabinetIDs) => { };
      
        /// <summary>
        /// Each field holds the last nonzero size of a row or column. Collapsing sets the grid
        /// track to 0 and keeps the old length here so that showing the pane again can restore it.
        /// </summary>
        GridLength contentWidth;
        GridLength detailsWidth;
        GridLength contentHeight;
        GridLength profileHeight;
        GridLength dividerHeight;
        GridLength dividerWidth;

        public pageContentViewArea()
        {
            InitializeComponent();

            // This subscription is what keeps the profile and details panes in step with the
            // active item in the grid.
            ucFolderContentArea.PropertyChanged += this.ucFolderContentArea_PropertyChanged;

            ucFolderContentArea.GotFocus += UserControl_GotFocus;
            ucFolderContentArea.OnSuccessfulDragItems += CallOnSuccessfulDragItems;
            grdSplitterColumn.DragCompleted += grdSplitterColumn_DragCompleted;
            grdSplitterRow.DragCompleted += grdSplitterRow_DragCompleted;

            // The CanExecute handler always reports true, so the FocusGridView command is
            // available whenever it reaches this page.
            this.CommandBindings.Add(new CommandBinding(aldenoCommands.FocusGridView, ExecuteFocusGridViewCommand,
                (a, b) => { b.CanExecute = true; }));

            // The sizes defined in XAML must be captured before LoadUserLayout runs, because it
            // falls back to these fields for any setting that is -1 or lower.
            contentWidth = clmContentArea.Width;
            detailsWidth = clmDetailsView.Width;
            contentHeight = rowContentArea.Height;
            profileHeight = rowProfileView.Height;
            dividerHeight = rowDivider.Height;
            dividerWidth = clmDivider.Width;

            LoadUserLayout();

            this.Loaded += pageContentViewArea_Loaded;
        }

        /// <summary>
        /// Passes the content area's drag result on to this page's own subscribers.
        /// </summary>
        void CallOnSuccessfulDragItems(List<long> cabinetIDs)
        {
            if (OnSuccessfulDragItems != null)
                OnSuccessfulDragItems(cabinetIDs);
        }


        /// <summary>
        /// Returns null if the content area control has not been created yet.
        /// </summary>
        public List<AldenoDocDataGridView> SelectedItems
        {
            get
            {
                if (ucFolderContentArea != null)
                {
                    return ucFolderContentArea.SelectedItems;
                }
                return null;
            }
        }

        public List<AldenoDocDataGridView> AllItems
        {
            get
            {
                if (ucFolderContentArea != null)
                {
                    return ucFolderContentArea.AllItems;
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike SelectedItems and AllItems, this property has no null check on the content area.
        /// </summary>
        public AldenoDocDataGridView SelectedViewItem
        {
            get
            {
                return ucFolderContentArea.ActiveViewItem;
            }
        }

        public void SetContentDisplayAreaInActiveColors()
        {
        }

        /// <summary>
        /// Called with ndNavigation whenever the content area gets focus.
        /// </summary>
        public Action<ClientLastActiveWorkArea> GotFocusNotify { get; set; }
        private void GotFocusNotifySetActiveColors(ClientLastActiveWorkArea area)
        {
            if (GotFocusNotify != null)
            {
                GotFocusNotify(area);   
            }
        }
        
        /// <summary>
        /// With no active item, cDoc stays null and SetDisplayedItem ignores it, so the panes keep
        /// showing the previous document. The ActiveTreeNode setter behaves differently and clears
        /// them.
        /// </summary>
        private void LoadActiveViewItemToProfileDisplayArea()
        {
            AldenoDocModel cDoc = null;
            if (SelectedViewItem != null)
            {
                cDoc = SelectedViewItem.GetDoc() as AldenoDocModel;
            }
            SetDisplayedItem(cDoc);
        }

        public void ShowHideWinFormPreviews(bool show)
        {
            ucDetails.ShowHideWinFormPreviews(show);
        }

        /// <summary>
        /// The details pane gets a profile tab only while the separate profile pane is not visible,
        /// so the profile never appears in both places.
        /// </summary>
        public void SetDisplayedItem(AldenoDocModel cDoc)
        {
            if (cDoc != null)
            {
                ucDetails.ShowProfileTab =
                    ucViewDocProfile.Visibility != System.Windows.Visibility.Visible;
                ucViewDocProfile.ProfileInfo = cDoc;
                ucDetails.CurrentItem = cDoc;
            }
        }

        public void ShowHideContentView(bool show)
        {
            ucFolderContentArea.Visibility = (show) ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                if (rowContentArea.Height != contentHeight)
                    rowContentArea.Height = contentHeight;
            }
            else
            {
                // The guard stops a second hide from replacing the saved height with 0. For
                // example, if the row is 2* and gets hidden twice, contentHeight stays 2*.
                if (rowContentArea.Height.Value != 0)
                {
                    contentHeight = rowContentArea.Height;
                    rowContentArea.Height = new GridLength(0);
                }
            }

            // Content and profile share the left column, so a change to either row can open or
            // close the row divider and the whole left column.
            SetRowDividerHeight(show);
            SetColumnWidth();
        }

        public void ShowHideDetailsView(bool show)
        {
            ucDetails.Visibility = (show) ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                if (clmDetailsView.Width != detailsWidth)
                    clmDetailsView.Width = detailsWidth;
            }
            else
            {
                // The same guard as for rows keeps a repeated hide from losing the saved details
                // width.
                if (clmDetailsView.Width.Value != 0)
                {
                    detailsWidth = clmDetailsView.Width;
                    clmDetailsView.Width = new GridLength(0);
                }
            }

            SetColumnDividerWidth(show);
        }

        public void ShowHideProfileView(bool show)
        {
            ucViewDocProfile.Visibility = (show) ? Visibility.Visible : Visibility.Collapsed;
            if (show)
            {
                if (rowProfileView.Height != profileHeight)
                    rowProfileView.Height = profileHeight;
            }
            else
            {
                if (rowProfileView.Height.Value != 0)
                {
                    profileHeight = rowProfileView.Height;
                    rowProfileView.Height = new GridLength(0);                 
                }
            }

            SetRowDividerHeight(show);
            SetColumnWidth();

            // The details pane shows its own profile view exactly when the standalone profile pane
            // is hidden.
            ucDetails.ShowHideProfileView(!show);
        }

        public void ReloadDocumentComments()
        {
            ucDetails.ReloadDocumentComments();
        }

        /// <summary>
        /// The left column stays open while either of its rows has height, and collapses only when
        /// both are 0, keeping its width for later.
        /// </summary>
        private void SetColumnWidth()
        {
            bool show = rowProfileView.Height.Value > 0 || rowContentArea.Height.Value > 0;
            if (show)
            {
                if (clmContentArea.Width != contentWidth)
                    clmContentArea.Width = contentWidth;
            }
            else
            {
                if (clmContentArea.Width.Value != 0)
                {
                    contentWidth = clmContentArea.Width;
                    clmContentArea.Width = new GridLength(0);
                }
            }

            SetColumnDividerWidth(show);
        }

        /// <summary>
        /// The divider is restored only when show is true and both neighbouring columns are
        /// nonzero. In every other case it is collapsed and its width is kept. For example, a show
        /// call while the details column is 0 still collapses the divider.
        /// </summary>
        private void SetColumnDividerWidth(bool show)
        {
            if (show)
            {
                if (clmDetailsView.Width.Value > 0 && clmContentArea.Width.Value > 0)
                {
                    clmDivider.Width = dividerWidth;
                    return;
                }
            }

            if (clmDivider.Width.Value != 0)
            {
                dividerWidth = clmDivider.Width;
                clmDivider.Width = new GridLength(0);
            }
        }

        /// <summary>
        /// This mirrors SetColumnDividerWidth for the divider between the content and profile rows.
        /// </summary>
        private void SetRowDividerHeight(bool show)
        {
            if (show)
            {
                if (rowProfileView.Height.Value > 0 && rowContentArea.Height.Value > 0)
                {
                    rowDivider.Height = dividerHeight;
                    return;
                }
            }

            if (rowDivider.Height.Value != 0)
            {
                dividerHeight = rowDivider.Height;
                rowDivider.Height = new GridLength(0);
            }
        }

        public void ShowHideColumn(ContentGridColumns column, bool show)
        {
            ucFolderContentArea.ShowHideColumn(column, show);
        }

        public void ShowFileSpecificColumns(bool show)
        {
            ucFolderContentArea.ShowFileSpecificColumns(show);
        }

        /// <summary>
        /// A setting above -1 becomes a star length; for example, FolderContentWidth 2 gives 2*. A
        /// value of -1 or lower keeps the current remembered length. Each result is also stored
        /// back in its field so that a later restore uses it.
        /// </summary>
        public void LoadUserLayout()
        {
            double cWidth = UserSettings.Instance.FolderContentWidth;
            double dWidth = UserSettings.Instance.DetailViewWidth;
            double cHeight = UserSettings.Instance.FolderContentHeight;
            double pHeight = UserSettings.Instance.ProfileViewHeight;

            clmContentArea.Width = (cWidth > -1 ? new GridLength(cWidth, GridUnitType.Star) : contentWidth);
            contentWidth = clmContentArea.Width;

            clmDetailsView.Width = (dWidth > -1 ? new GridLength(dWidth, GridUnitType.Star) : detailsWidth);
            detailsWidth = clmDetailsView.Width;

            rowContentArea.Height = (cHeight > -1 ? new GridLength(cHeight, GridUnitType.Star) : contentHeight);
            contentHeight = rowContentArea.Height;

            rowProfileView.Height = (pHeight > -1 ? new GridLength(pHeight, GridUnitType.Star) : profileHeight);
            profileHeight = rowProfileView.Height;
        }

        /// <summary>
        /// A collapsed track has Value 0, so its remembered length is saved instead, and a hidden
        /// pane's size survives. Only the number is written, and LoadUserLayout reads it back as a
        /// star unit. For example, a hidden profile row with profileHeight 3* saves 3.
        /// </summary>
        public void SaveUserLayout()
        {
            UserSettings.Instance.FolderContentWidth = (clmContentArea.Width.Value > 0 ? clmContentArea.Width.Value : contentWidth.Value);
            UserSettings.Instance.DetailViewWidth = (clmDetailsView.Width.Value > 0 ? clmDetailsView.Width.Value : detailsWidth.Value);
            UserSettings.Instance.ProfileViewHeight = (rowProfileView.Height.Value > 0 ? rowProfileView.Height.Value : profileHeight.Value);
            UserSettings.Instance.FolderContentHeight = (rowContentArea.Height.Value > 0 ? rowContentArea.Height.Value : contentHeight.Value);
            ucFolderContentArea.SaveUserLayout();
        }

        private void pageContentViewArea_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Event handlers
        /// </summary>

        void ucFolderContentArea_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property is matched by its exact name string, so a rename on the control would
            // stop the panes from updating.
            if ("ActiveViewItem" == e.PropertyName)
            {
                LoadActiveViewItemToProfileDisplayArea();
            }
        }

        void UserControl_GotFocus(object sender, RoutedEventArgs e)
        {
            GotFocusNotifySetActiveColors(ClientLastActiveWorkArea.ndNavigation);
        }
        
        /// <summary>
        /// A drag changes the star sizes, so the new nonzero values are recorded and later restores
        /// use them. A row at 0 keeps its earlier remembered height.
        /// </summary>
        void grdSplitterRow_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (rowContentArea.Height.Value != 0)
                contentHeight = rowContentArea.Height;

            if (rowProfileView.Height.Value != 0)
                profileHeight = rowProfileView.Height;
        }

        void grdSplitterColumn_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            if (clmDetailsView.Width.Value != 0)
                detailsWidth = clmDetailsView.Width;

            if (clmContentArea.Width.Value != 0)
                contentWidth = clmContentArea.Width;
        }

        public void ExecuteFocusGridViewCommand(object sender, ExecutedRoutedEventArgs e)
        {
            ucFolderContentArea.Focus();
            // Marking the command handled stops it from routing any further.
            e.Handled = true;
        }
    }
}
