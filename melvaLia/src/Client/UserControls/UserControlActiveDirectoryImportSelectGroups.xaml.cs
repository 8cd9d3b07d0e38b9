/*
 * A WPF in-page control lists directory group models in a grid, lets the user mark all or none for
 * adding through ShouldAdd, and reports OK or Cancel to its host through two events. The grid's
 * items are the caller's own objects, so selections change them directly.
 */
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;
using weldeRel.GUI;
using Infragistics.Windows.Controls;
using System;
using System.Collections.Generic;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    public partial class UserControlActiveDirectoryImportSelectGroups : UserControl, IClosableInPageControl
    {
        public string Title 
        {
            // The title always comes from the resource lookup; the setter discards any assigned
            // value.
            get { return "ActiveDirectoryImportUsersAddGroups".GetStringFromResource(); }
            set { }
        }

        public UserControlActiveDirectoryImportSelectGroups()
        {
            InitializeComponent();
        }

        public UserControlActiveDirectoryImportSelectGroups(List<AldenoActiveDirectoryModel> groups)
            : this()
        {
            // The list itself becomes the data source, so SetAllSelection flips ShouldAdd on the
            // caller's items.
            xamDataGridGroups.DataSource = groups;
        }

        private void SetAllSelection(bool selected)
        {
            // Throws if the grid has no data source, as with the parameterless constructor. Every
            // item must be a AldenoActiveDirectoryModel or the cast fails.
            foreach (AldenoActiveDirectoryModel group in xamDataGridGroups.DataSource)
            {
                group.ShouldAdd = selected;
            }
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            SetAllSelection(true);
        }

        private void btnSelectNone_Click(object sender, RoutedEventArgs e)
        {
            SetAllSelection(false);
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(true);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        public event Action<bool> CloseOutAction;

        public event DialogClosingDelegate DialogClosing;

        /// <summary>
        /// DialogClosing fires first with no result, then CloseOutAction gets true for OK and false
        /// for Cancel; either event may have no handlers.
        /// </summary>
        void CallClosing(bool result)
        {
            if (DialogClosing != null)
            {
                DialogClosing();
            }

            if (CloseOutAction != null)
            {
                CloseOutAction(result);
            }
        }

        public Window CurentWindow
        {
            get;
            set;
        }

        public delegate void DialogClosingDelegate();
    }
}
