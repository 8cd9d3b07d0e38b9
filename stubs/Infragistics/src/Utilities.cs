// Stand-in for Infragistics' static Infragistics.Windows.Utilities (visual-tree searches) and the
// Infragistics.Windows.Selection interface; the suite is not served by any registry here.
using System;
using System.Windows;
using System.Windows.Media;

namespace Infragistics.Windows
{
    public static class Utilities
    {
        static DependencyObject GetParent(DependencyObject element)
        {
            if (element is Visual || element is System.Windows.Media.Media3D.Visual3D)
                return VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element);
            return LogicalTreeHelper.GetParent(element);
        }

        public static DependencyObject GetAncestorFromType(DependencyObject descendant, Type type, bool allowSubclass)
        {
            for (var current = descendant == null ? null : GetParent(descendant); current != null; current = GetParent(current))
            {
                if (current.GetType() == type || (allowSubclass && type.IsInstanceOfType(current)))
                    return current;
            }
            return null;
        }

        public static FrameworkElement GetAncestorFromName(DependencyObject descendant, string name)
        {
            for (var current = descendant == null ? null : GetParent(descendant); current != null; current = GetParent(current))
            {
                if (current is FrameworkElement fe && fe.Name == name)
                    return fe;
            }
            return null;
        }

        public static FrameworkElement GetDescendantFromName(DependencyObject parent, string name)
        {
            return FindDescendant(parent, d => d is FrameworkElement fe && fe.Name == name) as FrameworkElement;
        }

        public static DependencyObject GetDescendantFromType(DependencyObject parent, Type type, bool allowSubclass)
        {
            return FindDescendant(parent, d => d.GetType() == type || (allowSubclass && type.IsInstanceOfType(d)));
        }

        public static T GetDescendantFromType<T>(DependencyObject parent, bool allowSubclass, Func<T, bool> callback) where T : DependencyObject
        {
            return (T)FindDescendant(parent, d => (d.GetType() == typeof(T) || (allowSubclass && d is T)) && (callback == null || callback((T)d)));
        }

        // Breadth-first over the visual tree, below the given element.
        static DependencyObject FindDescendant(DependencyObject parent, Func<DependencyObject, bool> match)
        {
            if (parent == null)
                return null;
            var queue = new System.Collections.Generic.Queue<DependencyObject>();
            queue.Enqueue(parent);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current != parent && match(current))
                    return current;
                if (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                {
                    if (current is FrameworkElement fe)
                        fe.ApplyTemplate();
                    int count = VisualTreeHelper.GetChildrenCount(current);
                    for (int i = 0; i < count; i++)
                        queue.Enqueue(VisualTreeHelper.GetChild(current, i));
                }
            }
            return null;
        }
    }
}

namespace Infragistics.Windows.Selection
{
    /// <summary>An item that a control's selection can hold (records of a data grid).</summary>
    public interface ISelectableItem
    {
        bool IsSelected { get; set; }
    }
}
