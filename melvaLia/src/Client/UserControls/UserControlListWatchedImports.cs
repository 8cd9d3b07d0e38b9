/*
 * Shows the watched imports held on the server in a grid bound to this control's Imports
 * collection, loading them each time the control raises Loaded. Creating and editing open a modal
 * dialog around an edit control, and both require a server connection first. Deleting asks for
 * confirmation, deletes through the model, then drops the row locally. The Close button reports to
 * the host through CloseOutAction with true.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Util;
using Infragistics.Windows;
using Infragistics.Windows.DataPresenter;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Interaction logic for UserControlListWatchedImports.xaml
    /// </summary>
    public partial class UserControlListWatchedImports : UserControl, IClosableInPageControl
    {
        /// <summary>
        /// The grid binds to this collection through DataContext; RefreshList rebuilds it, while
        /// CreateNew and DeleteSelected change it one item at a time.
        /// </summary>
        public ObservableCollection<AldenoWatchedImportModel> Imports { get; set; }

        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check even when no
        /// host has subscribed.
        /// </summary>
        public event Action<bool> CloseOutAction = (b) => { };

        public UserControlListWatchedImports()
        {
            this.Imports = new ObservableCollection<AldenoWatchedImportModel>();
            // The control is its own binding source, so markup bindings such as Imports resolve
            // against the properties declared here.
            this.DataContext = this;

            this.InitializeComponent();
            // The server is contacted only when Loaded fires, not in the constructor, and each
            // Loaded event reloads the list.
            this.Loaded += UserControlListWatchedImports_Loaded;
        }

        private void RefreshList()
        {
            using (var svc = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // Clearing before the call means a caught failure leaves an empty grid rather
                    // than the previous rows.
                    this.Imports.Clear();
                    List<AldenoWatchedImport> lst = svc.DocGetWatchedImports();
                    // A null reply counts as no imports; each server item is wrapped in a model
                    // for binding.
                    if (lst != null)
                        foreach (AldenoWatchedImport item in lst)
                            this.Imports.Add(new AldenoWatchedImportModel(item));
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    // An unreachable server is only logged, and the user sees the empty list.
                    DebugLogger.WriteException(ex);
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> ex)
                {
                    // Server-side errors arrive as faults carrying AldenoServerError details,
                    // which go to the shared handler.
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    // Closes the client explicitly on every path, aborting it instead when a caught
                    // fault left it faulted, before the using block disposes it.
                    svc.CloseOrAbort();
                }
            }
        }

        private void CreateNew()
        {
            // Without a server connection an error message is shown and no dialog opens.
            if (!ServerTaskClientExt.CheckIfServer())
                ShowServerRequiredError();
            else
            {
                var ctrl = new UserControlEditWatchedImport(new AldenoWatchedImportModel(new AldenoWatchedImport()));
                var dialog = new WindowModalDialog(ctrl);
                // ShowDialog returns a nullable bool, and null counts as false, so only a
                // confirmed dialog appends the editor's Import.
                if (dialog.ShowDialog(Window.GetWindow(this)).GetValueOrDefault())
                    this.Imports.Add(ctrl.Import);
            }
        }

        private void EditSelected()
        {
            if (!ServerTaskClientExt.CheckIfServer())
                ShowServerRequiredError();
            else
            {
                var item = GetSelectedImport();
                if (item != null)
                {
                    var ctrl = new UserControlEditWatchedImport(item);
                    var dialog = new WindowModalDialog(ctrl);
                    // The editor receives the grid's own model instance rather than a new one, and
                    // the dialog result is not checked, so nothing is added or reloaded here.
                    dialog.ShowDialog(Window.GetWindow(this));
                }
            }
        }

        private void DeleteSelected()
        {
            var item = GetSelectedImport();
            // Needs an active row and a Yes answer; the model's Delete runs before the row leaves
            // the collection.
            if (item != null && MessageBoxResult.Yes == MessageBox.Show(Window.GetWindow(this), StringExt.GetStringFromResource("UserControlListWatchedImportsConfirmDelete"), StringExt.GetStringFromResource("UserControlListWatchedImportsConfirmDeleteTitle"), MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                item.Delete();
                this.Imports.Remove(item);
            }
        }

        private AldenoWatchedImportModel GetSelectedImport()
        {
            DataPresenterBase datapresenter = this.xamDataGridImports;
            // Null when no record is active or its item is not a watched-import model, and every
            // caller treats null as nothing selected.
            return datapresenter.ActiveDataItem as AldenoWatchedImportModel;
        }

        private void ShowServerRequiredError()
        {
            MessageBox.Show(Window.GetWindow(this), StringExt.GetStringFromResource("UserControlListWatchedImportsServerRequired"), StringExt.GetStringFromResource("UserControlListWatchedImportsServerRequiredTitle"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }


        private void UserControlListWatchedImports_Loaded(object sender, RoutedEventArgs e)
        {
            RefreshList();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.CloseOutAction(true);
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            CreateNew();
        }

        private void btnEdit_Click(object sender, RoutedEventArgs e)
        {
            EditSelected();
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            DeleteSelected();
        }

        private void xamDataGridImports_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DependencyObject dp = e.OriginalSource as DependencyObject;
            if (dp == null)
                return;
            // Only a double-click that started inside a data record row opens the editor; clicks
            // elsewhere in the grid return early.
            var dpElement = Infragistics.Windows.Utilities.GetAncestorFromType(dp, typeof(DataRecordPresenter), true) as DataRecordPresenter;
            if (dpElement == null)
                return;
            EditSelected();
        }


        #region IClosableInPageControl Members

        public Window CurentWindow { get; set; }
        /// <summary>
        /// The title always comes from resources, and the setter discards assignments.
        /// </summary>
        public string Title { get { return StringExt.GetStringFromResource("ListWatchedImports"); } set { } }

        #endregion
    }
}
