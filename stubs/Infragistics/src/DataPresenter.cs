// Stand-in for Infragistics' XamDataGrid / XamDataPresenter (Infragistics.Windows.DataPresenter), which no
// registry here serves. The presenter lists the items of its DataSource as records in a WPF DataGrid, with
// one column per field of its field layout, and keeps the active record and the selected records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using Infragistics.Windows.Controls;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Windows.Selection;

namespace Infragistics.Windows.DataPresenter
{
    public enum GroupByAreaLocation { None }

    public enum SelectionType { Single, Extended }

    public class FieldSettings
    {
        public bool? AllowEdit { get; set; }
    }

    public class FieldLayoutSettings
    {
        public bool? AutoGenerateFields { get; set; }
        public SelectionType? SelectionTypeRecord { get; set; }
    }

    public class Field
    {
        Visibility _visibility = Visibility.Visible;
        internal DataGridColumn Column;

        public string Name { get; set; }
        public object Label { get; set; }
        public FieldSettings Settings { get; set; }
        public bool? AllowEdit { get; set; }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                if (Column != null)
                    Column.Visibility = value;
            }
        }
    }

    public class FieldCollection : ObservableCollection<Field>
    {
        public Field this[string name]
        {
            get { return this.FirstOrDefault(f => f.Name == name); }
        }
    }

    [ContentProperty("Fields")]
    public class FieldLayout
    {
        readonly FieldCollection _fields = new FieldCollection();
        public FieldCollection Fields { get { return _fields; } }
    }

    public abstract class Record : ISelectableItem
    {
        internal DataPresenterBase Owner;

        public int Index { get; internal set; }

        public bool IsSelected
        {
            get { return Owner != null && Owner.SelectedRecords.Contains(this); }
            set { Owner?.SetRecordSelected(this, value); }
        }

        public bool IsActive
        {
            get { return Owner != null && Owner.ActiveRecord == this; }
            set
            {
                if (Owner == null)
                    return;
                if (value)
                    Owner.ActiveRecord = this;
                else if (Owner.ActiveRecord == this)
                    Owner.ActiveRecord = null;
            }
        }
    }

    public class DataRecord : Record
    {
        internal DataRecord(object dataItem)
        {
            DataItem = dataItem;
        }

        public object DataItem { get; private set; }
    }

    public class RecordCollectionBase : IEnumerable<Record>
    {
        internal readonly List<Record> Items = new List<Record>();

        public int Count { get { return Items.Count; } }
        public Record this[int index] { get { return Items[index]; } }
        public FieldLayout FieldLayout { get; internal set; }

        public IEnumerator<Record> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class SelectedRecordCollection : IEnumerable<Record>
    {
        internal readonly List<Record> Items = new List<Record>();

        public int Count { get { return Items.Count; } }
        public Record this[int index] { get { return Items[index]; } }

        public IEnumerator<Record> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>The row of a record.</summary>
    public class RecordPresenter : DataGridRow
    {
        public Record Record { get; internal set; }
    }

    public class DataRecordPresenter : RecordPresenter
    {
        public DataRecord DataRecord { get { return Record as DataRecord; } }
    }

    /// <summary>The cell of a field in a record's row.</summary>
    public class CellValuePresenter : ContentControl
    {
    }

    /// <summary>The area of a record's cells; selecting it selects its record.</summary>
    public class DataRecordCellArea : Control
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(DataRecordCellArea), new PropertyMetadata(false, (d, e) =>
            {
                var record = (Utilities.GetAncestorFromType(d, typeof(RecordPresenter), true) as RecordPresenter)?.Record;
                if (record != null)
                    record.IsSelected = (bool)e.NewValue;
            }));

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
    }

    public abstract class DataPresenterBase : SingleChildControl
    {
        /// <summary>The selected records (and, through enumeration, the selected items).</summary>
        public class SelectedItemHolder : IEnumerable<ISelectableItem>
        {
            internal SelectedItemHolder(SelectedRecordCollection records)
            {
                Records = records;
            }

            public SelectedRecordCollection Records { get; private set; }

            public IEnumerator<ISelectableItem> GetEnumerator() { return Records.Cast<ISelectableItem>().GetEnumerator(); }
            IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
        }

        // The DataGrid that shows the records; its rows are DataRecordPresenters.
        class RecordGrid : DataGrid
        {
            readonly DataPresenterBase _owner;

            public RecordGrid(DataPresenterBase owner)
            {
                _owner = owner;
            }

            protected override DependencyObject GetContainerForItemOverride() { return new DataRecordPresenter(); }
            protected override bool IsItemItsOwnContainerOverride(object item) { return item is DataRecordPresenter; }

            protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
            {
                base.PrepareContainerForItemOverride(element, item);
                ((RecordPresenter)element).Record = _owner.RecordOf(item);
            }
        }

        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register(
            "DataSource", typeof(IEnumerable), typeof(DataPresenterBase),
            new PropertyMetadata(null, (d, e) => ((DataPresenterBase)d).OnDataSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue)));

        public static readonly RoutedEvent SelectedItemsChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectedItemsChanged", RoutingStrategy.Bubble, typeof(EventHandler<SelectedItemsChangedEventArgs>), typeof(DataPresenterBase));
        public static readonly RoutedEvent RecordActivatedEvent = EventManager.RegisterRoutedEvent(
            "RecordActivated", RoutingStrategy.Bubble, typeof(EventHandler<RecordActivatedEventArgs>), typeof(DataPresenterBase));
        public static readonly RoutedEvent RecordDeactivatingEvent = EventManager.RegisterRoutedEvent(
            "RecordDeactivating", RoutingStrategy.Bubble, typeof(EventHandler<RecordDeactivatingEventArgs>), typeof(DataPresenterBase));

        readonly RecordGrid _grid;
        readonly ObservableCollection<FieldLayout> _fieldLayouts = new ObservableCollection<FieldLayout>();
        readonly RecordCollectionBase _records = new RecordCollectionBase();
        readonly SelectedRecordCollection _selected = new SelectedRecordCollection();
        readonly SelectedItemHolder _selectedItems;
        FieldLayout _generatedLayout;
        Record _activeRecord;
        bool _syncing;

        protected DataPresenterBase()
        {
            _selectedItems = new SelectedItemHolder(_selected);
            _grid = new RecordGrid(this)
            {
                AutoGenerateColumns = false,
                CanUserAddRows = false,
                CanUserDeleteRows = false,
                HeadersVisibility = DataGridHeadersVisibility.Column,
                SelectionUnit = DataGridSelectionUnit.FullRow,
            };
            _grid.SelectionChanged += (s, e) => OnGridSelectionChanged();
            _grid.CurrentCellChanged += (s, e) => OnGridCurrentChanged();
            _fieldLayouts.CollectionChanged += (s, e) => RebuildColumns();
            SetChild(_grid);
        }

        public IEnumerable DataSource
        {
            get { return (IEnumerable)GetValue(DataSourceProperty); }
            set { SetValue(DataSourceProperty, value); }
        }

        public ObservableCollection<FieldLayout> FieldLayouts { get { return _fieldLayouts; } }
        public FieldLayoutSettings FieldLayoutSettings { get; set; }
        public FieldSettings FieldSettings { get; set; }
        public GroupByAreaLocation GroupByAreaLocation { get; set; }
        public SelectedItemHolder SelectedItems { get { return _selectedItems; } }
        public RecordCollectionBase Records { get { return _records; } }
        internal SelectedRecordCollection SelectedRecords { get { return _selected; } }

        public Record ActiveRecord
        {
            get { return _activeRecord; }
            set
            {
                if (value == _activeRecord)
                    return;
                if (_activeRecord != null)
                {
                    var deactivating = new RecordDeactivatingEventArgs(_activeRecord) { RoutedEvent = RecordDeactivatingEvent };
                    RaiseEvent(deactivating);
                    if (deactivating.Cancel)
                        return;
                }
                _activeRecord = value;
                if (value is DataRecord record && !Equals(_grid.CurrentItem, record.DataItem))
                    Sync(() => _grid.CurrentItem = record.DataItem);
                if (value != null)
                    RaiseEvent(new RecordActivatedEventArgs(value) { RoutedEvent = RecordActivatedEvent });
            }
        }

        public object ActiveDataItem { get { return (ActiveRecord as DataRecord)?.DataItem; } }

        public void BringRecordIntoView(Record record)
        {
            if (record is DataRecord dataRecord)
                _grid.ScrollIntoView(dataRecord.DataItem);
        }

        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged
        {
            add { AddHandler(SelectedItemsChangedEvent, value); }
            remove { RemoveHandler(SelectedItemsChangedEvent, value); }
        }

        public event EventHandler<RecordActivatedEventArgs> RecordActivated
        {
            add { AddHandler(RecordActivatedEvent, value); }
            remove { RemoveHandler(RecordActivatedEvent, value); }
        }

        public event EventHandler<RecordDeactivatingEventArgs> RecordDeactivating
        {
            add { AddHandler(RecordDeactivatingEvent, value); }
            remove { RemoveHandler(RecordDeactivatingEvent, value); }
        }

        internal DataRecord RecordOf(object item)
        {
            return _records.Items.OfType<DataRecord>().FirstOrDefault(r => Equals(r.DataItem, item));
        }

        internal void SetRecordSelected(Record record, bool selected)
        {
            if (selected == _selected.Items.Contains(record))
                return;
            if (selected)
            {
                if (_grid.SelectionMode == DataGridSelectionMode.Single)
                    _selected.Items.Clear();
                _selected.Items.Add(record);
            }
            else
                _selected.Items.Remove(record);
            Sync(() =>
            {
                var item = (record as DataRecord)?.DataItem;
                if (_grid.SelectionMode == DataGridSelectionMode.Single)
                    _grid.SelectedItem = selected ? item : null;
                else if (selected)
                    _grid.SelectedItems.Add(item);
                else
                    _grid.SelectedItems.Remove(item);
            });
            RaiseEvent(new SelectedItemsChangedEventArgs { RoutedEvent = SelectedItemsChangedEvent });
        }

        void Sync(Action action)
        {
            _syncing = true;
            try { action(); }
            finally { _syncing = false; }
        }

        void OnGridSelectionChanged()
        {
            if (_syncing)
                return;
            _selected.Items.Clear();
            _selected.Items.AddRange(_grid.SelectedItems.Cast<object>().Select(RecordOf).Where(r => r != null));
            RaiseEvent(new SelectedItemsChangedEventArgs { RoutedEvent = SelectedItemsChangedEvent });
            OnGridCurrentChanged();
        }

        void OnGridCurrentChanged()
        {
            if (_syncing)
                return;
            var record = RecordOf(_grid.CurrentItem ?? _grid.SelectedItem);
            if (record != null)
                ActiveRecord = record;
        }

        void OnDataSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue is INotifyCollectionChanged oldNotify)
                oldNotify.CollectionChanged -= OnDataSourceCollectionChanged;
            if (newValue is INotifyCollectionChanged newNotify)
                newNotify.CollectionChanged += OnDataSourceCollectionChanged;
            RebuildRecords();
            Sync(() =>
            {
                _grid.ItemsSource = newValue;
                foreach (var record in _selected.Items.OfType<DataRecord>())
                {
                    if (_grid.SelectionMode == DataGridSelectionMode.Single)
                        _grid.SelectedItem = record.DataItem;
                    else
                        _grid.SelectedItems.Add(record.DataItem);
                }
            });
            RebuildColumns();
        }

        void OnDataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RebuildRecords();
        }

        // One record per item; records of items that stay keep their selection and activation.
        void RebuildRecords()
        {
            var old = _records.Items.OfType<DataRecord>().ToList();
            _records.Items.Clear();
            int index = 0;
            foreach (var item in DataSource ?? new object[0])
            {
                var record = old.FirstOrDefault(r => Equals(r.DataItem, item)) ?? new DataRecord(item) { Owner = this };
                old.Remove(record);
                record.Index = index++;
                _records.Items.Add(record);
            }
            _selected.Items.RemoveAll(r => !_records.Items.Contains(r));
            if (_activeRecord != null && !_records.Items.Contains(_activeRecord))
                _activeRecord = null;
        }

        Type ItemType()
        {
            var source = DataSource;
            if (source == null)
                return null;
            var enumerable = source.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            var type = enumerable?.GetGenericArguments()[0];
            if (type == null || type == typeof(object))
                type = source.Cast<object>().FirstOrDefault(o => o != null)?.GetType();
            return type;
        }

        // The columns follow the first field layout; unless AutoGenerateFields is False, every public
        // property of the items that the layout lacks gets a field of its own.
        void RebuildColumns()
        {
            var layout = _fieldLayouts.FirstOrDefault();
            var itemType = ItemType();
            if (layout == null)
                layout = _generatedLayout ?? (_generatedLayout = new FieldLayout());
            if (FieldLayoutSettings?.AutoGenerateFields != false && itemType != null)
            {
                foreach (var property in itemType.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.GetIndexParameters().Length == 0))
                {
                    if (layout.Fields[property.Name] == null)
                        layout.Fields.Add(new Field { Name = property.Name, Label = property.Name });
                }
            }
            _records.FieldLayout = layout;

            _grid.SelectionMode = FieldLayoutSettings?.SelectionTypeRecord == SelectionType.Single ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            _grid.Columns.Clear();
            foreach (var field in layout.Fields)
            {
                var property = itemType?.GetProperty(field.Name ?? string.Empty);
                bool readOnly = (field.Settings?.AllowEdit ?? field.AllowEdit ?? FieldSettings?.AllowEdit) == false
                                || (property != null && !property.CanWrite);
                var binding = new Binding(field.Name) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay };
                DataGridBoundColumn column;
                if (property != null && (property.PropertyType == typeof(bool) || property.PropertyType == typeof(bool?)))
                    column = new DataGridCheckBoxColumn();
                else
                    column = new DataGridTextColumn();
                column.Binding = binding;
                column.Header = field.Label ?? field.Name;
                column.IsReadOnly = readOnly;
                column.Visibility = field.Visibility;
                field.Column = column;
                _grid.Columns.Add(column);
            }
        }

        /// <summary>The field widths, as "name=width" pairs separated by ';'.</summary>
        public string SaveCustomizations()
        {
            var layout = _records.FieldLayout;
            if (layout == null)
                return string.Empty;
            return string.Join(";", layout.Fields.Where(f => f.Column != null)
                .Select(f => f.Name + "=" + f.Column.ActualWidth.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }

        /// <summary>Sets the field widths that SaveCustomizations wrote; unknown fields are skipped.</summary>
        public void LoadCustomizations(string customizations)
        {
            var layout = _records.FieldLayout;
            if (layout == null || string.IsNullOrEmpty(customizations))
                return;
            foreach (var pair in customizations.Split(';'))
            {
                var parts = pair.Split('=');
                double width;
                if (parts.Length != 2 || !double.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out width) || width <= 0)
                    continue;
                var field = layout.Fields[parts[0]];
                if (field != null && field.Column != null)
                    field.Column.Width = new DataGridLength(width);
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            RebuildColumns();
        }
    }

    public class XamDataGrid : DataPresenterBase
    {
    }

    public class XamDataPresenter : DataPresenterBase
    {
        /// <summary>The data item of the first selected record.</summary>
        public object SelectedDataItem
        {
            get { return (SelectedItems.Records.Count > 0 ? SelectedItems.Records[0] as DataRecord : null)?.DataItem; }
        }
    }
}

namespace Infragistics.Windows.DataPresenter.Events
{
    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
    }

    public class RecordActivatedEventArgs : RoutedEventArgs
    {
        public RecordActivatedEventArgs(Record record)
        {
            Record = record;
        }

        public Record Record { get; private set; }
    }

    public class RecordDeactivatingEventArgs : RoutedEventArgs
    {
        public RecordDeactivatingEventArgs(Record record)
        {
            Record = record;
        }

        public Record Record { get; private set; }
        public bool Cancel { get; set; }
    }
}
