/*
 * Shows an in-page dialog in which the user picks a file from an embedded file browser that hides
 * two kinds of folders. OK closes the dialog only when the selection is a file model and otherwise
 * shows a localized prompt. OK and Cancel report true or false through CloseOutAction. The public
 * properties pass through the browser's current selection and the state of the update-profile
 * checkbox.
 */
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlQuickBooksLinkFile.xaml
    /// </summary>
    public partial class UserControlQuickBooksLinkFile : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// An unset (null) checkbox state counts as false.
        /// </summary>
        public bool UpdateProfile { get { return cbxUpdateProfile.IsChecked.GetValueOrDefault(); } }

        public long SelectedDocID
        {
            get
            {
                if (ucFileBrowser.SelectedDoc != null)
                    return ucFileBrowser.SelectedDoc.DocID;

                // With no document selected this falls back to the parent ID, so the value may
                // identify a folder rather than a document.
                return ucFileBrowser.SelectedParentID;
            }
        }

        public AldenoDocModel SelectedDoc
        {
            get
            {
                return ucFileBrowser.SelectedDoc;
            }
        }

        public IAldenoTreeViewContentLoadable SelectedParentDirectory
        {
            get
            {
                return ucFileBrowser.selectedItem;
            }
        }

        public UserControlQuickBooksLinkFile()
        {
            InitializeComponent();

            // Controls the browser asks to display open through InPageDlg, so they appear in-page
            // instead of in separate windows.
            ucFileBrowser.ShowDialog = ucFileBrowser_DisplayControlRequest;
            ucFileBrowser.HideMelreRaFolders = true;
            ucFileBrowser.HideShareFileFolders = true;
        }

        // internal use

        private void ucFileBrowser_DisplayControlRequest(IClosableInPageControl control)
        {
            InPageDlg.Show(control);
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // Folders and other non-file models fail this check and get the prompt instead of
            // closing.
            if(ucFileBrowser.SelectedDoc != null && ucFileBrowser.SelectedDoc is AldenoFileModel)
            {
                CallClosing(true);
            }
            else
            {
                MessageBox.Show(StringExt.GetStringFromResource("PleaseSelectAFile"));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            CallClosing(false);
        }

        // interface implementations

        public event Action<bool> CloseOutAction;

        private void CallClosing(bool result)
        {
            // If nothing has subscribed, the button click closes nothing.
            if (CloseOutAction != null)
                CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// The title is fixed, and the setter discards any assigned value.
        /// </summary>
        public string Title
        {
            get
            {
                return "Choose File Link";
            }
            set
            {
            }
        }
    } // end class UserControlQuickBooksLinkFile
} // end namespace melvaLia.GUI.Client.UserControls
