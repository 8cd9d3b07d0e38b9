/*
 * Lets the user choose what to do with an existing item when storing: nothing, overwrite, append,
 * prepend or create a new version. The caller runs Setup with the file name and target document,
 * which decides which options are shown and enabled. For files, the edit options need edit
 * permission and workflow editing rights, and append and prepend are shown only for PDF names.
 * Checkout or retention protection then disables the edit options. On OK or Cancel the checked
 * button becomes Action, Closed fires with the cancel flag, then DialogClosing and CloseOutAction
 * are raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.Settings;
using System.IO;
using weldeRel.GUI;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction for UserControlStoreActionExisting.xaml
    /// </summary>
    public partial class UserControlStoreActionExisting : UserControl, IClosableInPageControl
    {
        private bool _FileBeingChecked;

        public UserControlStoreActionExisting()
        {
            this.InitializeComponent();
            this._FileBeingChecked = false;
            Action = ActionToExisting.None;
            CheckIfVersioningIsEnabled();
        }

        public ActionToExisting Action { get; set; }

        public bool FileBeingChecked
        {
            get { return _FileBeingChecked; }
            set { _FileBeingChecked = value; }
        }

        public void Setup(string fileName, AldenoDoc doc)
        {
            rdbOverwrite.Visibility = Visibility.Collapsed;
            rdbAppend.Visibility = Visibility.Collapsed;
            rdbPrepend.Visibility = Visibility.Collapsed;

            if (doc.DocType == DocType.File)
            {
                txtblkTitle.Text = "UserControlStoreActionExistingSetupControlsFileTitle".GetStringFromResource();

                if (doc.Permissions.UserCanEdit && WorkflowUtility.UserHasRights(AldenoUser.Current.UserID, doc, WorkflowRight.Editing))
                {
                    rdbOverwrite.Visibility = Visibility.Visible;
                    if (!string.IsNullOrEmpty(fileName) && Path.GetExtension(fileName).ToLower() == ".pdf")
                    {
                        rdbAppend.Visibility = Visibility.Visible;
                        rdbPrepend.Visibility = Visibility.Visible;
                    }
                }
                // Falls back to None when a previously checked edit option ends up not visible;
                // otherwise rdbNone is unchecked and the existing choice stays.
                rdbNone.IsChecked = (rdbOverwrite.IsChecked == true && !rdbOverwrite.IsVisible)
                                    || (rdbAppend.IsChecked == true && !rdbAppend.IsVisible)
                                    || (rdbPrepend.IsChecked == true && !rdbPrepend.IsVisible);

                //if files is checked out by somebody, you cannot edit it, you can only create a new version!
                var file = doc as AldenoFile;
                if (file != null)
                {
                    // A file checked out on the server disables all three edit options, so only
                    // None or a new version remain selectable.
                    rdbAppend.IsEnabled = rdbPrepend.IsEnabled = rdbOverwrite.IsEnabled = !file.CheckedOutOnServer;
                }

                //if retention date is in the future and retention protect modify is true then no editing of any kind is allowed.
                bool thereIsProtection = (doc.RetentionDate > DateTime.Now && doc.RetentionProtectModify == true);

                // Each option stays enabled only if the checkout step left it enabled and there is
                // no protection; for example, a file that is not checked out but has a future
                // retention date and protect-modify set loses all three.
                rdbAppend.IsEnabled = !(thereIsProtection) && rdbAppend.IsEnabled;
                rdbPrepend.IsEnabled = !(thereIsProtection) && rdbPrepend.IsEnabled;
                rdbOverwrite.IsEnabled = !(thereIsProtection) && rdbOverwrite.IsEnabled;
            }
            else
            {
                txtblkTitle.Text = "UserControlStoreActionExistingSetupControlsFolderTitle".GetStringFromResource();
                // Folders keep the edit options collapsed, so None is preselected, and new version
                // is still governed by the versioning setting.
                rdbNone.IsChecked = true;

            }
        }

        private void SetAction()
        {
            // The first checked button in this order wins; if none is checked, Action keeps its
            // earlier value, which is None from the constructor.
            if (rdbNone.IsChecked == true)
            {
                Action = ActionToExisting.None;
            }
            else if (rdbOverwrite.IsChecked == true)
            {
                Action = ActionToExisting.Overwrite;
            }
            else if (rdbAppend.IsChecked == true)
            {
                Action = ActionToExisting.Append;
            }
            else if (rdbPrepend.IsChecked == true)
            {
                Action = ActionToExisting.Prepend;
            }
            else if (rdbNewVersion.IsChecked == true)
            {
                Action = ActionToExisting.NewVersion;
            }
        }

        private void CheckIfVersioningIsEnabled()
        {
            // The server setting is read once at construction, so later changes to it are not
            // reflected in an open control.
            rdbNewVersion.IsEnabled = ServerSettings.Instance.KeyEnabledVersioning;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // Action is set before any event fires so handlers can read it; Cancel sets it too, so
            // handlers must check the canceled flag.
            SetAction();
            Closed(false);
            CallClosing(true);
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SetAction();
            Closed(true);
            CallClosing(false);
        }

        public delegate void InFormDialogClosed(bool canceled);
        /// <summary>
        /// Starts with an empty handler so the click handlers can raise Closed without a null
        /// check.
        /// </summary>
        public event InFormDialogClosed Closed = (b) => { };

        public event Action<bool> CloseOutAction;
        public event DialogClosingDelegate DialogClosing;

        public delegate void DialogClosingDelegate();

        private void CallClosing(bool result)
        {
            // DialogClosing is raised before CloseOutAction, and each is skipped when it has no
            // subscribers.
            if (DialogClosing != null)
                DialogClosing();
            if (CloseOutAction != null)
                this.CloseOutAction(result);
        }

        public Window CurentWindow { get; set; }
        /// <summary>
        /// The setter discards its value, and the getter looks up the resource string on every
        /// read.
        /// </summary>
        public string Title { get => "StoreActionExistingTitle".GetStringFromResource(); set { } }
    }
}
