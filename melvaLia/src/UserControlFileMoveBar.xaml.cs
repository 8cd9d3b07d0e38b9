/*
 * Hosts one progress item per file transfer in a panel. Each status update goes to the item whose
 * FileMoveHash matches, or to a new item if none matches. Items are removed from the panel when
 * they report completion, and only collapsed when the user closes them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI
{
    /// <summary>
    /// Interaction logic for UserControlFileMoveBar.xaml
    /// </summary>
    public partial class UserControlFileMoveBar : UserControl
    {
        public UserControlFileMoveBar()
        {
            InitializeComponent();
        }

        public void LoadUpdate(weldeRel.Classes.UpdateFileStatusArgs args)
        {
            // The lookup matches on the hash only.
            UserControlFileMoveStatus status = GetExistingStatus(args.DocId, args.FileMoveHash);
            if (status != null)
            {
                status.LoadUpdate(args);
            }
            else
            {
                status = new UserControlFileMoveStatus();
                status.Margin = new Thickness(2);
                status.FileMoveComplete += new Action<UserControlFileMoveStatus>((UserControlFileMoveStatus s) => { pnlFileMoveBar.Children.Remove(s); });

                // A closed item stays in Children, so later updates with the same hash still find
                // it and update it while hidden.
                status.CloseFileMoveStatus += new Action<UserControlFileMoveStatus>((UserControlFileMoveStatus s) => { s.Visibility = Visibility.Collapsed; });

                pnlFileMoveBar.Children.Add(status);

                // Handlers are attached before the first update, so a first update already at 100%
                // removes the item at once.
                status.LoadUpdate(args);
            }
        }

        private UserControlFileMoveStatus GetExistingStatus(long docId, string fileHash)
        {
            foreach (object child in pnlFileMoveBar.Children)
            {
                UserControlFileMoveStatus status = child as UserControlFileMoveStatus;
                if (status != null && status.FileMoveHash == fileHash)
                {
                    return status;
                }
            }
            return null;
        }


    }
}
