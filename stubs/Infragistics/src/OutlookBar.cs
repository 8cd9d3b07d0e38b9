// Stand-in for Infragistics' outlook bar (Infragistics.Windows.OutlookBar), which no registry here serves:
// a tab control whose groups are headed tabs at the bottom, the selected group's content above them.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Infragistics.Windows.OutlookBar.Events;

namespace Infragistics.Windows.OutlookBar
{
    public class OutlookBarGroup : TabItem
    {
        public string Key { get; set; }
    }

    public class OutlookBarGroupCollection : ObservableCollection<OutlookBarGroup>
    {
        public OutlookBarGroup this[string key]
        {
            get { return this.FirstOrDefault(g => g.Key == key); }
        }

        public bool ContainsKey(string key)
        {
            return this.Any(g => g.Key == key);
        }
    }

    public class XamOutlookBar : TabControl
    {
        readonly OutlookBarGroupCollection _groups = new OutlookBarGroupCollection();

        public XamOutlookBar()
        {
            TabStripPlacement = Dock.Bottom;
            ItemsSource = _groups;
        }

        public OutlookBarGroupCollection Groups { get { return _groups; } }

        public OutlookBarGroup SelectedGroup { get { return SelectedItem as OutlookBarGroup; } }

        public event EventHandler<SelectedGroupChangingEventArgs> SelectedGroupChanging;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            var group = e.AddedItems.Count > 0 ? e.AddedItems[0] as OutlookBarGroup : null;
            if (group != null)
                SelectedGroupChanging?.Invoke(this, new SelectedGroupChangingEventArgs(group));
            base.OnSelectionChanged(e);
        }
    }
}

namespace Infragistics.Windows.OutlookBar.Events
{
    public class SelectedGroupChangingEventArgs : EventArgs
    {
        public SelectedGroupChangingEventArgs(OutlookBarGroup newSelectedOutlookBarGroup)
        {
            NewSelectedOutlookBarGroup = newSelectedOutlookBarGroup;
        }

        public OutlookBarGroup NewSelectedOutlookBarGroup { get; private set; }
    }
}
