/*
 * Runs a command when that command is assigned through the attached property to a TextBlock,
 * passing the block's data context. No event is hooked, so the command runs again only when the
 * property value changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZonalOCR.Models;

namespace ZonalOCR.Behaviors
{
    public static class FileListItemBehavior
    {
        public static readonly DependencyProperty AfterSaveBehaviorProperty =
        DependencyProperty.RegisterAttached("AfterSaveBehavior", typeof(ICommand), typeof(FileListItemBehavior), new PropertyMetadata(OnSaveBehaviourChanged));

        public static void SetAfterSaveBehavior(DependencyObject o, ICommand value) { o.SetValue(AfterSaveBehaviorProperty, value); }

        public static ICommand GetAfterSaveBehavior(DependencyObject o) { return (ICommand)o.GetValue(AfterSaveBehaviorProperty); }

        private static void OnSaveBehaviourChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var item = d as TextBlock;
            if (item != null)
            {
                var ic = e.NewValue as ICommand;
                // A data context that is not a FileView reaches the command as null, and a null
                // new value runs nothing.
                ic?.Execute(item.DataContext as FileView);
            }
        }
    }
}
