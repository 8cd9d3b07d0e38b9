/*
 * Runs a command whenever a ListBox gains a selected item. Setting the attached property stores
 * the command in the list box's Tag and hooks SelectionChanged. The handler reads the command back
 * from Tag, so anything else written to Tag replaces the command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZonalOCR.Behaviors
{
    public static class ListBoxCheckSelectedItemBehavior
    {
        public static readonly DependencyProperty CheckSelectedItemCommandProperty =
            DependencyProperty.RegisterAttached("CheckSelectedItemCommand", typeof(ICommand), typeof(ListBoxCheckSelectedItemBehavior), new PropertyMetadata(OnCheckSelectedItemCommandChanged));

        public static void SetCheckSelectedItemCommand(DependencyObject o, ICommand value) { o.SetValue(CheckSelectedItemCommandProperty, value); }

        public static ICommand GetCheckSelectedItemCommand(DependencyObject o) { return (ICommand)o.GetValue(CheckSelectedItemCommandProperty); }

        /// <summary>
        /// Each non-null assignment replaces any earlier subscription, so the command runs once
        /// per selection.
        /// </summary>
        private static void OnCheckSelectedItemCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var listBox = d as ListBox;
            if (listBox != null)
            {
                var ic = e.NewValue as ICommand;
                // A null value leaves Tag and the subscription as they were, so clearing the
                // property does not stop the command.
                if (ic != null)
                {
                    listBox.Tag = ic;
                    listBox.SelectionChanged -= OnSelectionChanged;
                    listBox.SelectionChanged += OnSelectionChanged;
                }
            }
        }

        private static void OnSelectionChanged(object s, SelectionChangedEventArgs a)
        {
            var listBox = s as ListBox;
            // Events that only deselect are ignored. When several items are added, only the first
            // goes to CanExecute and Execute.
            if (listBox != null && a != null && a.AddedItems.Count > 0)
            {
                ICommand ic = listBox.Tag as ICommand;
                if (ic != null && ic.CanExecute(a.AddedItems[0]))
                {
                    // The handler is unhooked during Execute so that a selection change made by
                    // the command itself does not run the command a second time.
                    listBox.SelectionChanged -= OnSelectionChanged;
                    ic.Execute(a.AddedItems[0]);
                    listBox.SelectionChanged += OnSelectionChanged;
                    a.Handled = true;
                }
            }
        }
    }
}
