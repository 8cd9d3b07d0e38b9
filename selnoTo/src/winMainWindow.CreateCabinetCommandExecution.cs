/*
 * Handles the main window's WPF routed commands for cabinets, profiles, permissions and users,
 * each as a CanExecute/Execute pair. CanExecute handlers combine the window-wide
 * CanExecuteCommand() gate with flags from AldenoUser.Current.EffectivePermissions, the current
 * selection and server settings, and mark the event handled so it routes no further. Most Execute
 * handlers report a usage key and build an editing user control. They show it through
 * InitiateInPageDialog, with a CloseOutAction callback that reloads the affected list or tree when
 * the control closes. Profile import and export do their file work on a background task, then hand
 * the results back to the UI thread through the Dispatcher before clearing the wait status.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Threading;
using Infragistics.Windows.Ribbon;
using System.Windows.Controls.Primitives;

using weldeRel;
using weldeRel.Classes;
using weldeRel.Classes.Data;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using weldeRel.Util;
using melvaLia.GUI.Client;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Commands;
using System.ServiceModel;
using System.ComponentModel;
using melvaLia.GUI.Client.UserControls;
using System.IO;
using weldeRel.Ext;

namespace selnoTo
{
    public partial class winMainWindow
    {

        #region Drawer Security

        /// <summary>
        /// Refreshes drawers in both cabinet folder browsers, the "my cabinets" one and the full
        /// one, so the two trees stay in step.
        /// </summary>
        private void RefreshAllDrawersWithMelreRaFoldersInAllTreeViews() {
            (this._mainOutLookPage.ucMyCabinetsFolderBrowser).RefreshAllDrawersWithMelreRaFolders();
            (this._mainOutLookPage.ucCabinetFolderBrowser).RefreshAllDrawersWithMelreRaFolders();
        }

        /// <summary>
        /// Reloads one cabinet, by ID, in both folder browsers; ExecuteEditCabinetCommand uses it
        /// so an edit shows in either tree without reloading the whole cabinet list.
        /// </summary>
        private void RefreshCabinetInAllTreeViews(long cabinetID) {
            (this._mainOutLookPage.ucMyCabinetsFolderBrowser).RefreshCabinet(cabinetID);
            (this._mainOutLookPage.ucCabinetFolderBrowser).RefreshCabinet(cabinetID);
        }

        #endregion
        #region New Cabinet
        public void CanExecuteNewCabinetCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Creating a cabinet needs no selection, only the general command gate and the
            // CanAdminCabinets permission.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminCabinets;
            e.Handled = true;
        }

        public void ExecuteNewCabinetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("cabinetAdd");
            // The new cabinet model starts with ID -1, OCR off and a default name, and no server
            // call is made here; the subscription below runs ApplyPermissionsNewCabinet whenever
            // the model raises OnSaveCabinet.
            AldenoCabinetModel cab = new AldenoCabinetModel(new AldenoCabinet() { CabinetID = -1, OCRFiles = false, Name = "New Cabinet" }, false);
            cab.OnSaveCabinet += c => ApplyPermissionsNewCabinet(c);
            UserControlCabinetDetails ucCabinetDetails = new UserControlCabinetDetails(cab);
            // The cabinet list is reloaded only when the control closes with true; closing with
            // false leaves the tree as it was.
            ucCabinetDetails.CloseOutAction += (Action<bool>)(c =>
            {
                if (c) this.RefreshCabinetList();
            });
            InitiateInPageDialog(ucCabinetDetails);
            e.Handled = true;
        }
        #endregion

        #region Edit Cabinet
        public void CanExecuteEditCabinetCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // CanExecute starts false on the event args, so if the active tree node is not a
            // cabinet view the command stays disabled regardless of the general gate.
            var item = GetActiveTreeNode();
            if(item is CabinetTreeViewView)
            {
                ICabinetPermissions perms = item as ICabinetPermissions;
                // Both the per-cabinet right UserCanEditCabinet and the global CanAdminCabinets
                // permission are needed; a node that does not implement ICabinetPermissions gives
                // false.
                e.CanExecute = perms != null && perms.EffectivePermissions.UserCanEditCabinet && AldenoUser.Current.EffectivePermissions.CanAdminCabinets;
            }
            // ANDing with the earlier value keeps any false from the checks above; the general
            // gate can only disable the command, never enable it.
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }
        public void ExecuteEditCabinetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("cabinetEdit");
            // Enablement was decided on the active tree node, but the cabinet to edit comes from
            // GetActiveCabinet; if that returns null nothing opens and the event is left
            // unhandled.
            var cab = GetActiveCabinet();
            if (cab != null){
                AldenoCabinetModel ecm = cab.DCab;
                UserControlCabinetDetails ucCabinetDetails = new UserControlCabinetDetails(ecm);
                ucCabinetDetails.CloseOutAction += (Action<bool>)(b =>
                {
                    // Only the edited cabinet is refreshed, by its CabID, rather than the whole
                    // list as after creating one.
                    if (b) this.RefreshCabinetInAllTreeViews(ecm.CabID);
                });
                InitiateInPageDialog(ucCabinetDetails);
                e.Handled = true;
            }
        }
        #endregion

        #region Delete Cabinet
        public void CanExecuteDeleteCabinetCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            List<DocModelBase> items = GetSelectedItems();
            // Deletion is offered only when exactly one item is selected and it is a cabinet
            // model; two cabinets, or a single folder, leave the command disabled.
            if (items.Count == 1 && items[0] is AldenoCabinetModel)
            {
                // User ID 1 passes without the CanAdminCabinets permission; every other user needs
                // it.
                if (AldenoUser.Current.UserID == 1 || AldenoUser.Current.EffectivePermissions.CanAdminCabinets)
                {
                    e.CanExecute = true;
                }
            }
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        public void ExecuteDeleteCabinetCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("cabinetDelete");
            var cab = GetActiveCabinet();
            if (cab != null)
            {
                // Same rule as in CanExecute, checked again before anything is deleted; the target
                // here is the active cabinet rather than the selection tested there.
                if (AldenoUser.Current.UserID == 1 || AldenoUser.Current.EffectivePermissions.CanAdminCabinets)
                {
                    // The confirmation text is a resource format string filled with the cabinet's
                    // display name; only a Yes answer deletes.
                    if (MessageBox.Show(this, string.Format(StringExt.GetStringFromResource("WinMainDeleteCabinetConfirm"), cab.DisplayName), StringExt.GetStringFromResource("WinMainDeleteItemConfirmTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        cab.Delete(); 
                        // The whole list is reloaded so the deleted cabinet leaves the tree.
                        this.RefreshCabinetList();
                    }
                }
            }
            // Handled is set even when nothing was deleted, unlike in ExecuteEditCabinetCommand.
            e.Handled = true;
        }
        #endregion

        #region Edit Cabinet Access Rights
        public void ExecuteEditCabinetAccessRightsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("permissionEdit");
            // Any active item implementing IDocPermissionsEditable is accepted here; it is
            // CanExecute that limits the command to cabinet models.
            IDocPermissionsEditable docP = GetActiveItem() as IDocPermissionsEditable;
            if(docP != null)
            {
                // The true argument is what separates this from ExecuteEditPermissionsCommand,
                // which calls the same DoEditPermissions with false.
                DoEditPermissions(docP, true);
            }
            e.Handled = true;
        }

        public void CanExecuteEditCabinetAccessRightsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
                var item = GetActiveItem() as DocModelBase;
                if (item is AldenoCabinetModel)
                {
                    // User ID 1 may edit the access rights of any cabinet; other users need both
                    // the cabinet's UserCanEditCabinet right and the global CanAdminCabinets
                    // permission.
                    if(AldenoUser.Current.UserID.Equals(1))
                    {
                        e.CanExecute = true;                    
                    }
                    else {
                        ICabinetPermissions perms = item as ICabinetPermissions;
                        e.CanExecute = perms != null && perms.EffectivePermissions.UserCanEditCabinet && AldenoUser.Current.EffectivePermissions.CanAdminCabinets;
                    }
                }
                e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
                e.Handled = true;
        }

        #endregion
        #region Deleted Cabinets
        public void CanExecuteCabinetDeletedCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Listing deleted cabinets is gated like creating one, on CanAdminCabinets alone.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminCabinets;
            e.Handled = true;
        }

        public void ExecuteCabinetDeletedCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("cabinetDelete");
            UserControlDeletedCabinets ucDeleted = new UserControlDeletedCabinets();
            ucDeleted.CloseOutAction += b =>
                {
                    // The list is reloaded only on a true close result, as after creating a
                    // cabinet.
                    if (b) this.RefreshCabinetList();
                };
            InitiateInPageDialog(ucDeleted);
            e.Handled = true;
        }
        #endregion
        #region New Profile
        public void CanExecuteNewProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles;
            e.Handled = true;
        }

        public void ExecuteNewProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageProfiles");
            UserControlEditProfile ucEditProfile = new UserControlEditProfile();
            // Unlike the cabinet and user dialogs, profiles are reloaded when the control closes
            // with false and left alone when it closes with true.
            ucEditProfile.CloseOutAction += c =>
                {
                    if (!c)
                    {
                        this.RefreshProfiles();
                    }
                };
            InitiateInPageDialog(ucEditProfile);
            e.Handled = true;
        }
        #endregion

        #region Import Profile
        public void CanExecuteImportProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Import needs the profile admin page to be visible as well as CanAdminProfiles, so
            // the command is off on other pages.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles && this.IsProfileAdminPageVisible();
            e.Handled = true;
        }
        public void ExecuteImportProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // A WinForms file dialog is used from WPF; several .epx files can be picked at once,
            // with an all-files filter as the second choice.
            var diag = new System.Windows.Forms.OpenFileDialog();
            diag.Title = StringExt.GetStringFromResource("SelectProfilesToImport");
            diag.Filter = string.Format("{0} (*.epx)|*.epx|All files (*.*)|*.*", StringExt.GetStringFromResource("SybeLixProfileXMLFiles"));
            diag.Multiselect = true;
            // Any result other than OK skips the import, but the event is still marked handled.
            if (diag.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The wait status is switched on before the task starts and is cleared only by
                // CallOnFinishImportItems on the UI thread.
                this.SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusImportingProfiles"), true);
                // File names are copied into a plain list, and the background task works on that
                // list rather than on the dialog.
                var fileNames = new List<string>();
                foreach (var f in diag.FileNames)
                {
                    fileNames.Add(f);
                }

                // ImportProfilesFromFiles runs on a thread-pool task so reading and saving do not
                // block the UI; the continuation passes the error list to CallOnFinishImportItems
                // while still off the UI thread.
                var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    return this.ImportProfilesFromFiles(fileNames);
                }).ContinueWith(x =>
                    {
                        this.CallOnFinishImportItems(x.Result);
                    });

            }
            e.Handled = true;
        }

        /// <summary>
        /// Imports each file independently and returns one message per failure; an empty list means
        /// every file was read, parsed and saved.
        /// </summary>
        private List<string> ImportProfilesFromFiles(List<string> fileNames) {
            var errors = new List<string>();
            foreach (var f in fileNames)
            {
                try
                {
                    // A fresh profile model is built for every file, so one file's data never
                    // mixes with another's.
                    var prof = new AldenoProfileModel(new weldeRel.Data.Profiling.AldenoProfile());
                    // ImportFromXML reports problems by returning a message; an empty string
                    // counts as success, and only then is the profile saved to the server.
                    var error = prof.ImportFromXML(File.ReadAllText(f));
                    if (error == string.Empty) prof.SaveToServer();
                    else errors.Add(string.Format(StringExt.GetStringFromResource("ErrorImportFileFrom"), f, error));
                }
                catch (Exception ex)
                {
                    // Exceptions from reading, parsing or saving are caught per file and the loop
                    // goes on. For example, with three files where the second is missing, the
                    // first and third are still imported and the list holds one message naming the
                    // second.
                    errors.Add(string.Format(StringExt.GetStringFromResource("ErrorImportFileFrom"), f, ex.Message));
                }
            }
            return errors;
        }

        private void CallOnFinishImportItems(List<string> errors)
        {
            // Called from the task continuation off the UI thread, so all UI work is posted to the
            // window's Dispatcher.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Profiles are reloaded first so the imported ones show; then the wait status is
                // cleared and the collected errors go to the message dialog.
                this.RefreshProfiles();
                this.SetWaitDialogStatus(string.Empty, false);
                ShowMessageDialog(StringExt.GetStringFromResource("ProfileImportErrors"), errors);
            }));
        }
        #endregion

        #region Export Profile
        public void CanExecuteExportProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var profiles = GetSelectedProfiles();
            // Export needs exactly one selected profile; with none or several, the args keep their
            // default false and the general gate is not consulted.
            if (profiles != null && profiles.Count == 1)
            {
                e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles && this.IsProfileAdminPageVisible();
            }
            e.Handled = true;
        }
        public void ExecuteExportProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("CSVExport");
            // The profile written is the active one, not the selection counted in CanExecute.
            var profile = GetActiveProfile();
            if (profile != null)
            {
                var fbDialog = new System.Windows.Forms.SaveFileDialog();
                fbDialog.Title = StringExt.GetStringFromResource("SelectExportProfileLocation");
                fbDialog.Filter = string.Format("{0} (*.epx)|*.epx|All files (*.*)|*.*", StringExt.GetStringFromResource("SybeLixProfileXMLFiles"));
                // The suggested file name is the profile's display name plus .epx.
                fbDialog.FileName = string.Format("{0}.epx", profile.Profile.DisplayName);
                if (fbDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    this.SetWaitDialogStatus(StringExt.GetStringFromResource("WaitDialogStatusExportingProfile"), true);
                    // As with import, the file write runs on a background task, and its result
                    // goes to CallOnFinishExportItems, which moves back to the UI thread.
                    var task = System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        return this.ExportProfileToFile(fbDialog.FileName, profile);
                    }).ContinueWith(x =>
                    {
                        this.CallOnFinishExportItems(x.Result);
                    });
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns an empty string on success or an error message otherwise;
        /// CallOnFinishExportItems passes either one on as a one-item list.
        /// </summary>
        private string ExportProfileToFile(string fileName, AldenoProfileModel profile) {
            string error = string.Empty;
            // The extension check ignores case: "Invoices.EPX" is kept as it is, while "Invoices"
            // becomes "Invoices.epx".
            string name = fileName.ToLower().EndsWith(".epx") ? fileName : fileName + ".epx";
            var pxml = profile.ToXML();
            // A null from ToXML is the only failure reported without an exception message.
            if (pxml == null) error = StringExt.GetStringFromResource("FailedToExportProfile");
            else {
                try
                {
                    File.WriteAllText(name, pxml);
                }
                catch (Exception x)
                {
                    // Write failures, such as a read-only or locked target, yield the resource
                    // text followed by the exception message.
                    error = string.Format("{0}. {1}", StringExt.GetStringFromResource("FailedToExportProfile"), x.Message);
                }
            }
            return error;
        }

        private void CallOnFinishExportItems(string error)
        {
            // Posted to the UI thread through the Dispatcher; the single result string is wrapped
            // in a list, the same form the import path passes to ShowMessageDialog.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.SetWaitDialogStatus(string.Empty, false);
                ShowMessageDialog(StringExt.GetStringFromResource("ProfileExportError"), new List<string>(new string[]{error}));
            }));
        }
        #endregion

        #region List Profiles
        public void CanExecuteListProfilesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles;
            e.Handled = true;
        }
        public void ExecuteListProfilesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageProfiles");
            // Listing profiles switches the main view to the profile admin page rather than
            // opening a dialog; most of the other profile commands check that this page is
            // visible.
            GoToProfileAdminPage();
            e.Handled = true;
        }
        #endregion

        #region Edit Profile
        public void CanExecuteEditProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var prof = GetActiveProfile();
            // With no active profile the command stays disabled, and the general gate is not
            // consulted.
            if (prof != null)
            {
                e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles && this.IsProfileAdminPageVisible();
            }
            e.Handled = true;
        }
        public void ExecuteEditProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("editProfile");
            var prof = GetActiveProfile();
            if (prof != null)
            {
                // The existing profile is opened by ProfileID in the same edit control used for a
                // new profile, with the same close handling as ExecuteNewProfileCommand.
                UserControlEditProfile ucEditProfile = new UserControlEditProfile(prof.Profile.ProfileID);
                ucEditProfile.CloseOutAction += c =>
                {
                    if (!c)
                    {
                        this.RefreshProfiles();
                    }
                };
                InitiateInPageDialog(ucEditProfile);
            }
            e.Handled = true;
        }
        #endregion

        #region Delete Profile
        public void CanExecuteDeleteProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            List<AldenoProfileModel> profiles = GetSelectedProfiles();
            // Any non-empty selection enables deletion, so several profiles can be deleted in one
            // go.
            if (profiles != null && profiles.Count > 0)
            {
                e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles && this.IsProfileAdminPageVisible();
            }
            e.Handled = true;
        }

        public void ExecuteDeleteProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageProfiles");
            if (MessageBoxResult.Yes == MessageBox.Show(this, StringExt.GetStringFromResource("winMainWindowExecuteDeleteProfileCommand"), StringExt.GetStringFromResource("WinMainDeleteItemConfirmTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                // Deletion is posted to the Dispatcher at Background priority, so it runs after
                // pending input and rendering work, and it reads the selection again when it runs.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(this.DeleteSelectedProfiles));
            }
            e.Handled = true;
        }

        /// <summary>
        /// Deletes each selected profile, asking first about any that items still use, then reloads
        /// the profile list whether or not anything was deleted.
        /// </summary>
        private void DeleteSelectedProfiles()
        {
            List<AldenoProfileModel> profiles = GetSelectedProfiles();
            if (profiles != null)
            {
                if (profiles.Count > 0)
                {
                    foreach (AldenoProfileModel profile in profiles)
                    {
                        bool delete = false;
                        // The usage count decides whether to prompt. A count of 0 deletes at once;
                        // a count of 12 shows a warning with the profile name and 12, and only a
                        // Yes deletes.
                        long itemsCount = profile.GetItemsWithProfileCount();
                        if (itemsCount < 1)
                        {
                            delete = true;
                        }
                        else
                        {//items still use the profile, ask before deleting
                            // Dispatcher.Invoke blocks until the warning box returns, so delete
                            // holds the answer before it is tested below.
                            this.Dispatcher.Invoke(new Action(() => delete = MessageBoxResult.Yes == MessageBox.Show(this, string.Format(StringExt.GetStringFromResource("DeleteProfileWithItemsPrompt"), profile.Name, itemsCount), StringExt.GetStringFromResource("DeleteProfileWithItemsTitle"), MessageBoxButton.YesNo, MessageBoxImage.Warning)));
                        }
                        if (delete)
                        {
                            profile.DeleteProfile();
                        }
                    }
                }
            }
            // This reload also runs when the selection was null or empty.
            RefreshProfiles();
        }
        #endregion

        #region List Attributes
        public void CanExecuteListAttributesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Attributes are gated on CanAdminProfiles, as profiles are, but do not need the
            // profile admin page to be visible.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles;
            e.Handled = true;
        }
        public void ExecuteListAttributesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageProfileItems");
            UserControlListAttributes ucListAttributes = new UserControlListAttributes();
            InitiateInPageDialog(ucListAttributes);
            e.Handled = true;
        }
        #endregion

        #region Refresh Profiles
        public void CanExecuteRefreshProfilesCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminProfiles && this.IsProfileAdminPageVisible();
            e.Handled = true;
        }
        public void ExecuteRefreshProfilesCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.RefreshProfiles();
            e.Handled = true;
        }
        #endregion

        #region Edit Document Profile
        public void ExecuteDocEditProfileCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("editProfile");
            // The profile of any active item implementing IProfileEditable can be edited;
            // DoEditProfile does the work.
            IProfileEditable editable = GetActiveItem() as IProfileEditable;
            if (editable != null)
            {
                DoEditProfile(editable);
            }
            e.Handled = true;
        }
        public void CanExecuteDocEditProfileCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            IProfileEditable editable = GetActiveItem() as IProfileEditable;
            // The item's OpenCanEditProfile flag chooses which right CanUserEditDocProfile checks.
            if (editable != null && CanUserEditDocProfile(editable as IDocPermissions, editable.OpenCanEditProfile))
            {
                e.CanExecute = true;
            }
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }

        /// <summary>
        /// Returns the open right when openCanEditProfile is true and the edit right otherwise; no
        /// IDocPermissions, or null Permissions, gives false. For example, a document the user can
        /// open but not edit passes only when openCanEditProfile is true.
        /// </summary>
        private static bool CanUserEditDocProfile(IDocPermissions docP, bool openCanEditProfile)
        {
            if (docP != null && docP.Permissions != null)
            {
                return openCanEditProfile ? docP.Permissions.UserCanOpen : docP.Permissions.UserCanEdit;
            }
            return false;
        }
        #endregion

        #region Edit DocModel Permissions
        public void ExecuteEditPermissionsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("permissionEdit");
            // Uses the same DoEditPermissions as the cabinet access rights command, with false as
            // the second argument.
            IDocPermissionsEditable cab = GetActiveItem() as IDocPermissionsEditable;
            if (cab != null)
            {
                DoEditPermissions(cab, false);
            }
            e.Handled = true;
        }
        public void CanExecuteEditPermissionsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Document permissions can be edited only when the server setting KeyEnabledRBSecurity
            // is on and the user has UserCanAdmin on the active item; every other path leaves
            // CanExecute false.
            if (ServerSettings.Instance.KeyEnabledRBSecurity)
            {
                IDocPermissionsEditable ipermE = GetActiveItem() as IDocPermissionsEditable;
                if (ipermE != null)
                {
                    IDocPermissions perms = ipermE as IDocPermissions;
                    if (perms != null && perms.Permissions != null && perms.Permissions.UserCanAdmin)
                    {
                        e.CanExecute = true;
                    }
                }
            }
            else e.CanExecute = false;
            e.CanExecute = this.CanExecuteCommand() && e.CanExecute;
            e.Handled = true;
        }
        #endregion

        #region Manage Users
        public void CanExecuteManageUsersCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminUsers;
            e.Handled = true;
        }
        public void ExecuteManageUsersCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageUsers");
            // Managing users switches to the user admin page; the edit, delete and refresh user
            // commands require that page to be visible.
            GoToUserAdminPage();
            e.Handled = true;
        }
        #endregion

        #region New User
        public void CanExecuteNewUserCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminUsers;
            e.Handled = true;
        }

        public void ExecuteNewUserCommand(object sender, ExecutedRoutedEventArgs e)
        {
            UserControlEditUser ucEdit = new UserControlEditUser();
            // The user list is reloaded only when the control closes with true.
            ucEdit.CloseOutAction += c =>
            {
                if (c) {
                    this.RefreshUsers();
                }
            };
            InitiateInPageDialog(ucEdit);
            e.Handled = true;
        }
        #endregion

        #region New Group
        public void CanExecuteNewGroupCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Creating a group needs KeyEnabledRBSecurity in addition to CanAdminUsers, while
            // creating a user does not.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminUsers 
                        && ServerSettings.Instance.KeyEnabledRBSecurity;
            e.Handled = true;
        }
        public void ExecuteNewGroupCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("userGroups");
            // A group is edited with the same control as a user, by passing in a new AldenoUser
            // with IsGroup set.
            UserControlEditUser ucEdit = new UserControlEditUser(new AldenoUserModel(new AldenoUser() { IsGroup = true }));
            ucEdit.CloseOutAction += c =>
            {
                if (c) {
                    this.RefreshUsers();
                }
            };
            InitiateInPageDialog(ucEdit);
            e.Handled = true;
        }
        #endregion

        #region Edit User
        public void CanExecuteEditUserCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            AldenoUserModel eum = GetActiveUser();
            // A group can be edited only while KeyEnabledRBSecurity is on; a plain user needs only
            // the admin permission, the visible user admin page and an active user.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminUsers
                && IsUserAdminPageVisible() && eum != null && (!eum.IsGroup || ServerSettings.Instance.KeyEnabledRBSecurity);
            e.Handled = true;
        }

        public void ExecuteEditUserCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageUsers");
            AldenoUserModel eum = GetActiveUser();
            if (eum != null)
            {
                UserControlEditUser ucEdit = new UserControlEditUser(eum);
                ucEdit.CloseOutAction += c =>
                {
                    if (c)
                    {
                        this.RefreshUsers();
                        // After any edit that closes with true, the signed-in user's own
                        // permissions are fetched again, because the edited account may be that
                        // user and the CanExecute handlers read AldenoUser.Current.
                        RefreshUserPermissions();
                    }
                };
                InitiateInPageDialog(ucEdit);
            }
            e.Handled = true;
        }
        #endregion

        #region Refresh User Permissions

        /// <summary>
        /// Refreshes the permissions of the current user. Usefull for deciding to hide controls and what not after changing
        /// your own permissions.
        /// </summary>
        private static void RefreshUserPermissions()
        {
            // UserGet's result replaces both Permissions and EffectivePermissions on
            // AldenoUser.Current, which are the values the CanExecute handlers here read.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var user = client.UserGet(AldenoUser.Current.UserID);
                    // A null user leaves the current permissions unchanged.
                    if (user != null)
                    {
                        AldenoUser.Current.Permissions = user.Permissions;
                        AldenoUser.Current.EffectivePermissions = user.EffectivePermissions;
                    }
                }
                catch (EndpointNotFoundException endpointNotFoundExcept)
                {
                    // An unreachable server is only logged, and the old permissions stay in place.
                    DebugLogger.WriteLine("winMainWindow", "Failed to talk to server in RefreshUserPermissions()");
                    DebugLogger.WriteException(endpointNotFoundExcept);
                }
                catch (FaultException<AldenoServerError> x)
                {
                    // Server faults carry an AldenoServerError detail, which goes to the shared
                    // handler; other exception types are not caught here.
                    AldenoUtil.RunServerErrorHandler(x.Detail);
                }
                finally
                {
                    // Close runs in finally, before the using block disposes the client.
                    // A faulted client cannot be closed, so it is aborted instead.
                    client.CloseOrAbort();
                }
            }
        }
        #endregion

        #region Delete User
        public void CanExecuteDeleteUserCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // The ternary applies to the whole && chain, so it yields the chain's own value; a
            // null selection list disables the command.
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminUsers
                        && IsUserAdminPageVisible() && GetSelectedUsers() != null ? true : false;
            e.Handled = true;
        }

        public void ExecuteDeleteUserCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("manageUsers");
            if (MessageBoxResult.Yes == MessageBox.Show(this, StringExt.GetStringFromResource("winMainWindowExecuteDeleteUserCommand"), StringExt.GetStringFromResource("WinMainDeleteItemConfirmTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                // Deletion runs at once on the UI thread, unlike profile deletion, which is posted
                // at Background priority.
                this.DeleteSelectedUsers();
            }
            e.Handled = true;
        }
        #endregion

        #region Refresh Users
        public void CanExecuteRefreshUsersCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand() && AldenoUser.Current.EffectivePermissions.CanAdminUsers && IsUserAdminPageVisible();
            e.Handled = true;
        }
        public void ExecuteRefreshUsersCommand(object sender, ExecutedRoutedEventArgs e)
        {
            this.RefreshUsers();
            e.Handled = true;
        }

        #endregion

        #region User Settings

        public void ExecuteUserSettingsCommand(object sender, ExecutedRoutedEventArgs e)
        {
            UserControlEditUserSettings settings = new UserControlEditUserSettings();
            InitiateInPageDialog(settings);
            e.Handled = true;
        }

        /// <summary>
        /// Defines if the User Settings command can execute.
        /// </summary>
        public void CanExecuteUserSettingsCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        #endregion

        #region Change Password
        public void CanExecuteChangePasswordCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the general gate applies; no admin permission is needed to change a password.
            e.CanExecute = CanExecuteCommand();
            e.Handled = true;
        }

        public void ExecuteChangePasswordCommand(object sender, ExecutedRoutedEventArgs e)
        {
            UserControlChangePassword ucChangePass = new UserControlChangePassword();
            InitiateInPageDialog(ucChangePass);
            e.Handled = true;
        }

        #endregion

        #region Active Directory Import
        public void ExecuteActiveDirectoryImportCommand(object sender, ExecutedRoutedEventArgs e)
        {
            AppUsageTracker.Report("activeDirectoryImport");
            UserControlActiveDirectoryImportUsers ucImportUsers = new UserControlActiveDirectoryImportUsers() { ExistingUsersGroups = GetUserList() };
            // Users are reloaded whenever the import control closes, whatever its result.
            ucImportUsers.CloseOutAction += c =>
            {
                this.RefreshUsers();
            };
            // Unlike the other commands, this one opens a separate modal, resizable window that
            // starts at and cannot shrink below 500 by 450; ShowDialog blocks until the window
            // closes.
            WindowModalDialog inf_dialog = new WindowModalDialog(ucImportUsers);
            inf_dialog.ResizeMode = ResizeMode.CanResize;
            inf_dialog.SizeToContent = SizeToContent.Manual;
            inf_dialog.MinWidth = inf_dialog.Width = 500;
            inf_dialog.MinHeight = inf_dialog.Height = 450;
            inf_dialog.ShowDialog(this);

            e.Handled = true;
        }

        public void CanExecuteActiveDirectoryImportCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            // Offered only when the server setting KeyEnabledActiveDirectory is on; no user admin
            // permission is checked here.
            e.CanExecute = CanExecuteCommand() && ServerSettings.Instance.KeyEnabledActiveDirectory;
            e.Handled = true;
        }

        #endregion
    }
}
