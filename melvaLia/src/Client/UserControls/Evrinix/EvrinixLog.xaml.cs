/*
 * Shows the server's package list in a grid and lets the user remove or request an update for the
 * selected package, then closes through CloseOutAction. Each server call runs on a pool task with
 * its own ServerTasksClient. Failures from the call become a null result, after logging or the
 * server error handler, and that result goes to a callback. The load path marshals the list to the
 * UI thread through the Dispatcher before binding it. The remove and update callbacks only start a
 * fresh load, and only when the server returned a non-null string.
 */
using weldeRel.Commands;
using weldeRel.Data.Evrinix;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.Util;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

// ReSharper disable once CheckNamespace
namespace melvaLia.GUI.Client.UserControls.Evrinix
{
	public partial class EvrinixLog : IClosableInPageControl
	{
		public EvrinixLog()
		{
			InitializeComponent();
		}

		/// <summary>
		/// WPF raises Loaded each time the control enters a visual tree, so adding it again fetches
		/// the list again.
		/// </summary>
		private void EvrinixLogLoaded(object sender, RoutedEventArgs e)
		{
            ReloadGridInfo();
		}

        private void ReloadGridInfo()
        {
            // The continuation runs on a pool thread, not the UI thread, which is why the callback
            // goes through the Dispatcher; exceptions from the server call itself are caught
            // inside GetPackagesForDisplay.
            Task<List<EvrinixPackage>>.Factory.StartNew(GetPackagesForDisplay).ContinueWith(result => GetPackagesForDisplayCallback(result.Result));
        }
        /// <summary>
        /// Returns the server's list, or null in three cases: the endpoint is unreachable, the
        /// server sends an AldenoServerError fault (after its handler runs), or any other exception
        /// is logged. The fault and general cases fall out of the try to the final return null.
        /// </summary>
        private List<EvrinixPackage> GetPackagesForDisplay()
        {
            using (ServerTasksClient ds = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return ds.EvrinixGetAllPackagesForDisplay();
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlEvrinixLogs", "Failed to talk to server in AddSaveToCSVAuditLog");
                    DebugLogger.WriteException(ex);
                    return null;
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> serverEx)
                {
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "UserControlRetention");
                }
                finally
                {
                    if (ds != null)
                        ds.Close();
                }

            }
            return null;
        }
        private void GetPackagesForDisplayCallback(List<EvrinixPackage> packages)
        {
            // Invoke blocks the pool thread until LoadPackageList has run on the UI thread, where
            // grid properties have to be set.
            Dispatcher.Invoke(new Action(() => { LoadPackageList(packages); }));
        }
        private void LoadPackageList(List<EvrinixPackage> packagesToLoad)
        {
            // Clearing first makes the grid drop its old rows before rebinding; a null list from a
            // failed fetch leaves the grid empty.
            packageDataGridView.ItemsSource = null;
            packageDataGridView.ItemsSource = packagesToLoad;
        }

        private void Remove_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null when no row is selected, and that null is passed on as is.
            var packageToRemove = packageDataGridView.SelectedItem as EvrinixPackage;
            Task<string>.Factory.StartNew(() => RemoveEvrinixPackage(packageToRemove)).ContinueWith(result => RemoveEvrinixPackageCallback(result.Result));
        }

        /// <summary>
        /// Same error pattern as GetPackagesForDisplay: every caught failure yields null, which the
        /// callback reads as nothing to reload.
        /// </summary>
        private string RemoveEvrinixPackage(EvrinixPackage packageToRemove)
        {
            using (ServerTasksClient ds = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return ds.EvrinixRemoveFromEvriNix(packageToRemove);
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlEvrinixLogs", "Failed to talk to server in AddSaveToCSVAuditLog");
                    DebugLogger.WriteException(ex);
                    return null;
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> serverEx)
                {
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "UserControlEvrinixLogs");
                }
                finally
                {
                    if (ds != null)
                        ds.Close();
                }

            }
            return null;
        }
        private void RemoveEvrinixPackageCallback(string result)
        {
             // Only a non-null server reply reloads the grid; after a failure the rows stay as
             // they were.
             if (result != null)
             {
                 ReloadGridInfo();
             }
        }

        private void Update_MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var packageToUpdate = packageDataGridView.SelectedItem as EvrinixPackage;
            Task<string>.Factory.StartNew(() => UpdateEvrinixPackage(packageToUpdate)).ContinueWith(result => UpdateEvrinixPackageCallback(result.Result));
        }

        private string UpdateEvrinixPackage(EvrinixPackage packageToUpdate)
        {
            using (ServerTasksClient ds = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    // With no row selected, packageToUpdate is null; the dereference is caught by
                    // the general catch and the method returns null.
                    return ds.EvrinixGetUpdateOnEvriNixPackage(packageToUpdate.PackageID);
                }
                catch (System.ServiceModel.EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine("UserControlEvrinixLogs", "Failed to talk to server in AddSaveToCSVAuditLog");
                    DebugLogger.WriteException(ex);
                    return null;
                }
                catch (System.ServiceModel.FaultException<AldenoServerError> serverEx)
                {
                    AldenoUtil.RunServerErrorHandler(serverEx.Detail);
                }
                catch (Exception e)
                {
                    DebugLogger.WriteExceptionWithComments(e, "UserControlEvrinixLogs");
                }
                finally
                {
                    if (ds != null)
                        ds.Close();
                }

            }
            return null;
        }
        private void UpdateEvrinixPackageCallback(string result)
        {
            // Same rule as the remove callback: null means no reload.
            if (result != null)
            {
                ReloadGridInfo();
            }
        }
        
        private void Close_Button_Click(object sender, RoutedEventArgs e)
		{
			CloseOutAction(false);
		}
        #region IClosableControl methods

        /// <summary>
        /// Starts with an empty handler so it can be raised without a null check; the close button
        /// passes false.
        /// </summary>
        public event Action<bool> CloseOutAction = b => { };

        public Window CurentWindow { get; set; }

        public string Title
        {
            get { return "Evrinix Package"; }
            // Assignments are ignored; the title is fixed.
            set { }
        }

        #endregion
     #region INotifyPropertyChanged Members

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raises PropertyChanged only when a handler is attached.
		/// </summary>
		private void Changed(string propertyName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		#endregion
    }
}
