/*
 * Shows the server's cabinet list in a data grid and exposes the active, selected and full cabinet
 * lists to the hosting code. Each Loaded event binds the grid to Cabinets, clears it and starts a
 * load on a thread-pool task. That task adds each cabinet with a positive ID back on the UI thread
 * through the Dispatcher, so the list fills in asynchronously. Double-clicking a data row runs the
 * EditCabinet command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ServiceModel;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;
using weldeRel.GUI;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.Commands;
using weldeRel.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for UserControlListCabinets.xaml
    /// </summary>
    public partial class UserControlListCabinets : UserControl
    {
        /// <summary>
        /// Passed as the first argument to CabinetGetList on every load; it defaults to true.
        /// </summary>
        public bool ApplyPermissionsWhenLoadingCabinets { get; set; } = true;

        public UserControlListCabinets()
        {
            InitializeComponent();
            this.Loaded += UserControlListCabinets_Loaded;
        }

        public AldenoCabinetModel GetActiveCabinet()
        {
            // A null or non-data active record yields null rather than an exception.
            var active = xamDataGridCabinets.ActiveRecord as DataRecord;
            if (active != null)
                return (active.DataItem as AldenoCabinetModel);
            return null;
        }
        ObservableCollection<AldenoCabinetModel> Cabinets = new ObservableCollection<AldenoCabinetModel>();

        
        /// <summary>
        /// Returns an empty list when nothing is selected.
        /// </summary>
        public List<AldenoCabinetModel> GetSelectedCabinets()
        {
            var cabs = new List<AldenoCabinetModel>();
            var selected = xamDataGridCabinets.SelectedItems;
            foreach (var item in selected.Records)
            {
                var cabinet = (item as DataRecord).DataItem as AldenoCabinetModel;
                cabs.Add(cabinet);
            }
            return cabs;
        }

        private void UserControlListCabinets_Loaded(object sender, RoutedEventArgs e)
        {
            // Binding happens on Loaded, and each Loaded event clears the list and reloads it.
            xamDataGridCabinets.DataSource = Cabinets;
            RefreshCabinets();
        }

        public List<AldenoCabinetModel> GetAllCabinets()
        {
            // Returns a copy, so changes the caller makes to the list do not reach the grid.
            return new List<AldenoCabinetModel>(Cabinets);
        }

        public void RefreshCabinets()
        {
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                // The clear happens right away, while the refill arrives later. Just after this
                // call, HasCabinets and GetAllCabinets can report an empty or partial list.
                Cabinets.Clear();
                Task.Factory.StartNew(LoadCabinetsFromServer);
            }
            else
            {
                Cabinets.Add(new AldenoCabinetModel(new AldenoCabinet()));
            }
        }

        private void LoadCabinetsFromServer()
        {
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var cabs = client.CabinetGetList(ApplyPermissionsWhenLoadingCabinets, GetCabinetsOption.VisibleForAll);
                    foreach (var cab in cabs)
                    {
                        // Cabinets with an ID of zero or below are never listed; for example, a
                        // cabinet with ID 0 is skipped.
                        if (cab.CabinetID > 0)
                        {
                            // The add is marshalled to the UI thread because the grid-bound
                            // collection belongs to it. Each cabinet is passed as the argument
                            // rather than captured.
                            Dispatcher.BeginInvoke(new Action<AldenoCabinet>(
                                (c) => 
                                Cabinets.Add(new AldenoCabinetModel(c))), cab);
                        }
                    }
                }
                catch (EndpointNotFoundException ee)
                {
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

        /// <summary>
        /// Counts only the cabinets added so far by a load in progress.
        /// </summary>
        public bool HasCabinets { get { return Cabinets.Count > 0; } }

        
        private void xamDataGridCabinets_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                var o = e.OriginalSource as DependencyObject;
                if (o == null)
                    return;
                if (o is CellValuePresenter || o is Image || o is TextBlock)
                {
                    var dr = Infragistics.Windows.Utilities.GetAncestorFromType(o, typeof(DataRecordPresenter), true);
                    var dataRecordPresenter = dr as DataRecordPresenter;

                    if (dataRecordPresenter == null)
                        return;
                    // Runs the shared EditCabinet command with this control as the target. Which
                    // cabinet it edits is left to the command's handler.
                    aldenoCommands.EditCabinet.Execute(null, this);
                }
            }
        }



    }
}
