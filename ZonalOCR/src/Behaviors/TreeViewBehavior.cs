/*
 * Exposes a TreeView's selected item as a bindable SelectedItem by copying the new item from each
 * SelectedItemChanged event. Setting SelectedItem from a binding selects it in the tree only when
 * the value is a TreeViewItem container; a plain data item is stored but selects nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace ZonalOCR.Behaviors
{
    public class TreeViewBehavior : Behavior<TreeView>
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeViewBehavior), new UIPropertyMetadata(null, OnSelectedItemChanged));

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        private static void OnSelectedItemChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var item = e.NewValue as TreeViewItem;
            item?.SetValue(TreeViewItem.IsSelectedProperty, true);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectedItemChanged += this.OnTreeViewSelectedItemChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            if (AssociatedObject != null)
            {
                this.AssociatedObject.SelectedItemChanged -= this.OnTreeViewSelectedItemChanged;
            }
        }

        private void OnTreeViewSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // This assignment also runs OnSelectedItemChanged, which does nothing unless the item
            // is itself a TreeViewItem.
            SelectedItem = e.NewValue;
        }
    }
}
