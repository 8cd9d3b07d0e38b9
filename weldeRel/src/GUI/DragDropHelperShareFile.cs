using System;
using System.Collections.Generic;
using System.Windows;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.Settings;
using weldeRel.Util;

namespace weldeRel.Classes
{
    /// <summary>
    /// Drag and drop of ShareFile items onto a cabinet folder, the way DragDropHelperMelreRa does
    /// it for melrera files: the drag remembers the items, and a drop imports each of them under
    /// the target with the permissions a new item there gets.
    /// </summary>
    public class DragDropHelperShareFile
    {
        private static readonly object _lock = new object();

        private static List<AldenoShareFileDocModel> SelectedItems { get; set; }

        public static void SetToDrag(DependencyObject source, List<AldenoShareFileDocModel> items, DragDropEffects dragEffects)
        {
            var dataObject = new DataObject(DataFormats.FileDrop, new[] { "ShareFileItem" });
            lock (_lock)
            {
                SelectedItems = new List<AldenoShareFileDocModel>(items);
            }
            DragDrop.DoDragDrop(source, dataObject, dragEffects);
        }

        public static bool HasSelectedItems()
        {
            lock (_lock)
            {
                return SelectedItems != null && SelectedItems.Count > 0;
            }
        }

        /// <summary>
        /// Imports the dragged items under target; true when at least one was imported. The
        /// selection is used up by the first drop.
        /// </summary>
        public static bool DropOnTarget(TreeViewViewBase target)
        {
            if (target == null)
                return false;
            List<AldenoShareFileDocModel> items;
            lock (_lock)
            {
                items = SelectedItems;
                SelectedItems = null;
            }
            if (items == null || items.Count == 0)
                return false;

            bool imported = false;
            try
            {
                List<AldenoDocPermissions> permissions = ClientPermissionsManager
                    .GetInstance(UserSettings.Instance.MostRecentServer.Port)
                    .GetPermissionsSetForNewItem(target.DocID, AldenoUser.Current.UserID);
                foreach (var item in items)
                {
                    item.Import(target.DocID, true, permissions);
                    imported = true;
                }
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Importing ShareFile items in DropOnTarget");
            }
            if (imported)
                (target as IRefreshable)?.Refresh();
            return imported;
        }
    }

    /// <summary>
    /// Thrown when the user may not do what was asked with an item (for example drop into a
    /// folder they cannot edit).
    /// </summary>
    public class InsufficientPermissionsException : Exception
    {
        public InsufficientPermissionsException(string message)
            : base(message)
        {
        }
    }
}
