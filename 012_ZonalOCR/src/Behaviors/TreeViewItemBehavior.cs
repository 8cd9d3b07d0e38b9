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
        /// Each time a command is assigned another Expanded handler is added, and old ones are
        /// never removed.
        /// </summary>
        private static void OnExpandingBehaviourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as TreeViewItem;
            if (item != null)
            {
                var ic = e.NewValue as ICommand;
                if (ic != null)
                {
                    // Expanded bubbles up, so this handler also sees child items expanding;
                    // marking it handled stops parent items from acting on it again.
                    item.Expanded += (s, a) =>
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
                        // A DataContext that is not a HierarchicalBaseNode reaches the command as
                        // null.
                        ic.Execute(tv.DataContext as HierarchicalBaseNode);

                        // The expanded node is selected and scrolled into view after the command
                        // has run.
                        tv.IsSelected = true;
                        tv.BringIntoView();

                        a.Handled = true;
                    };
                }
            }
        }
    }
}
