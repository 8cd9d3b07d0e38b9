/*
 * Removes the templates selected in the list box from a list of directory nodes or a list of
 * cabinet nodes, depending on which constructor was used. OnLoad binds the list box to whichever
 * list is set. If the first node has no active templates, it shows a message and asks the host to
 * close. The Apply button collects the selected template ids and the delete-files choice on the UI
 * thread. It then runs the removal on a BackgroundWorker behind a wait panel, refreshes the nodes
 * when done and raises CloseOutAction so the host can close the control.
 */
using System.Linq;
using weldeRel.GUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using weldeRel.Ext;

namespace melvaLia.GUI
{
  public partial class UserControlUnApplyTemplate : UserControl, IClosableInPageControl
  {
    public List<AldenoDirectoryModel> ActiveNodes { get; set; }
    public List<AldenoCabinetModel> ActiveCabinetNodes { get; set; }

    /// <summary>
    /// True only when built from cabinet nodes; it makes the Apply button use MassRemoveTemplates
    /// instead of RemoveTemplates.
    /// </summary>
    private bool IsMass { get; set; }

    /// <summary>
    /// Used as the owner of the message box shown in OnLoad.
    /// </summary>
    public Window CurentWindow { get; set; }

    #region Constructors

    public UserControlUnApplyTemplate(List<AldenoDirectoryModel> activeNodes)
    {
      InitializeComponent();
      ActiveNodes = activeNodes;
      IsMass = false;
    }

    public UserControlUnApplyTemplate(List<AldenoCabinetModel> activeCabinetNodes)
    {
      InitializeComponent();
      ActiveCabinetNodes = activeCabinetNodes;
      IsMass = true;
    }

    #endregion

    #region Properties

    private readonly ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView> _justFolders = new ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView>();
    public ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView> JustFolders
    {
      get { return _justFolders; }
    }

    #endregion

    #region Event Handlers

    private void OnLoad(object sender, RoutedEventArgs e)
    {
      if (ActiveNodes != null)
      {
        listboxAviableTemplateDisplay.DataContext = ActiveNodes;
        // Only the first node's ActiveTemplates is checked; an empty node list skips the check and
        // leaves an empty list box.
        if (ActiveNodes.Count > 0 && ActiveNodes[0].ActiveTemplates.Count < 1)
        {
          MessageBox.Show(CurentWindow, "UserControlApplyTemplateOnLoadMessageBox".GetStringFromResource(), Application.Current.MainWindow.Title, MessageBoxButton.OK);
          CallClosing();
          return;
        }
      }
      else if (ActiveCabinetNodes != null)
      {
        listboxAviableTemplateDisplay.DataContext = ActiveCabinetNodes;
        if (ActiveCabinetNodes.Count > 0 && ActiveCabinetNodes[0].ActiveTemplates.Count < 1)
        {
          MessageBox.Show(CurentWindow, "UserControlApplyTemplateOnLoadMessageBox".GetStringFromResource(), Application.Current.MainWindow.Title, MessageBoxButton.OK);
          CallClosing();
        }
      }
    }

    public event Action<bool> CloseOutAction;
    /// <summary>
    /// Closing is left to the host; with no handler attached, nothing happens and the control stays
    /// open.
    /// </summary>
    private void CallClosing()
    {
      if (CloseOutAction != null)
      {
        CloseOutAction(true);
      }
    }
    #endregion

    public string Title
    {
      get { return "ApplyTemplateTitle".GetStringFromResource(); }
      // Assignments are ignored; the title is always read from the resource string.
      set { }
    }

    private void ButtonManager(object sender, RoutedEventArgs e)
    {
      // Routing depends on the XAML button names; any other name matches no case and does nothing.
      String name = (sender as Button).Name;
      switch (name)
      {
        case "btnApplyTemplateCancel":
          CallClosing();
          break;
        case "btnApplyTemplateApply":
        {
          // With nothing selected, a message is shown and the control stays open.
          if (listboxAviableTemplateDisplay.SelectedItems.Count == 0)
          {
            MessageBox.Show("RemoveTemplateSelectTemplate".GetStringFromResource(), "ApplyTemplateNoTemplateSelected".GetStringFromResource());
            return;
          }

          if (IsMass)
          {
            MassRemoveTemplates();
          }
          else
          {
            RemoveTemplates();
          }
        }
        break;
      }
    }

    private void MassRemoveTemplates()
    {
      SetWaitDialogStatus("UserControlRemoveTemplateStatus".GetStringFromResource(),true);
      var Tids = new List<long>();
      // Ids are gathered here on the UI thread because SelectedItems belongs to the control and
      // must not be read from the worker.
      foreach (AldenoTemplateModel t in listboxAviableTemplateDisplay.SelectedItems)
      {
        Tids.Add(t.TemplateId);
      }

      // Read before the worker starts so DoWork never touches the drop-down; any selected value
      // whose text contains "Yes" turns on file removal.
      bool removeFiles = DeleteFilesDDL.SelectedValue.ToString().Contains("Yes");
      BackgroundWorker removeTemps = new BackgroundWorker();
      removeTemps.DoWork += (s, e) =>
      {
         // Runs off the UI thread; every cabinet node receives the same id list and flag.
         ActiveCabinetNodes.ForEach(activeNode =>
        {
          activeNode.RemoveTemplates(Tids, removeFiles);
        });
      };

      removeTemps.RunWorkerCompleted += (s, e) =>
        {
          // On failure the wait panel is hidden and the error shown, but the control stays open so
          // the user can retry or cancel.
          if (e.Error != null)
          {
            SetWaitDialogStatus(string.Empty, false);
            MessageBox.Show(e.Error.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
          }

          if (IsMass)
          {
            ActiveCabinetNodes.ForEach(activeNode =>
            {
              activeNode.Refresh();
              // Cabinet nodes also refresh their drawer view after the node itself.
              activeNode.RefreshDrawerView();
            });
          }
          else
          {
            ActiveNodes.ForEach(activeNode => activeNode.Refresh());
          }

          CallClosing();
        };

      // Returns at once; refreshing and closing happen later in RunWorkerCompleted on the UI
      // thread.
      removeTemps.RunWorkerAsync();
    }    

    private void RemoveTemplates()
    {
      SetWaitDialogStatus("UserControlRemoveTemplateStatus".GetStringFromResource(), true);
      List<long> Tids = new List<long>();
      foreach (AldenoTemplateModel t in listboxAviableTemplateDisplay.SelectedItems)
      {
        Tids.Add(t.TemplateId);
      }

      bool removeFiles = DeleteFilesDDL.SelectedValue.ToString().Contains("Yes");
      BackgroundWorker removeTemps = new BackgroundWorker();
      removeTemps.DoWork += (s, e) =>
      {
        ActiveNodes.ForEach(activeNode =>
        {
          activeNode.RemoveTemplates(Tids, removeFiles);
        });
      };

      removeTemps.RunWorkerCompleted += (s, e) =>
        {
          if (e.Error != null)
          {
            SetWaitDialogStatus(string.Empty, false);
            MessageBox.Show(e.Error.Message, Application.Current.MainWindow.Title, MessageBoxButton.OK, MessageBoxImage.Error);
            return;
          }

          ActiveNodes.ForEach(activeNode =>
            {
              activeNode.Refresh();
            });
          CallClosing();
        };

      removeTemps.RunWorkerAsync();
    }

    private void SetWaitDialogStatus(string statusText, bool show)
    {
      // A progress of -1 selects the indeterminate mode, with an animated gif and the progress bar
      // hidden.
      SetWaitDialogStatus(statusText, -1, show);
    }

    private void SetWaitDialogStatus(string statusText, int progress, bool show)
    {
      // BeginInvoke queues the update on the UI thread, so the worker's completion and the UI
      // thread can both call this.
      Dispatcher.BeginInvoke((Action)(() =>
      {
        // The gif is added as the third child only while fewer than three exist, so repeated calls
        // do not stack gifs.
        if (show && spnlWaitContent.Children.Count < 3 && progress < 0)
        {
          spnlWaitContent.Children.Add(new GifImage(new Uri("pack://application:,,,/selnoTo;component/Resource/wait_bar.gif")));
        }
        else if (!show || progress > 0)
        {
          // Hiding, or a positive progress, removes that third child if present.
          if (spnlWaitContent.Children.Count > 2)
          {
            spnlWaitContent.Children.RemoveAt(2);
          }
        }

        // Example: progress 50 shows the bar at 50 and drops the gif; progress 0 with show true
        // hides the bar and leaves the gif as it was.
        pgbWaitStatus.Visibility = progress > 0 ? Visibility.Visible : Visibility.Collapsed;
        // Values outside 0 to 100, such as -1 or 150, set the bar to 0.
        pgbWaitStatus.Value = ((progress >= 0 && progress <= 100) ? progress : 0);
        waitDlg.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        txtWaitStatus.Text = statusText;
      }));
    }
  }
}
