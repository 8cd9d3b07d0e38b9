// Stand-in for Infragistics' tab control (Infragistics.Windows.Controls), which no registry here serves:
// a WPF TabControl that also shows PostTabItemContent at the right of its tab strip.
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Infragistics.Windows.Controls
{
    public class XamTabControl : TabControl
    {
        public static readonly DependencyProperty PostTabItemContentProperty = DependencyProperty.Register(
            "PostTabItemContent", typeof(object), typeof(XamTabControl), new PropertyMetadata(null));

        public XamTabControl()
        {
            Template = CreateTemplate();
        }

        public object PostTabItemContent
        {
            get { return GetValue(PostTabItemContentProperty); }
            set { SetValue(PostTabItemContentProperty, value); }
        }

        // A dock panel: the tab strip on top (tabs, then the post-tab content at the right), the
        // selected tab's content below.
        static ControlTemplate CreateTemplate()
        {
            var strip = new FrameworkElementFactory(typeof(DockPanel));
            strip.SetValue(DockPanel.DockProperty, Dock.Top);
            var post = new FrameworkElementFactory(typeof(ContentPresenter));
            post.SetValue(DockPanel.DockProperty, Dock.Right);
            post.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(PostTabItemContentProperty));
            strip.AppendChild(post);
            var tabs = new FrameworkElementFactory(typeof(TabPanel));
            tabs.SetValue(Panel.IsItemsHostProperty, true);
            strip.AppendChild(tabs);

            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentSourceProperty, "SelectedContent");

            var root = new FrameworkElementFactory(typeof(DockPanel));
            root.AppendChild(strip);
            root.AppendChild(content);
            return new ControlTemplate(typeof(XamTabControl)) { VisualTree = root };
        }
    }

    public class TabItemEx : TabItem
    {
    }

    /// <summary>
    /// A control that shows one element it builds itself, not a template: the element is its only
    /// visual and logical child and is given all the control's room.
    /// </summary>
    public abstract class SingleChildControl : Control
    {
        FrameworkElement _child;

        /// <summary>Makes the element the control's child; called once, at the end of the constructor.</summary>
        protected void SetChild(FrameworkElement child)
        {
            _child = child;
            AddVisualChild(child);
            AddLogicalChild(child);
        }

        protected override int VisualChildrenCount { get { return _child == null ? 0 : 1; } }
        protected override Visual GetVisualChild(int index) { return _child; }
        protected override IEnumerator LogicalChildren { get { return new object[] { _child }.GetEnumerator(); } }

        protected override Size MeasureOverride(Size constraint)
        {
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            _child.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }
    }
}
