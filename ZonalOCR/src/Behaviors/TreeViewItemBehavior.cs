/*
 * Runs a command each time a TreeViewItem expands, passing the item's data context as a
 * HierarchicalBaseNode, then selects the item and scrolls it into view. Setting the attached
 * property only hooks Expanded. The command is read fresh from the property on every expansion.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZonalOCR.Models;

namespace ZonalOCR.Behaviors
{
    public static class TreeViewItemBehavior
    {
        public static readonly DependencyProperty ExpandingBehaviourProperty =
        DependencyProperty.RegisterAttached("ExpandingBehaviour", typeof(ICommand), typeof(TreeViewItemBehavior), new PropertyMetadata(OnExpandingBehaviourChanged));

        public static void SetExpandingBehaviour(DependencyObject o, ICommand value) { o.SetValue(ExpandingBehaviourProperty, value); }

        public static ICommand GetExpandingBehaviour(DependencyObject o) { return (ICommand)o.GetValue(ExpandingBehaviourProperty); }

        /// <summary>
        /// Each non-null assignment replaces any earlier subscription, so the command runs once
        /// per expansion.
        /// </summary>
        private static void OnExpandingBehaviourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as TreeViewItem;
            if (item != null)
            {
                var ic = e.NewValue as ICommand;
                if (ic != null)
                {
                    item.Expanded -= OnExpanded;
                    item.Expanded += OnExpanded;
                }
            }
        }

        private static void OnExpanded(object s, RoutedEventArgs a)
        {
            var tv = s as TreeViewItem;
            if (tv == null)
            {
                return;
            }
            if (!tv.IsExpanded)
            {
                return;
            }
            // A data context of another type reaches the command as null. Clearing the property
            // leaves the handler hooked, but the ?. then skips the call.
            GetExpandingBehaviour(tv)?.Execute(tv.DataContext as HierarchicalBaseNode);

            tv.IsSelected = true;
            tv.BringIntoView();

            // Marking the event handled stops Expanded from bubbling on to ancestor items, which
            // would otherwise run the command too and take the selection.
            a.Handled = true;
        }
    }
}
