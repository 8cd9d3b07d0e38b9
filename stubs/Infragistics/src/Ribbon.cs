// Stand-in for Infragistics' ribbon (Infragistics.Windows.Ribbon), which no registry here serves.
// A ribbon window is a window; its ribbon is a quick-access toolbar above (or below) a XamTabControl whose
// tabs are the ribbon's tabs and the tabs of its visible contextual tab groups; a tab shows its groups.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Infragistics.Windows.Controls;
using Infragistics.Windows.Ribbon.Events;

namespace Infragistics.Windows.Ribbon
{
    public class XamRibbonWindow : Window
    {
        public static readonly RoutedCommand CloseCommand = new RoutedCommand("Close", typeof(XamRibbonWindow));
    }

    public enum QuickAccessToolbarLocation { Above, Below }

    public enum RibbonToolSizingMode { ImageAndTextNormal, ImageOnly }

    public enum QatPlaceholderToolType { Button }

    public static class RibbonBrushKeys
    {
        /// <summary>Resource key of the brush that fills the ribbon.</summary>
        public static readonly ResourceKey ContainerFillKey = new ComponentResourceKey(typeof(RibbonBrushKeys), "ContainerFill");
    }

    [ContentProperty("Tabs")]
    public class XamRibbon : SingleChildControl
    {
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(
            "IsMinimized", typeof(bool), typeof(XamRibbon), new PropertyMetadata(false, (d, e) => ((XamRibbon)d).UpdateMinimized()));

        public static readonly DependencyProperty QuickAccessToolbarLocationProperty = DependencyProperty.Register(
            "QuickAccessToolbarLocation", typeof(QuickAccessToolbarLocation), typeof(XamRibbon),
            new PropertyMetadata(QuickAccessToolbarLocation.Above, (d, e) => ((XamRibbon)d).UpdateToolbarLocation()));

        public static readonly RoutedEvent RibbonTabItemSelectedEvent = EventManager.RegisterRoutedEvent(
            "RibbonTabItemSelected", RoutingStrategy.Bubble, typeof(EventHandler<RibbonTabItemSelectedEventArgs>), typeof(XamRibbon));

        public static readonly RoutedEvent RibbonTabItemOpenedEvent = EventManager.RegisterRoutedEvent(
            "RibbonTabItemOpened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(XamRibbon));

        readonly DockPanel _root = new DockPanel();
        readonly XamTabControl _tabControl = new XamTabControl();
        readonly QuickAccessToolbar _toolbar = new QuickAccessToolbar();
        readonly ObservableCollection<RibbonTabItem> _tabs = new ObservableCollection<RibbonTabItem>();
        readonly ObservableCollection<ContextualTabGroup> _groups = new ObservableCollection<ContextualTabGroup>();
        RibbonTabItem _selectedTab;
        bool _rebuilding;

        public XamRibbon()
        {
            _root.SetResourceReference(Panel.BackgroundProperty, RibbonBrushKeys.ContainerFillKey);
            _root.Children.Add(_toolbar);
            _root.Children.Add(_tabControl);
            UpdateToolbarLocation();
            _tabControl.SelectionChanged += (s, e) =>
            {
                if (e.OriginalSource == _tabControl && !_rebuilding)
                    OnSelectedTabChanged();
            };
            _tabs.CollectionChanged += (s, e) => RebuildTabs();
            _groups.CollectionChanged += OnGroupsChanged;
            SetChild(_root);
        }

        public ObservableCollection<RibbonTabItem> Tabs { get { return _tabs; } }
        public ObservableCollection<ContextualTabGroup> ContextualTabGroups { get { return _groups; } }
        public QuickAccessToolbar QuickAccessToolbar { get { return _toolbar; } }

        public bool IsMinimized
        {
            get { return (bool)GetValue(IsMinimizedProperty); }
            set { SetValue(IsMinimizedProperty, value); }
        }

        public QuickAccessToolbarLocation QuickAccessToolbarLocation
        {
            get { return (QuickAccessToolbarLocation)GetValue(QuickAccessToolbarLocationProperty); }
            set { SetValue(QuickAccessToolbarLocationProperty, value); }
        }

        public RibbonTabItem SelectedTab
        {
            get { return _tabControl.SelectedItem as RibbonTabItem; }
            set { _tabControl.SelectedItem = value; }
        }

        public event EventHandler<RibbonTabItemSelectedEventArgs> RibbonTabItemSelected
        {
            add { AddHandler(RibbonTabItemSelectedEvent, value); }
            remove { RemoveHandler(RibbonTabItemSelectedEvent, value); }
        }

        public event RoutedEventHandler RibbonTabItemOpened
        {
            add { AddHandler(RibbonTabItemOpenedEvent, value); }
            remove { RemoveHandler(RibbonTabItemOpenedEvent, value); }
        }

        void OnSelectedTabChanged()
        {
            var previous = _selectedTab;
            _selectedTab = SelectedTab;
            // Selections made while the ribbon is being built (before it is loaded) raise nothing.
            if (previous != _selectedTab && IsLoaded)
                RaiseEvent(new RibbonTabItemSelectedEventArgs(_selectedTab, previous) { RoutedEvent = RibbonTabItemSelectedEvent });
        }

        // A click on a tab of a minimized ribbon opens that tab.
        internal void OnTabClicked(RibbonTabItem tab)
        {
            if (IsMinimized)
                RaiseEvent(new RoutedEventArgs(RibbonTabItemOpenedEvent, tab));
        }

        void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (ContextualTabGroup group in e.NewItems ?? new ContextualTabGroup[0])
                group.Owner = this;
            RebuildTabs();
        }

        // The tab strip holds the ribbon's tabs, then the tabs of each visible contextual group.
        internal void RebuildTabs()
        {
            var selected = SelectedTab;
            _rebuilding = true;
            try
            {
                _tabControl.Items.Clear();
                foreach (var tab in _tabs.Concat(_groups.Where(g => g.IsVisible).SelectMany(g => g.Tabs)))
                {
                    tab.Ribbon = this;
                    _tabControl.Items.Add(tab);
                }
                if (selected != null && _tabControl.Items.Contains(selected))
                    _tabControl.SelectedItem = selected;
                else if (_tabControl.Items.Count > 0)
                    _tabControl.SelectedIndex = 0;
            }
            finally
            {
                _rebuilding = false;
            }
            OnSelectedTabChanged();
            UpdateMinimized();
        }

        void UpdateMinimized()
        {
            foreach (var tab in _tabControl.Items.OfType<RibbonTabItem>())
                tab.GroupsPanel.Visibility = IsMinimized ? Visibility.Collapsed : Visibility.Visible;
        }

        void UpdateToolbarLocation()
        {
            DockPanel.SetDock(_toolbar, QuickAccessToolbarLocation == QuickAccessToolbarLocation.Below ? Dock.Bottom : Dock.Top);
        }
    }

    /// <summary>A ribbon tab: its content is its groups, side by side.</summary>
    [ContentProperty("RibbonGroups")]
    public class RibbonTabItem : TabItem
    {
        readonly ObservableCollection<RibbonGroup> _ribbonGroups = new ObservableCollection<RibbonGroup>();
        internal readonly StackPanel GroupsPanel = new StackPanel { Orientation = Orientation.Horizontal };
        internal XamRibbon Ribbon;

        public RibbonTabItem()
        {
            Content = GroupsPanel;
            _ribbonGroups.CollectionChanged += (s, e) =>
            {
                GroupsPanel.Children.Clear();
                foreach (var group in _ribbonGroups)
                    GroupsPanel.Children.Add(group);
            };
        }

        public ObservableCollection<RibbonGroup> RibbonGroups { get { return _ribbonGroups; } }

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            Ribbon?.OnTabClicked(this);
        }
    }

    /// <summary>A captioned group of tools in a ribbon tab.</summary>
    public class RibbonGroup : HeaderedItemsControl
    {
        public static readonly DependencyProperty MaximumSizeProperty = DependencyProperty.RegisterAttached(
            "MaximumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup), new PropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));

        public static readonly DependencyProperty MinimumSizeProperty = DependencyProperty.RegisterAttached(
            "MinimumSize", typeof(RibbonToolSizingMode), typeof(RibbonGroup), new PropertyMetadata(RibbonToolSizingMode.ImageAndTextNormal));

        public RibbonGroup()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
        }

        public static RibbonToolSizingMode GetMaximumSize(DependencyObject d) { return (RibbonToolSizingMode)d.GetValue(MaximumSizeProperty); }
        public static void SetMaximumSize(DependencyObject d, RibbonToolSizingMode value) { d.SetValue(MaximumSizeProperty, value); }
        public static RibbonToolSizingMode GetMinimumSize(DependencyObject d) { return (RibbonToolSizingMode)d.GetValue(MinimumSizeProperty); }
        public static void SetMinimumSize(DependencyObject d, RibbonToolSizingMode value) { d.SetValue(MinimumSizeProperty, value); }
    }

    /// <summary>A set of tabs that the ribbon shows only while the group is visible.</summary>
    [ContentProperty("Tabs")]
    public class ContextualTabGroup : DependencyObject
    {
        public static readonly DependencyProperty IsVisibleProperty = DependencyProperty.Register(
            "IsVisible", typeof(bool), typeof(ContextualTabGroup), new PropertyMetadata(false, (d, e) => ((ContextualTabGroup)d).Owner?.RebuildTabs()));

        readonly ObservableCollection<RibbonTabItem> _tabs = new ObservableCollection<RibbonTabItem>();
        internal XamRibbon Owner;

        public ContextualTabGroup()
        {
            _tabs.CollectionChanged += (s, e) => Owner?.RebuildTabs();
        }

        public ObservableCollection<RibbonTabItem> Tabs { get { return _tabs; } }

        public bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }
    }

    /// <summary>A ribbon button: shows its small image when it has no other content.</summary>
    public class ButtonTool : Button
    {
        public static readonly DependencyProperty SmallImageProperty = DependencyProperty.Register(
            "SmallImage", typeof(ImageSource), typeof(ButtonTool), new PropertyMetadata(null, (d, e) =>
            {
                var button = (ButtonTool)d;
                if (button.Content == null || button.Content is Image)
                    button.Content = e.NewValue == null ? null : new Image { Source = (ImageSource)e.NewValue, Width = 16, Height = 16 };
            }));

        public ImageSource SmallImage
        {
            get { return (ImageSource)GetValue(SmallImageProperty); }
            set { SetValue(SmallImageProperty, value); }
        }
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
    }

    public class QuickAccessToolbar : ToolBar
    {
    }

    /// <summary>A quick-access toolbar entry standing for the tool with the id TargetId.</summary>
    public class QatPlaceholderTool : ContentControl
    {
        public QatPlaceholderTool(string targetId, QatPlaceholderToolType targetType)
        {
            TargetId = targetId;
            TargetType = targetType;
        }

        public string TargetId { get; private set; }
        public QatPlaceholderToolType TargetType { get; private set; }
    }

    /// <summary>A gallery of items; selecting one raises ItemSelected.</summary>
    public class GalleryTool : ListBox
    {
        public event EventHandler<GalleryItemEventArgs> ItemSelected;

        protected override DependencyObject GetContainerForItemOverride() { return new GalleryItem(); }
        protected override bool IsItemItsOwnContainerOverride(object item) { return item is GalleryItem; }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            var item = e.AddedItems.Count > 0 ? (e.AddedItems[0] as GalleryItem ?? ItemContainerGenerator.ContainerFromItem(e.AddedItems[0]) as GalleryItem) : null;
            if (item != null)
                ItemSelected?.Invoke(this, new GalleryItemEventArgs(item));
        }
    }

    public class GalleryItem : ListBoxItem
    {
    }

    public class GalleryItemEventArgs : EventArgs
    {
        public GalleryItemEventArgs(GalleryItem item)
        {
            Item = item;
        }

        public GalleryItem Item { get; private set; }
    }
}

namespace Infragistics.Windows.Ribbon.Events
{
    public class RibbonTabItemSelectedEventArgs : RoutedEventArgs
    {
        public RibbonTabItemSelectedEventArgs(RibbonTabItem newSelected, RibbonTabItem previousSelected)
        {
            NewSelectedRibbonTabItem = newSelected;
            PreviousSelectedRibbonTabItem = previousSelected;
        }

        public RibbonTabItem NewSelectedRibbonTabItem { get; private set; }
        public RibbonTabItem PreviousSelectedRibbonTabItem { get; private set; }
    }
}
