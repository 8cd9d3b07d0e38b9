/*
 * Clears a TreeView's selection by finding the generated TreeViewItem for the selected item and
 * unselecting it, searching nested levels recursively because each level has its own
 * ItemContainerGenerator.
 */
using System.Windows;
using System.Windows.Controls;

namespace weldeRel.Ext
{
    public static class TreeViewExt
    {
        public static void ClearSelection(this TreeView input)
        {
            object item = input.SelectedItem;
            if (item == null)
                return;

            // ContainerFromItem returns null when no container has been generated for the item,
            // and the selection is then left unchanged.
            TreeViewItem container = FindContainer(input, item);
            if (container != null)
                container.IsSelected = false;
        }

        private static TreeViewItem FindContainer(ItemsControl parent, object item)
        {
            // A generator only knows its own direct items, so an item nested deeper must be found
            // by descending into child containers.
            TreeViewItem container = parent.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (container != null)
                return container;
            foreach (object child in parent.Items)
            {
                // Children with no generated container give null and their subtrees are skipped.
                ItemsControl childControl = parent.ItemContainerGenerator.ContainerFromItem(child) as ItemsControl;
                if (childControl != null)
                {
                    container = FindContainer(childControl, item);
                    if (container != null)
                        return container;
                }
            }
            return null;
        }
    }
}
