/*
 * Builds and navigates a tree of cabinets or accounts for choosing a location. InitViewModel
 * fetches the top-level nodes on a pool thread and then fills Cabinets on the UI thread. Given a
 * backslash-separated path, it expands nodes along that path and selects the deepest match,
 * showing either all top-level nodes or only the branch around the path. SelectedPath rebuilds the
 * path from the selected node by walking its Parent chain. IsValid rejects an empty selection or a
 * cabinet node. Expand loads the children of nodes that still hold placeholder children, behind a
 * wait dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BusinessLogic.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Helpers;
using ZonalOCR.Models;
using ZonalOCR.Properties;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    public class SelectLocationModel: ViewModelBase
    {
        /// <summary>
        /// Separates node names both when an incoming path is split and when SelectedPath is built.
        /// </summary>
        private const string PathSeparator = "\\";

        private IDataService dataService;
        private HierarchicalBaseNode selectedItem;
        private bool selectedItemIsValid = true;
        private string selectedPath;
        public ICommand Expand { get; set; }

        public SelectLocationModel(IDataService dataService)
        {
            this.dataService = dataService;
            Cabinets = new ObservableCollection<HierarchicalBaseNode>();
            Expand = new RelayCommand<HierarchicalBaseNode>(ExpandCommand);
        }

        private void ExpandCommand(HierarchicalBaseNode obj)
        {
            // Work is done only for nodes that still hold placeholder children. The wait dialog is
            // owned by the first open SelectLocationDialog or SaveOnlineDialog window, if there is
            // one.
            if (obj.IsDummyChildren)
            {
                WaitDialog wait = new WaitDialog(Resources.LoadCabinetsWaitMessage, VeilControlType.Dialog);
                wait.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                foreach (var window in Application.Current.Windows)
                {
                    if (window is SelectLocationDialog || window is SaveOnlineDialog)
                    {
                        wait.Owner = window as Window;
                        break;
                    }
                }
                // Selection and expansion run on a pool thread. The continuation captures any
                // error before disposing the task, then closes the wait dialog and shows the error
                // on the UI thread.
                Task.Run(()=>
                {
                    obj.IsSelected = true;
                    obj.ExpandNode(ExpandedNodeType.All);
                }).ContinueWith(task =>
                {
                    var error = task.Exception;
                    task.Dispose();
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        wait.Close();
                        if (error != null)
                        {
                            ExceptionHandlingHelper.LogAndShow(error.GetBaseException(), true);
                        }
                    });
                });
                wait.Show();
            }
        }
            
        public bool IsValid()
        {
            // A selection is valid only when something is selected and it is not a cabinet node.
            // The result is stored so that bindings can flag an invalid choice.
            SelectedItemIsValid = SelectedItem != null && !(SelectedItem is HierarchicalCabinet);
            return SelectedItemIsValid;
        }

        public ObservableCollection<HierarchicalBaseNode> Cabinets { get; set; }

        public HierarchicalBaseNode SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                if (selectedItem != value)
                {
                    selectedItem = value;
                    RaisePropertyChanged(() => SelectedItem);
                    RaisePropertyChanged(() => SelectedPath);
                    // A new selection clears any invalid flag left by an earlier IsValid call.
                    SelectedItemIsValid = true;
                }
            }
        }

        public string SelectedPath
        {
            get
            {
                return GetSelectedPath(SelectedItem);
            }
        }

        public bool SelectedItemIsValid
        {
            get
            {
                return selectedItemIsValid;
            }
            set
            {
                if (selectedItemIsValid != value)
                {
                    selectedItemIsValid = value;
                    RaisePropertyChanged(() => SelectedItemIsValid);
                }
            }
        }

        /// <summary>
        /// The recursion puts ancestors first: node C under B under A yields A\B\C. A null node
        /// yields an empty string.
        /// </summary>
        private string GetSelectedPath(HierarchicalBaseNode node)
        {
            string resultPath = "";
            if (node != null)
            {
                if (node.Parent != null)
                {
                    resultPath = GetSelectedPath(node.Parent) + PathSeparator;
                }
                resultPath += node.DisplayName;
            }
            return resultPath;
        }

        /// <summary>
        /// The caller is blocked until the fetch and the conversion to a list finish.
        /// ShowNodesAndSelectedPath is only queued to the UI thread, so it may still be pending
        /// when this method returns. A failed fetch throws from task1.Result, and that error then
        /// surfaces from Wait.
        /// </summary>
        private void GetCabinets(string selectedPath, bool showOnlySelectedBranch, bool isParentPath)
        {
            var task = Task.Run(() => dataService.GetAvailableCabinets().Select(c => new HierarchicalCabinet(dataService, c, false))).
            ContinueWith(task1 =>
            {
                var cabinets = task1.Result.ToList();
                task1.Dispose();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    ShowNodesAndSelectedPath(selectedPath, cabinets, showOnlySelectedBranch, isParentPath);
                });
            });
            task.Wait();
        }

        /// <summary>
        /// Follows the same flow as GetCabinets, but builds account nodes from the available
        /// accounts.
        /// </summary>
        private void GetAccounts(string selectedPath, bool showOnlySelectedBranch, bool isParentPath)
        {
            var task = Task.Run(() => dataService.GetAvailableAccounts().Select(c => new HierarchicalAccount(dataService, c, false))).
                ContinueWith(task1 =>
                {
                    var cabinets = task1.Result.ToList();
                    task1.Dispose();
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        ShowNodesAndSelectedPath(selectedPath, cabinets, showOnlySelectedBranch, isParentPath);
                    });
                });
            task.Wait();
        }

        /// <summary>
        /// The walk starts at the top-level node named by the first part and returns null if that
        /// name or any later name is not found. The markers "(No cabinet)" and "(No drawer)" are
        /// not looked up as children; they set how the current node is expanded before the next
        /// real name is searched. For example, A, "(No cabinet)", X expands A with the Drawer type
        /// and then looks for X among A's children.
        /// </summary>
        private HierarchicalBaseNode GetLastSelectedNode(IEnumerable<HierarchicalBaseNode> cabinets, string[] parts)
        {
            if (parts.Length == 0)
            {
                return null;
            }
            var node = cabinets.Where(item => item.DisplayName == parts[0]).FirstOrDefault();
            if (node == null)
            {
                return null;
            }
            var expanded = ExpandedNodeType.All;
            for (int i = 1; i < parts.Length; i++)
            {
                if (node == null)
                {
                    break;
                }
                if (parts[i] == "(No cabinet)")
                {
                    expanded = ExpandedNodeType.Drawer;
                }
                else if (parts[i] == "(No drawer)")
                {
                    expanded = ExpandedNodeType.Folder;
                }
                else
                {
                    node.ExpandNode(expanded);
                    expanded = ExpandedNodeType.All;
                    node = node.Children.Where(item => item.DisplayName == parts[i]).FirstOrDefault();
                }
            }
            // The final node is expanded with whatever type a trailing marker left behind, or with
            // All.
            if (node != null)
            {
                node.ExpandNode(expanded);
            }
            return node;
        }

        /// <summary>
        /// With isParentPath, the found node's children become the roots and the first child is
        /// selected; a node with no children leaves the tree empty and the selection unchanged.
        /// Otherwise the node is shown among its siblings, or alone if it is a top-level node, and
        /// it is selected.
        /// </summary>
        private void ShowOnlySelectedBranch(IEnumerable<HierarchicalBaseNode> cabinets, string[] parts, bool isParentPath)
        {
            HierarchicalBaseNode selectedNode = GetLastSelectedNode(cabinets, parts);
            if(selectedNode == null)
            {
                return;
            }
            selectedNode.ExpandNode(ExpandedNodeType.All);
            if (isParentPath)
            {
                if (selectedNode.Children != null && selectedNode.Children.Count > 0)
                {
                    selectedNode.Children.ToList().ForEach(item => Cabinets.Add(item));
                    SelectedItem = Cabinets.First();
                    SelectedItem.IsSelected = true;
                }
            }
            else
            {
                if (selectedNode.Parent == null)
                {
                    Cabinets.Add(selectedNode);
                }
                else
                {
                    selectedNode.Parent.Children.ToList().ForEach(item => Cabinets.Add(item));
                }
                SelectedItem = selectedNode;
                SelectedItem.IsSelected = true;
            }
        }

        private void ShowAllBranches(IEnumerable<HierarchicalBaseNode> cabinets, string[] parts)
        {
            // Every top-level node is added first. The path is then followed by exact name from
            // the top, expanding each match. An empty path or a missing first name falls back to
            // selecting the first top-level node.
            cabinets.ToList().ForEach(cabinet => Cabinets.Add(cabinet));
            if (parts == null || parts.Length == 0)
            {
                SelectedItem = Cabinets.FirstOrDefault();
                if (SelectedItem != null)
                {
                    SelectedItem.IsSelected = true;
                }
                return;
            }
            var currentNode = Cabinets.Where(item => item.DisplayName == parts[0]).FirstOrDefault();
            if (currentNode == null)
            {
                SelectedItem = Cabinets.FirstOrDefault();
                if (SelectedItem != null)
                {
                    SelectedItem.IsSelected = true;
                }
                return;
            }
            currentNode.ExpandNode(ExpandedNodeType.All);
            for (int i = 1; i < parts.Length; i++)
            {
                string currentNodeName = parts[i];
                currentNode = currentNode.Children.Where(item => item.DisplayName == currentNodeName).FirstOrDefault();
                if (currentNode == null)
                {
                    break;
                }
                currentNode.ExpandNode(ExpandedNodeType.All);
            }
            // When a name along the path is not found, the first top-level node is selected and
            // collapsed instead.
            if (currentNode == null)
            {
                SelectedItem = Cabinets.FirstOrDefault();
                if (SelectedItem != null)
                {
                    SelectedItem.IsSelected = true;
                    SelectedItem.IsExpanded = false;
                }
                return;
            }
            SelectedItem = currentNode;
            if (SelectedItem != null)
            {
                SelectedItem.IsSelected = true;
            }
        }

        private void ShowNodesAndSelectedPath(string selectedPath, IEnumerable<HierarchicalBaseNode> cabinets, bool showOnlySelectedBranch, bool isParentPath)
        {
            // Replaces the current tree. The path is split with empty entries dropped, so a
            // leading or doubled backslash has no effect. The branch view is used only when it is
            // requested and the path has at least one part; otherwise all top-level nodes are
            // shown.
            Cabinets.Clear();
            string[] parts = null;
            if (selectedPath != null)
            {
                parts = selectedPath.Split(new string[] { PathSeparator }, System.StringSplitOptions.RemoveEmptyEntries);
            }
            if (showOnlySelectedBranch && parts != null && parts.Length > 0)
            {
                ShowOnlySelectedBranch(cabinets, parts, isParentPath);
            }
            else
            {
                ShowAllBranches(cabinets, parts);
            }
        }

        /// <summary>
        /// Utopia (Express) mode lists accounts; any other login mode lists cabinets.
        /// </summary>
        public void InitViewModel(string selectedPath = null, bool showOnlySelectedBranch = false, bool isParentPath = false)
        {
            // Blocks until the fetch completes, which is why SelectLocationDialogModel calls this
            // inside Task.Run.
            if (dataService.LoginMode == LoginMode.Utopia)
            {
                GetAccounts(selectedPath, showOnlySelectedBranch, isParentPath);
            }                
            else
            {
                GetCabinets(selectedPath, showOnlySelectedBranch, isParentPath);
            }
        }

        public override void Cleanup()
        {
            // Empties the tree so that a later InitViewModel starts fresh; errors are logged and
            // shown rather than thrown.
            try
            {
                Cabinets.Clear();
                base.Cleanup();
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }

    }
}
