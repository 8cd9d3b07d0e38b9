/*
 * Searches the WPF visual tree below an element for descendants of a given type. Both methods walk
 * it depth-first, and each child is tested before its own subtree is searched. A null root gives
 * no result.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZonalOCR.Helpers
{
    public class VisualHelper
    {
        /// <summary>
        /// Returns the first match in depth-first order, or null. For a root with children A and B,
        /// where A contains the match C and B is itself a match, C is returned, because A's subtree
        /// is searched before B.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        return (T)child;
                    }

                    // The search descends only when the child itself is not a match. A match's own
                    // descendants are never searched.
                    T childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }
            return null;
        }

        /// <summary>
        /// Lazily yields every match in depth-first order. Unlike FindVisualChild, it also searches
        /// the descendants of a matching child, so nested matches are returned too.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }
    }
}
