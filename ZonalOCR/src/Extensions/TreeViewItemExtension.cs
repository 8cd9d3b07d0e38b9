#region Usings

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#endregion

namespace ZonalOCR.Extensions
{
    public static class TreeViewItemExtension
    {
        /// <summary>
        /// Get the level of the item in the tree.
        /// </summary>
        /// <param name="item">The item to find the level of.</param>
        /// <returns>The depth of the item in the tree.</returns>
        public static int GetDepth(this TreeViewItem item)
        {
            TreeViewItem parent;
            // Recursion returns on the first pass, so the loop body runs at most once; the root
            // item has depth 0.
            while ((parent = GetParent(item)) != null)
            {
                return GetDepth(parent) + 1;
            }
            return 0;
        }

        /// <summary>
        /// Gets the parent of a TreeViewItem.
        /// </summary>
        /// <param name="item">The item to get the parent from.</param>
        private static TreeViewItem GetParent(TreeViewItem item)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(item);

            // Walks up visual parents until it reaches a tree item or the TreeView; reaching the
            // TreeView gives null.
            while (!(parent is TreeViewItem || parent is TreeView))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as TreeViewItem;
        }
    }
}
