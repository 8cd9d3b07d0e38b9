/*
 * A wizard page that loads every file whose retention has been met, groups the files by cabinet
 * through a combo box, and lets the user pick files in a grid for the next retention step. On the
 * first load, GetRetentionItems fetches the files synchronously into _items.
 * ReloadCabinetsFromServer then runs on a task, fetches the cabinet list and posts it to the combo
 * box, preselecting the first cabinet that holds a retention file. Changing the cabinet filters
 * _items into the grid. SelectedItems maps the selected grid records back to document models, and
 * CanGoNext requires at least one selection.
 */
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using Infragistics.Windows.DataPresenter;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace melvaLia.GUI.Client
{
    /// <summary>
    /// Interaction logic for PageRetentionSelectItems.xaml
    /// </summary>
    public partial class PageRetentionSelectItems : Page, IWizardPage
    {
        public List<AldenoDocModel> SelectedItems
        {
            get
            {
                // A new list is built on every read, so the caller gets a snapshot of the grid's
                // current selection.
                var decoratedSelectedItems = new List<AldenoDocModel>();
                foreach(var item in xamDataGridRetentionItems.SelectedItems.Records)
                {
                    // Each grid record wraps the AldenoDocDataGridView that was bound in
                    // cmbCabinets_SelectionChanged.
                    var decorator = (item as Infragistics.Windows.DataPresenter.DataRecord).DataItem as AldenoDocDataGridView;
                    decoratedSelectedItems.Add(decorator.GetDoc() as AldenoDocModel);
                }
                return decoratedSelectedItems;
            }
        }

        /// <summary>
        /// Holds every retention-met file across all cabinets; the grid only ever shows one
        /// cabinet's subset of it.
        /// </summary>
        private List<AldenoDocDataGridView> _items;
        private bool hasLoaded;
        public PageRetentionSelectItems()
        {
            InitializeComponent();

            _items = new List<AldenoDocDataGridView>();

            Loaded += PageRetentionSelectItems_Loaded;
        }

        private void GetRetentionItems()
        {
            using (var tasks = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // When the call returns null, the previous contents of _items are kept.
                    var items = tasks.DocGetFilesWithRetentionMet();
                    if (items != null)
                    {
                        _items.Clear();
                        // Each server file is wrapped twice: first as an AldenoFileModel, then as
                        // a grid row view.
                        items.ConvertAll(f => new AldenoFileModel(f)).ForEach(f => _items.Add(new AldenoDocDataGridView(f)));
                    }
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (tasks != null)
                        tasks.Close();
                }
            }
        }
        public void RefreshCabinets()
        {
            // The cabinet reload runs off the UI thread; the returned task is neither kept nor
            // awaited.
            System.Threading.Tasks.Task.Factory.StartNew(ReloadCabinetsFromServer);
        }
        private void ReloadCabinetsFromServer()
        {
            // This method runs on a pool thread, so the wait animation is shown through the
            // dispatcher.
            Dispatcher.BeginInvoke(new Action<Boolean>(SetWaitVisible), true);
            using (var tasks = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    var cabinets = new List<AldenoCabinet>(
                            tasks.CabinetGetList(true, GetCabinetsOption.AllForMaintenance)
                        );
                    // Drops the cabinet with ID 0; if there is none, Find returns null and
                    // Remove(null) removes nothing.
                    cabinets.Remove(cabinets.Find(c => c.CabinetID == 0));
                    // find the first cabinet containing retention items.
                    var firstCabWithFiles = cabinets.Find(c => _items.Exists(i => i.GetDoc().CabID == c.CabinetID));

                    Dispatcher.BeginInvoke(new Action(() =>
                        {
                            cmbCabinets.ItemsSource = cabinets;
                            // The handler is attached after ItemsSource is set, so the selection
                            // made just below fires it and fills the grid.
                            cmbCabinets.SelectionChanged += cmbCabinets_SelectionChanged;
                            if (firstCabWithFiles != null)
                            {
                                cmbCabinets.SelectedItem = firstCabWithFiles;
                            }
                            else
                            {
                                // When no cabinet holds retention files, the first cabinet is
                                // selected, and the grid then shows no files.
                                cmbCabinets.SelectedIndex = 0;
                            }
                        }));

                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                catch (System.ServiceModel.CommunicationException ex)
                {
                    // Communication and timeout failures are only logged, and the combo box is
                    // left without cabinets.
                    DebugLogger.WriteException(ex);
                }
                catch (TimeoutException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                finally
                {
                    tasks.CloseOrAbort();
                }
            }
            // Hides the wait animation after either success or a caught failure.
            Dispatcher.BeginInvoke(new Action<Boolean>(SetWaitVisible), false);
        }

        /// <summary>
        /// Sets whether the wait animation is visible or not. Callable from a thread.
        /// </summary>
        /// <param name="visible">true = visible, false = not visible</param>
        private void SetWaitVisible(bool visible)
        {
            // The child count shows whether the GIF is present: one child means only the base
            // content, so the loader is inserted at index 0; more than one means the loader is
            // there, so index 0 is removed.
            if (visible && spnlWaitContent.Children.Count == 1)
                spnlWaitContent.Children.Insert(
                        0,
                        new GifImage(new System.Uri("pack://application:,,,/weldeRel;component/GUI/Client/Resource/pk_loader.gif"))
                    );
            else if (!visible && spnlWaitContent.Children.Count > 1)
                spnlWaitContent.Children.RemoveAt(0);

            grdWait.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
        }

        void PageRetentionSelectItems_Loaded(object sender, RoutedEventArgs e)
        {
            if (!hasLoaded)
            {
                hasLoaded = true;
                // Files are loaded synchronously before the cabinet reload starts, because the
                // reload chooses the preselected cabinet by searching _items.
                GetRetentionItems();
                RefreshCabinets();
            }
        }

        private void SelectAll_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridRetentionItems.SelectAll();
        }

        private void SelectNone_Click(object sender, RoutedEventArgs e)
        {
            xamDataGridRetentionItems.SelectNone();
        }

        private void cmbCabinets_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedCabinet = cmbCabinets.SelectedItem as AldenoCabinet;
            // Only files whose CabID equals the selected cabinet's CabinetID are bound to the
            // grid.
            var filteredItems = _items.FindAll(f => f.GetDoc().CabID == selectedCabinet.CabinetID);
            xamDataGridRetentionItems.DataSource = filteredItems;
            // The no-files message appears when the cabinet has zero matching files.
            txtNoRetentionFiles.Visibility = (filteredItems.Count < 1) ? Visibility.Visible : Visibility.Collapsed;
        }
        #region IWizardPage Implementation
        public bool CanGoNext()
        {
            // Besides returning the answer, this call shows or hides txtError, so every check also
            // updates the page.
            var hasSelection = xamDataGridRetentionItems.SelectedItems.Records.Count > 0;
            txtError.Visibility = (hasSelection) ? Visibility.Collapsed : Visibility.Visible;
            return hasSelection;
        }
        /// <summary>
        /// Revisiting is allowed; the hasLoaded guard keeps the fetched lists instead of reloading
        /// them.
        /// </summary>
        public bool CanRevisit()
        {
            return true;
        }
        public WizardItemStatus GetStatus()
        {
            return WizardItemStatus.Complete;
        }
        public string GetStatusText()
        {
            return string.Empty;
        }

        public bool IsWorking { get; set; }
        public event Action WorkStarted;
        public event Action<bool> WorkEnded;
        public event Action NextTriggered;
        public void Cancel()
        {
        }
        #endregion
    }
}
