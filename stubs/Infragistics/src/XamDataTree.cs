// Stand-in for Infragistics' XamDataTree (Infragistics.Controls.Menus, .Primitives) and its drag start
// arguments (Infragistics.DragDrop), which no registry here serves. The tree builds one node per item of
// its ItemsSource and, through its node layouts, of each item's child collection; it lists the nodes of
// expanded branches in a scrollable NodesPanel and keeps the active node and the selected node.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Infragistics.Controls.Menus.Primitives;
using Infragistics.DragDrop;
using Infragistics.Windows.Controls;

namespace Infragistics.DragDrop
{
    public class DragDropStartEventArgs : CancelEventArgs
    {
        public DragDropStartEventArgs(object data)
        {
            Data = data;
        }

        public object Data { get; set; }
    }
}

namespace Infragistics.Controls.Menus.Primitives
{
    /// <summary>Stacks the node controls of a tree, scrolled by VerticalOffset; knows which nodes are in view.</summary>
    public class NodesPanel : Panel
    {
        readonly List<XamDataTreeNode> _visibleNodes = new List<XamDataTreeNode>();
        double _offset;
        double _extent;

        public ICollection<XamDataTreeNode> VisibleNodes { get { return _visibleNodes; } }

        internal event Action ScrollChanged;

        internal double Extent { get { return _extent; } }

        internal double VerticalOffset
        {
            get { return _offset; }
            set
            {
                var offset = Math.Max(0, Math.Min(value, _extent - ActualHeight));
                if (offset == _offset)
                    return;
                _offset = offset;
                InvalidateArrange();
            }
        }

        internal void ScrollIntoView(UIElement element)
        {
            double y = 0;
            foreach (UIElement child in InternalChildren)
            {
                if (child == element)
                {
                    double height = child.DesiredSize.Height;
                    if (y < _offset)
                        VerticalOffset = y;
                    else if (y + height > _offset + ActualHeight)
                        VerticalOffset = y + height - ActualHeight;
                    return;
                }
                y += child.DesiredSize.Height;
            }
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            double width = 0, height = 0;
            foreach (UIElement child in InternalChildren)
            {
                child.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                width = Math.Max(width, child.DesiredSize.Width);
                height += child.DesiredSize.Height;
            }
            _extent = height;
            return new Size(double.IsInfinity(availableSize.Width) ? width : Math.Min(width, availableSize.Width),
                            double.IsInfinity(availableSize.Height) ? height : Math.Min(height, availableSize.Height));
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _offset = Math.Max(0, Math.Min(_offset, _extent - finalSize.Height));
            _visibleNodes.Clear();
            double y = -_offset;
            foreach (UIElement child in InternalChildren)
            {
                double height = child.DesiredSize.Height;
                child.Arrange(new Rect(0, y, Math.Max(finalSize.Width, child.DesiredSize.Width), height));
                if (y + height > 0 && y < finalSize.Height && child is XamDataTreeNodeControl control)
                    _visibleNodes.Add(control.Node);
                y += height;
            }
            ScrollChanged?.Invoke();
            return finalSize;
        }
    }
}

namespace Infragistics.Controls.Menus
{
    public enum TreeSelectionType { Single }

    public enum TreeInvokeAction { Code, Click }

    public class TreeSelectionSettings
    {
        public TreeSelectionType NodeSelection { get; set; }
    }

    public class TreeDragAndDropSettings
    {
        public bool AllowDragging { get; set; }
    }

    /// <summary>How the nodes of one level look: Key names the parent's child collection, TargetTypeName the item type.</summary>
    public class NodeLayout
    {
        public string Key { get; set; }
        public string TargetTypeName { get; set; }
        public string DisplayMemberPath { get; set; }
        public string IsExpandedMemberPath { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public XamDataTree Tree { get; internal set; }
    }

    public class NodeLayoutCollection : ObservableCollection<NodeLayout>
    {
    }

    public class XamDataTreeNodesCollection : ReadOnlyCollection<XamDataTreeNode>
    {
        internal XamDataTreeNodesCollection() : base(new List<XamDataTreeNode>()) { }
        internal IList<XamDataTreeNode> List { get { return Items; } }
    }

    /// <summary>What a node control's template and item template bind to.</summary>
    public class XamDataTreeNodeDataContext
    {
        internal XamDataTreeNodeDataContext(XamDataTreeNode node)
        {
            Node = node;
        }

        public XamDataTreeNode Node { get; private set; }
        public object Data { get { return Node.Data; } }
    }

    public class XamDataTreeNodeControl : ContentControl
    {
        public XamDataTreeNode Node { get; internal set; }
    }

    public class XamDataTreeNode : INotifyPropertyChanged
    {
        readonly XamDataTree _tree;
        XamDataTreeNodesCollection _nodes;
        IEnumerable _childSource;
        bool _isExpanded;
        internal bool Active;
        internal bool Selected;
        internal readonly int Level;
        internal XamDataTreeNodeControl Control;

        internal XamDataTreeNode(XamDataTree tree, object data, NodeLayout layout, int level)
        {
            _tree = tree;
            Data = data;
            NodeLayout = layout;
            Level = level;
            var expandedProperty = MemberOf(layout?.IsExpandedMemberPath);
            if (expandedProperty != null && expandedProperty.PropertyType == typeof(bool))
                _isExpanded = (bool)expandedProperty.GetValue(data, null);
            if (data is INotifyPropertyChanged notify && expandedProperty != null)
                notify.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == expandedProperty.Name)
                        IsExpanded = (bool)expandedProperty.GetValue(Data, null);
                };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public object Data { get; private set; }
        public NodeLayout NodeLayout { get; private set; }

        public XamDataTreeNodesCollection Nodes
        {
            get
            {
                if (_nodes == null)
                {
                    _nodes = new XamDataTreeNodesCollection();
                    _childSource = _tree.ChildSourceOf(Data);
                    if (_childSource is INotifyCollectionChanged notify)
                        notify.CollectionChanged += (s, e) => { _tree.SyncNodes(_nodes, _childSource, Level + 1); _tree.Refresh(); Notify("HasChildren"); };
                    _tree.SyncNodes(_nodes, _childSource, Level + 1);
                }
                return _nodes;
            }
        }

        public bool HasChildren { get { return Nodes.Count > 0; } }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                    return;
                _isExpanded = value;
                var expandedProperty = MemberOf(NodeLayout?.IsExpandedMemberPath);
                if (expandedProperty != null && expandedProperty.CanWrite && expandedProperty.PropertyType == typeof(bool))
                    expandedProperty.SetValue(Data, value, null);
                Notify("IsExpanded");
                _tree.Refresh();
            }
        }

        public bool IsActive
        {
            get { return Active; }
            set
            {
                if (value)
                    _tree.ActiveNode = this;
                else if (Active)
                    _tree.ActiveNode = null;
            }
        }

        public bool IsSelected
        {
            get { return Selected; }
            set { _tree.SelectNode(this, value); }
        }

        PropertyInfo MemberOf(string name)
        {
            return string.IsNullOrEmpty(name) || Data == null ? null : Data.GetType().GetProperty(name);
        }

        internal void Notify(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class InitializeNodeEventArgs : EventArgs
    {
        public InitializeNodeEventArgs(XamDataTreeNode node)
        {
            Node = node;
        }

        public XamDataTreeNode Node { get; private set; }
    }

    public class NodeSelectionEventArgs : EventArgs
    {
        public NodeSelectionEventArgs(ReadOnlyCollection<XamDataTreeNode> originalSelectedNodes, ReadOnlyCollection<XamDataTreeNode> currentSelectedNodes)
        {
            OriginalSelectedNodes = originalSelectedNodes;
            CurrentSelectedNodes = currentSelectedNodes;
        }

        public ReadOnlyCollection<XamDataTreeNode> OriginalSelectedNodes { get; private set; }
        public ReadOnlyCollection<XamDataTreeNode> CurrentSelectedNodes { get; private set; }
    }

    public class XamDataTree : SingleChildControl
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(IEnumerable), typeof(XamDataTree), new PropertyMetadata(null, (d, e) => ((XamDataTree)d).OnItemsSourceChanged(e.OldValue, e.NewValue)));

        public static readonly DependencyProperty NodeStyleProperty = DependencyProperty.Register(
            "NodeStyle", typeof(Style), typeof(XamDataTree), new PropertyMetadata(null, (d, e) => ((XamDataTree)d).Refresh()));

        readonly Grid _root = new Grid();
        readonly NodesPanel _panel = new NodesPanel();
        readonly ScrollBar _scrollBar = new ScrollBar { Name = "VerticalScrollBar", Orientation = Orientation.Vertical };
        readonly NodeLayoutCollection _layouts = new NodeLayoutCollection();
        readonly XamDataTreeNodesCollection _nodes = new XamDataTreeNodesCollection();
        readonly List<XamDataTreeNode> _selected = new List<XamDataTreeNode>();
        XamDataTreeNode _activeNode;
        XamDataTreeNode _pendingScroll;
        Point _pressPoint;
        bool _refreshQueued;

        public XamDataTree()
        {
            _root.ColumnDefinitions.Add(new ColumnDefinition());
            _root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            var clip = new Border { ClipToBounds = true, Child = _panel, Background = Brushes.Transparent };
            _root.Children.Add(clip);
            Grid.SetColumn(_scrollBar, 1);
            _root.Children.Add(_scrollBar);
            _scrollBar.Scroll += (s, e) => _panel.VerticalOffset = _scrollBar.Value;
            _panel.ScrollChanged += () =>
            {
                _scrollBar.Maximum = Math.Max(0, _panel.Extent - _panel.ActualHeight);
                _scrollBar.ViewportSize = _panel.ActualHeight;
                _scrollBar.Value = _panel.VerticalOffset;
                _scrollBar.Visibility = _scrollBar.Maximum > 0 ? Visibility.Visible : Visibility.Collapsed;
            };
            _layouts.CollectionChanged += (s, e) =>
            {
                foreach (NodeLayout layout in e.NewItems ?? new NodeLayout[0])
                    layout.Tree = this;
                Rebuild();
            };
            SelectionSettings = new TreeSelectionSettings();
            DragAndDropSettings = new TreeDragAndDropSettings();
            SetChild(_root);
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public Style NodeStyle
        {
            get { return (Style)GetValue(NodeStyleProperty); }
            set { SetValue(NodeStyleProperty, value); }
        }

        public TreeSelectionSettings SelectionSettings { get; set; }
        public TreeDragAndDropSettings DragAndDropSettings { get; set; }
        public NodeLayoutCollection GlobalNodeLayouts { get { return _layouts; } }
        public XamDataTreeNodesCollection Nodes { get { return _nodes; } }

        public XamDataTreeNode ActiveNode
        {
            get { return _activeNode; }
            set { SetActiveNode(value, TreeInvokeAction.Code, true); }
        }

        public event EventHandler<InitializeNodeEventArgs> InitializeNode;
        public event EventHandler<DragDropStartEventArgs> NodeDraggingStart;
        public event EventHandler<NodeSelectionEventArgs> SelectedNodesCollectionChanged;

        /// <summary>The node a drag starts from: the one last pressed or selected.</summary>
        XamDataTreeNode CurrentDraggingNode { get; set; }

        protected NodesPanel Panel { get { return _panel; } }

        // A node whose control is not made yet is scrolled to once the panel is filled.
        protected void ScrollNodeIntoView(XamDataTreeNode node)
        {
            _pendingScroll = node?.Control == null ? node : null;
            if (node?.Control != null)
            {
                _panel.UpdateLayout();
                _panel.ScrollIntoView(node.Control);
            }
        }

        protected virtual void SetActiveNode(XamDataTreeNode node, TreeInvokeAction action, bool scrollToView)
        {
            if (node == _activeNode)
                return;
            if (_activeNode != null)
            {
                _activeNode.Active = false;
                _activeNode.Notify("IsActive");
            }
            _activeNode = node;
            if (node != null)
            {
                node.Active = true;
                node.Notify("IsActive");
                if (scrollToView)
                    ScrollNodeIntoView(node);
            }
        }

        internal void SelectNode(XamDataTreeNode node, bool selected)
        {
            if (node.Selected == selected)
                return;
            var original = _selected.ToList().AsReadOnly();
            if (selected)
            {
                foreach (var other in _selected)
                {
                    other.Selected = false;
                    other.Notify("IsSelected");
                }
                _selected.Clear();
                _selected.Add(node);
            }
            else
                _selected.Remove(node);
            node.Selected = selected;
            node.Notify("IsSelected");
            SelectedNodesCollectionChanged?.Invoke(this, new NodeSelectionEventArgs(original, _selected.ToList().AsReadOnly()));
        }

        // The child items of a data item: its collection property named by a node layout's Key.
        internal IEnumerable ChildSourceOf(object data)
        {
            if (data == null)
                return null;
            foreach (var key in _layouts.Select(l => l.Key).Where(k => !string.IsNullOrEmpty(k)).Distinct())
            {
                var property = data.GetType().GetProperty(key);
                if (property != null && typeof(IEnumerable).IsAssignableFrom(property.PropertyType) && property.PropertyType != typeof(string))
                    return property.GetValue(data, null) as IEnumerable;
            }
            return null;
        }

        NodeLayout LayoutOf(object item)
        {
            for (var type = item?.GetType(); type != null; type = type.BaseType)
            {
                var layout = _layouts.FirstOrDefault(l => l.TargetTypeName == type.Name || l.TargetTypeName == type.FullName);
                if (layout != null)
                    return layout;
            }
            return _layouts.FirstOrDefault(l => string.IsNullOrEmpty(l.TargetTypeName)) ?? _layouts.FirstOrDefault();
        }

        // One node per item; nodes of items that stay are kept, with their state.
        internal void SyncNodes(XamDataTreeNodesCollection nodes, IEnumerable source, int level)
        {
            var old = nodes.List.ToList();
            nodes.List.Clear();
            foreach (var item in source ?? new object[0])
            {
                var node = old.FirstOrDefault(n => Equals(n.Data, item));
                if (node != null)
                    old.Remove(node);
                else
                {
                    node = new XamDataTreeNode(this, item, LayoutOf(item), level);
                    InitializeNode?.Invoke(this, new InitializeNodeEventArgs(node));
                }
                nodes.List.Add(node);
            }
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= OnRootCollectionChanged;
            if (newValue is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += OnRootCollectionChanged;
            Rebuild();
        }

        void OnRootCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        void Rebuild()
        {
            SyncNodes(_nodes, ItemsSource, 0);
            Refresh();
        }

        // The panel is refilled once per dispatcher turn, however many changes ask for it.
        internal void Refresh()
        {
            if (_refreshQueued)
                return;
            _refreshQueued = true;
            Dispatcher.BeginInvoke(new Action(FillPanel), System.Windows.Threading.DispatcherPriority.DataBind);
        }

        void FillPanel()
        {
            _refreshQueued = false;
            var shown = new List<XamDataTreeNode>();
            Flatten(_nodes, shown);
            _panel.Children.Clear();
            foreach (var node in shown)
                _panel.Children.Add(node.Control ?? (node.Control = CreateControl(node)));
            if (_pendingScroll != null && _pendingScroll.Control != null)
                ScrollNodeIntoView(_pendingScroll);
        }

        static void Flatten(IEnumerable<XamDataTreeNode> nodes, List<XamDataTreeNode> shown)
        {
            foreach (var node in nodes)
            {
                shown.Add(node);
                if (node.IsExpanded)
                    Flatten(node.Nodes, shown);
            }
        }

        XamDataTreeNodeControl CreateControl(XamDataTreeNode node)
        {
            var context = new XamDataTreeNodeDataContext(node);
            var control = new XamDataTreeNodeControl
            {
                Node = node,
                DataContext = context,
                Margin = new Thickness(node.Level * 16, 0, 0, 0),
            };
            // An item template shows the node's data context; otherwise the node shows its display member.
            if (node.NodeLayout?.ItemTemplate != null)
            {
                control.Content = context;
                control.ContentTemplate = node.NodeLayout.ItemTemplate;
            }
            else
                control.SetBinding(ContentControl.ContentProperty, new Binding(string.IsNullOrEmpty(node.NodeLayout?.DisplayMemberPath) ? "Data" : "Data." + node.NodeLayout.DisplayMemberPath));
            if (NodeStyle != null)
                control.Style = NodeStyle;
            else
                control.Template = DefaultNodeTemplate();
            control.MouseLeftButtonDown += (s, e) => OnNodePressed(node, e);
            control.MouseRightButtonDown += (s, e) => OnNodePressed(node, e);
            control.MouseMove += (s, e) => OnNodeMouseMove(node, e);
            return control;
        }

        // An expander toggle (shown when the node has children) and the node's content.
        static ControlTemplate DefaultNodeTemplate()
        {
            var toggle = new FrameworkElementFactory(typeof(ToggleButton));
            toggle.SetValue(FrameworkElement.WidthProperty, 12.0);
            toggle.SetValue(FrameworkElement.HeightProperty, 12.0);
            toggle.SetValue(FrameworkElement.MarginProperty, new Thickness(2, 0, 2, 0));
            toggle.SetBinding(ToggleButton.IsCheckedProperty, new Binding("Node.IsExpanded") { Mode = BindingMode.TwoWay });
            toggle.SetBinding(UIElement.VisibilityProperty, new Binding("Node.HasChildren") { Converter = new BooleanToVisibilityConverter() });
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.Name = "PART_Header";
            var root = new FrameworkElementFactory(typeof(StackPanel));
            root.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            root.AppendChild(toggle);
            root.AppendChild(content);
            return new ControlTemplate(typeof(XamDataTreeNodeControl)) { VisualTree = root };
        }

        void OnNodePressed(XamDataTreeNode node, MouseButtonEventArgs e)
        {
            _pressPoint = e.GetPosition(this);
            CurrentDraggingNode = node;
            SetActiveNode(node, TreeInvokeAction.Click, true);
            SelectNode(node, true);
        }

        void OnNodeMouseMove(XamDataTreeNode node, MouseEventArgs e)
        {
            if (!DragAndDropSettings.AllowDragging || CurrentDraggingNode == null)
                return;
            if (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed)
            {
                CurrentDraggingNode = null;
                return;
            }
            var delta = e.GetPosition(this) - _pressPoint;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            var dragged = CurrentDraggingNode;
            CurrentDraggingNode = null;
            var args = new DragDropStartEventArgs(dragged);
            NodeDraggingStart?.Invoke(this, args);
            if (!args.Cancel && dragged.Control != null)
                System.Windows.DragDrop.DoDragDrop(dragged.Control, dragged.Data, DragDropEffects.Copy | DragDropEffects.Move);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            base.OnMouseWheel(e);
            _panel.VerticalOffset -= e.Delta / 3.0;
        }
    }
}
