/*
 * Attached properties for scrolling an ItemsControl or ScrollViewer.
 * ResetScrollOnItemsSourceChanged watches ItemsSource through a property descriptor. Whenever the
 * source is replaced, or its collection raises CollectionChanged, it waits for item containers to
 * be generated and then scrolls the parent ScrollViewer to its left end. The two wheel properties
 * turn mouse-wheel input on a ScrollViewer into one line step left/right or up/down. They mark the
 * event handled so the default wheel scrolling does not also run.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZonalOCR.Behaviors
{
    public static class ScrollViewerBehavior
    {
        /// <summary>
        /// Setting this to true starts watching ItemsSource for replacements, and false stops
        /// watching for later ones.
        /// </summary>
        public static readonly DependencyProperty ResetScrollOnItemsSourceChangedProperty =
            DependencyProperty.RegisterAttached(
                "ResetScrollOnItemsSourceChanged",
                typeof(bool),
                typeof(ScrollViewerBehavior),
                new UIPropertyMetadata(default(bool), OnItemsSourcePropertyChanged));

        public static bool GetResetScrollOnItemsSourceChanged(DependencyObject obj)
        {
            return (bool)obj.GetValue(ResetScrollOnItemsSourceChangedProperty);
        }

        public static void SetResetScrollOnItemsSourceChanged(DependencyObject obj, bool value)
        {
            obj.SetValue(ResetScrollOnItemsSourceChangedProperty, value);
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var itemsControl = obj as ItemsControl;
            // On any element that is not an ItemsControl the flag has no effect.
            if (itemsControl == null) return;

            // ItemsSource raises no changed event of its own, so the descriptor's AddValueChanged
            // is what lets the code see the source being replaced.
            var descriptor = DependencyPropertyDescriptor.FromProperty(ItemsControl.ItemsSourceProperty, typeof(ItemsControl));
            if (descriptor != null)
            {
                if ((bool)e.NewValue)
                {
                    descriptor.AddValueChanged(itemsControl, ItemsSourceChanged);
                }
                else
                {
                    descriptor.RemoveValueChanged(itemsControl, ItemsSourceChanged);
                }
            }
        }

        private static void ItemsSourceChanged(object sender, EventArgs e)
        {
            var itemsControl = sender as ItemsControl;
            ResetScroll(itemsControl);

            var notifyCollectionChanged = itemsControl.ItemsSource as INotifyCollectionChanged;
            if (notifyCollectionChanged != null)
            {
                // Edits inside the same source also trigger a reset, not only replacing the
                // source.
                notifyCollectionChanged.CollectionChanged += (o, args) => ResetScroll(itemsControl);
            }
        }

        private static void ResetScroll(ItemsControl itemsControl)
        {
            // eh is declared before it is assigned so the lambda can refer to itself and
            // unsubscribe once containers exist. Until then, each StatusChanged is checked and
            // ignored.
            EventHandler eh = null;
            eh = new EventHandler(
                    (object sender, EventArgs e) =>
                    {
                        if (itemsControl.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                        {
                            // Only a ScrollViewer that is the control's direct logical parent gets
                            // scrolled. With any other parent the cast yields null and the
                            // null-conditional call skips the scroll.
                            var scrollViewer = itemsControl.Parent as ScrollViewer;
                            scrollViewer?.ScrollToLeftEnd();

                            itemsControl.ItemContainerGenerator.StatusChanged -= eh;
                        }
                    });

            itemsControl.ItemContainerGenerator.StatusChanged += eh;
        }

        public static readonly DependencyProperty IsHorizontalScrollOnWheelEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsHorizontalScrollOnWheelEnabled",
                typeof(bool),
                typeof(ScrollViewerBehavior),
                new UIPropertyMetadata(default(bool), OnIsHorizontalScrollOnWheelEnabledChanged));

        public static bool GetIsHorizontalScrollOnWheelEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsHorizontalScrollOnWheelEnabledProperty);
        }

        public static void SetIsHorizontalScrollOnWheelEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsHorizontalScrollOnWheelEnabledProperty, value);
        }

        public static readonly DependencyProperty IsVerticalScrollOnWheelEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsVerticalScrollOnWheelEnabled",
                typeof(bool),
                typeof(ScrollViewerBehavior),
                new UIPropertyMetadata(default(bool), OnIsVerticalScrollOnWheelEnabledChanged));

        public static bool GetIsVerticalScrollOnWheelEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsVerticalScrollOnWheelEnabledProperty);
        }

        public static void SetIsVerticalScrollOnWheelEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsVerticalScrollOnWheelEnabledProperty, value);
        }

        private static void OnIsHorizontalScrollOnWheelEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sv = d as ScrollViewer;

            if ((bool)e.NewValue)
            {
                sv.PreviewMouseWheel += sv_HorizontalPreviewMouseWheel;
            }
            else
            {
                sv.PreviewMouseWheel -= sv_HorizontalPreviewMouseWheel;
            }
        }

        private static void sv_HorizontalPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var sv = sender as ScrollViewer;
            // A positive Delta maps to left, and anything else, zero included, maps to right. One
            // event moves exactly one line whatever Delta's size, so Delta 120 and Delta 240 each
            // give a single LineLeft.
            if (e.Delta > 0)
            {
                sv.LineLeft();
            }
            else
            {
                sv.LineRight();
            }

            // The event is handled in the preview phase so the ScrollViewer's own wheel handling,
            // which scrolls vertically, does not run as well.
            e.Handled = true;
        }

        private static void OnIsVerticalScrollOnWheelEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sv = d as ScrollViewer;

            if ((bool)e.NewValue)
            {
                sv.PreviewMouseWheel += sv_VerticalPreviewMouseWheel;
            }
            else
            {
                sv.PreviewMouseWheel -= sv_VerticalPreviewMouseWheel;
            }
        }

        private static void sv_VerticalPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var sv = sender as ScrollViewer;
            // Uses the same mapping as the horizontal handler: a positive Delta scrolls up one
            // line and anything else scrolls down one line, replacing the default wheel step with
            // single-line steps.
            if (e.Delta > 0)
            {
                sv.LineUp();
            }
            else
            {
                sv.LineDown();
            }

            e.Handled = true;
        }
    }
}
