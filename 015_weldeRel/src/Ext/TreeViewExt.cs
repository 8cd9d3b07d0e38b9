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
            TreeViewItem container = input.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
            if (container != null)
                container.IsSelected = false;
        }
    }
}
