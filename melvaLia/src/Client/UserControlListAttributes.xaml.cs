/*
 * Lists document attributes fetched from the server in a data grid and supports adding, editing
 * and deleting them through the winEditAttribute dialog. Server work is queued with
 * Dispatcher.BeginInvoke at background priority, so it runs later on the UI thread. Attributes
 * holds the models and is used for existence checks and removals. The grid shows either Attributes
 * itself or a sorted copy taken at the last load. Every successful save ends by reloading the
 * whole list from the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.Commands;
using System.ComponentModel;
using System.Collections.ObjectModel;
using weldeRel.Data.Profiling;
using Infragistics.Windows.Selection;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlListAttributes.xaml
    /// </summary>
    public partial class UserControlListAttributes : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// Working set of attribute models. The grid is bound either to this collection directly or
        /// to a sorted copy of it.
        /// </summary>
        ObservableCollection<AldenoAttributeModel> Attributes = new ObservableCollection<AldenoAttributeModel>();

        public UserControlListAttributes()
        {
            InitializeComponent();
            // Initial binding; the first load replaces it with a sorted copy.
            xamDataGridAttributes.DataSource = Attributes;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshAttributes();
        }

        public void RefreshAttributes()
        {
            // In the designer, a single empty model gives the grid a row to lay out, and no server
            // call is made.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // Background priority defers the load until higher-priority work such as layout
                // has run. The server call still executes on the UI thread.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(LoadAttributesFromServer));
            }
            else
            {
                Attributes.Add(new AldenoAttributeModel());
            }
        }

        private void LoadAttributesFromServer()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var allAtts = client.DocGetAllAttributes();
                    // Clear comes after the server call, so a failed call leaves the previous list
                    // intact.
                    Attributes.Clear();
                    allAtts.ForEach(a => Attributes.Add(new AldenoAttributeModel(a)));
                    // The grid then shows a sorted copy, not Attributes, so later adds to
                    // Attributes do not appear until the next load, add or delete rebinds it.
                    var attsSorted = Attributes.OrderBy(x => x.Name).ToList();
                    xamDataGridAttributes.DataSource = attsSorted;
                }
                catch (EndpointNotFoundException ee)
                {
                    DebugLogger.WriteLine("UserControlListProfiles", "Failed to talk to server in LoadProfilesFromServer");
                    DebugLogger.WriteException(ee);
                }
                catch (FaultException<AldenoServerError> se)
                {
                    // Server faults go to the shared handler with their detail, and the list is
                    // left unchanged.
                    AldenoUtil.RunServerErrorHandler(se.Detail);
                }
                finally
                {
                    if (client != null) client.Close();
                }
            }

        }
        /// <summary>
        /// Raised with true by the close button, for the host to act on.
        /// </summary>
        public event Action<bool> CloseOutAction;
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            if (CloseOutAction != null)
            {
                CloseOutAction(true);
            }
        }


        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var newWindow = new winEditAttribute();
            newWindow.Title = StringExt.GetStringFromResource("UserControlListAttributesDefaultTitle");
            newWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            newWindow.Owner = Application.Current.MainWindow;
            // Only an accepted dialog, where ShowDialog returns true, leads to a save.
            if (newWindow.ShowDialog() == true)
            {
                // The dialog's Attribute is passed as the argument to SaveAttribute, which runs
                // later at background priority.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<AldenoAttributeModel>(SaveAttribute), newWindow.Attribute);
            }
        }

        private void SaveAttribute(AldenoAttributeModel decorator)
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // A null result skips all grid updates and the reload.
                    var result = client.DocSaveAttribute(decorator.Attribute);
                    if (result != null)
                    {
                        // A match on AttributeID means an existing attribute was edited rather
                        // than a new one added.
                        bool exists = Attributes.Any(a => a.Attribute.AttributeID == result.AttributeID);
                        if (exists)
                        {
                            // Re-assigns the active record to the record at its own index, keeping
                            // the edited row active.
                            var current = xamDataGridAttributes.ActiveRecord.Index;
                            xamDataGridAttributes.ActiveRecord = xamDataGridAttributes.Records[current];
                        }
                        else
                        {
                            // A new attribute is appended and the grid is rebound to the unsorted
                            // Attributes, so the last record is the one just added and becomes
                            // active.
                            Attributes.Add(new AldenoAttributeModel(result));
                            xamDataGridAttributes.DataSource = Attributes;
                            xamDataGridAttributes.ActiveRecord = xamDataGridAttributes.Records[xamDataGridAttributes.Records.Count - 1];
                        }
                        // Reloads from the server to replace the local state and restore name
                        // order; the reload opens its own client while this one is still open.
                        LoadAttributesFromServer();
                    }
                }
                catch (EndpointNotFoundException ee)
                {
                    DebugLogger.WriteLine("UserControlListAttributes", "Failed to talk to server in SaveAttribute");
                    DebugLogger.WriteException(ee);
                }
                catch (FaultException<AldenoServerError> se)
                {
                    AldenoUtil.RunServerErrorHandler(se.Detail);
                }
                finally
                {
                    if (client != null) client.Close();
                }
            }
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show(Application.Current.MainWindow,
                StringExt.GetStringFromResource("UserControlListAttributesDelete_ClickMessage"),
                                                StringExt.GetStringFromResource("UserControlListAttributesDelete_ClickMessageTitle"),
                                                MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(DeleteAttributes));
            }
        }

        private void DeleteAttributes()
        {
            var selected = xamDataGridAttributes.SelectedItems;
            if (selected.Count() > 0)
            {
                var deletedAtts = new List<AldenoAttributeModel>();
                // Each selected model deletes itself; only those whose Delete returns true are
                // collected, and failed ones stay listed.
                foreach (var item in selected.Records)
                {
                    var attItem = (item as DataRecord).DataItem as AldenoAttributeModel;
                    if (attItem.Delete()) deletedAtts.Add(attItem);
                }
                // Removal waits until the loop ends, so the selected records being enumerated are
                // not changed during the loop.
                deletedAtts.ForEach(a => Attributes.Remove(a));
                // Rebinding to Attributes replaces any sorted copy, so the grid then shows load
                // order minus the removed items.
                xamDataGridAttributes.DataSource = Attributes;
            }
        }

        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            EditSelectedAttribute();
        }

        private void EditSelectedAttribute()
        {
            // Works on the active record, not the selection, so only one attribute is edited even
            // when several rows are selected.
            var active = xamDataGridAttributes.ActiveRecord;
            if (active != null)
            {
                var attItem = ((active as Infragistics.Windows.DataPresenter.DataRecord).DataItem as AldenoAttributeModel);
                var newWindow = new winEditAttribute();
                newWindow.Attribute = attItem;
                newWindow.Title = StringExt.GetStringFromResource("UserControlEditProfileAttribute");
                newWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                newWindow.Owner = Application.Current.MainWindow;
                if (newWindow.ShowDialog() == true)
                {
                    // The accepted attribute goes through the same SaveAttribute path as an add;
                    // its existing AttributeID sends it down the edit branch.
                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action<AldenoAttributeModel>(SaveAttribute), newWindow.Attribute);
                }
            }

        }

        private void xamDataGridAttributes_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var o = e.OriginalSource as DependencyObject;
                if (o == null)
                    return;
                // Only double-clicks on cell content count. The ancestor lookup below then rejects
                // clicks that are not inside a data row, such as on headers.
                if (o is CellValuePresenter || o is Image || o is TextBlock)
                {
                    var dr = Infragistics.Windows.Utilities.GetAncestorFromType(o, typeof(DataRecordPresenter), true);
                    var dataRecordPresenter = dr as DataRecordPresenter;

                    if (dataRecordPresenter == null)
                        return;

                    EditSelectedAttribute();
                }
            }
        }

        public Window CurentWindow { get; set; }

        /// <summary>
        /// The title always comes from resources, and the setter discards assigned values.
        /// </summary>
        public string Title
        {
            get
            {
                return StringExt.GetStringFromResource("ListAttributesTitle");
            }
            set
            {
            }
        }
    }
}
