/*
 * Edits, renames and saves templates into a server-side template library through modal dialogs.
 * EditTemplate and RenameAndCheckTemplate both end in AddTemplateToLibrary, which checks the
 * template against a library fetched from the server. It loops through HandleTemplateNameColision
 * and RenameTemplate until the display name is non-blank and unused by any other template, or
 * until the user gives up. Only then is the library ID set and the template saved. Failures in the
 * public flows are logged and reported in an error message box rather than thrown.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;

namespace melvaLia.GUI.Client.Utilities
{
    public class TemplatesUtility
    {
        public static void EditTemplate(long libraryId, AldenoTemplateModel template, string dialogTitle)
        {
            // The edit dialog runs modally before the try block, so only the library fetch and the
            // saves below are covered by the error handling.
            var userControl = new UserControlEditTemplate(template);
            var wd = new WindowModalDialog(userControl, dialogTitle);
            wd.ShowDialog(Application.Current.MainWindow);
            try
            {
                weldeRel.Data.FolderTemplates.TemplateLibrary library;
                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    // The library is fetched after the dialog closes, even when nothing is to be
                    // saved.
                    library = client.TemplateLibraryGetByID(libraryId);
                }
                //for PDF forms the parent template is also in the list, we want to have it processed last
                if (userControl.TemplatesToSave != null)
                {
                    // Negating the ID sorts in descending order, so IDs 5, 12 and 9 are saved as
                    // 12, 9, 5, each checked against the library fetched once above.
                    userControl.TemplatesToSave.OrderBy(t => -t.TemplateId).ToList().
                       ForEach(t => AddTemplateToLibrary(library, t));
                }
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e,"Could not save template");
                MessageBox.Show("Could not save template. See debug log for more information", 
                    "Template error", MessageBoxButton.OK, MessageBoxImage.Error);                 
            }
        }

        public static void RenameAndCheckTemplate(AldenoTemplateModel template)
        {
            try
            {
                //since IDs are all off we want to refetch the library
                using (var client = ServerTaskClientExt.GetServerTaskClient())
                {
                    client.TemplateLibraryGetByID(template.LibraryID);
                }
                // The old name is kept so it can be restored when AddTemplateToLibrary declines to
                // save because the user abandoned a blank or colliding name.
                var oldName = template.DisplayName;
                // The rename result is ignored, so after a cancel the unchanged name still goes
                // through the collision check below.
                RenameTemplate(template);
                //collision
                if (!AddTemplateToLibrary(template.LibraryID, template))
                    template.DisplayName = oldName;

            }
            catch(Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e,"Could not rename template");
                MessageBox.Show("Could not rename template. See debug log for more information", 
                    "Template error", MessageBoxButton.OK, MessageBoxImage.Error);                 
            }            
        }

        /// <summary>
        /// Check if there are name colissions
        /// </summary>
        /// <returns>True if there are name colissions, false otherwise.</returns>
        private static bool HasNameCollisions(AldenoTemplateModel template, weldeRel.Data.FolderTemplates.TemplateLibrary library)
        {
            // The template's own entry is excluded by ID so re-saving it does not collide with
            // itself; names are compared with exact, case-sensitive equality.
            return library.Templates.Any(t => t.TID != template.TemplateId && t.Name == template.DisplayName);
        }

        /// <summary>
        /// Assign and save a template to server.
        /// </summary>
        public static bool AddTemplateToLibrary(long libraryId, AldenoTemplateModel template)
        {
            weldeRel.Data.FolderTemplates.TemplateLibrary library;
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                library = client.TemplateLibraryGetByID(libraryId);
            }
            return AddTemplateToLibrary(library, template);
        }

        /// <summary>
        /// Assign and save a template to server.
        /// </summary>
        private static bool AddTemplateToLibrary(weldeRel.Data.FolderTemplates.TemplateLibrary library, AldenoTemplateModel template)
        {
            var hasNameCollisions = HasNameCollisions(template, library);
            var retry = true;
            // A null, empty or whitespace-only name counts as bad and is handled like a collision.
            var badName= string.IsNullOrWhiteSpace(template.DisplayName);
            while ((hasNameCollisions|| badName) && retry)
            {
                // retry becomes false when the user picks anything but Rename or cancels the
                // rename dialog; the reason text is passed only for a blank name.
                retry = HandleTemplateNameColision(library, template, badName?"Template name cannot be empty":null );
                hasNameCollisions = HasNameCollisions(template, library);
                badName= string.IsNullOrWhiteSpace(template.DisplayName);
            }

            // Both checks are rerun inside the loop, so leaving it because retry turned false
            // still refuses to save while a problem remains.
            if (!hasNameCollisions&&!badName)
            {
                template.LibraryID = library.LID;
                template.SaveContent();
                template.SaveToServer();
                return true;
            }
            return false;
        }


        /// <summary>
        /// Flow when there is a template name colision.
        /// </summary>
        private static bool HandleTemplateNameColision(weldeRel.Data.FolderTemplates.TemplateLibrary library, AldenoTemplateModel template,string reason =null)
        {
            var dialog = new UserControlTemplateNameCollision(reason,null);
            var dialogWindow = new WindowModalDialog(dialog, Application.Current.MainWindow.Title);
            dialogWindow.ShowDialog(Application.Current.MainWindow);

            // Only the Rename choice continues; the result says whether a new name was confirmed,
            // which the caller's loop then rechecks.
            if (dialog.ReturnCode == ColisionResults.Rename)
                return RenameTemplate(template);
            return false;
        }

        /// <summary>
        /// Make sure that folder name doesn't have invalid characters.
        /// </summary>
        /// <param name="folderName">proposed folder name</param>
        /// <returns>null if OK, message describing the error if there are problems</returns>
        public static string ValidateRenameTemplate(string folderName)
        {
            var errorMessage = "Template name contains invalid characters";
            var invalidCharachters = Path.GetInvalidFileNameChars();

            // The first invalid character ends the scan with the error; an empty name returns
            // null, so blank names are caught by the whitespace check in AddTemplateToLibrary.
            foreach (var character in folderName.ToCharArray())
                if (invalidCharachters.Contains(character))
                    return errorMessage;

            return null;
        }

        /// <summary>
        /// Rename a selected template
        /// </summary>
        /// <param name="tPlate">Template to be renamed</param>
        private static bool RenameTemplate(AldenoTemplateModel tPlate)
        {
            //notify user
            var dialog = new UserControlInputDialog
                {
                    ImpCancelText = "UserControlTemplateLibManagerRenameTemplateImpCancelText".GetStringFromResource(),
                    ImpLabelText = "UserControlTemplateLibManagerRenameTemplateImpLabelText".GetStringFromResource(),
                    ImpOkText = "UserControlTemplateLibManagerRenameTemplateImpOkText".GetStringFromResource(),
                    ImpTitelText = "UserControlTemplateLibManagerRenameTemplateImpTitelText".GetStringFromResource(),
                    ImpInputText = tPlate.DisplayName,
                    validateInput = ValidateRenameTemplate
                };
            var wd = new WindowModalDialog(dialog, dialog.ImpTitelText);
            wd.ShowDialog(Application.Current.MainWindow);
            // Only Ok copies the edited text into DisplayName; cancelling leaves the template
            // unchanged and returns false.
            if (dialog.ImpResponseCode == UserControlInputDialog.InputResponseCodes.Ok)
            {
                tPlate.DisplayName = dialog.ImpInputText;
                return true;
            }
            return false;
        }
    }
}
