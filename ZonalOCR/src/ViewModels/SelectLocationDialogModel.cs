/*
 * Drives a location picker dialog. It owns a SelectLocationModel built from the data service,
 * loads it on a pool thread while a wait dialog veils the owner window, and handles close, cancel
 * and title-bar dragging. It announces itself as open or closed through DialogActivity messages
 * and also listens for them, so IsDialogMode follows whichever dialog reported last. SelectedPath,
 * ShowOnlySelectedBranch and IsParent must be set before InitModelViewContext runs, because the
 * load reads them at that point.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;
using ZonalOCR.Properties;
using ZonalOCR.Views;

namespace ZonalOCR.ViewModels
{
    public class SelectLocationDialogModel : ViewModelBase
    {
        private IDataService dataService;
        private bool isDialogMode;
        public ICommand CloseDialog { get; set; }
        public ICommand CancelDialog { get; set; }
        public ICommand TitleMouseLeftButtonDown { get; set; }
        public ICommand InitModelView { get; set; }
        public ICommand InitModelViewContext { get; set; }

        public SelectLocationDialogModel(IDataService dataService)
        {
            this.dataService = dataService;
            CloseDialog = new RelayCommand<Window>(CloseDialogCommand);
            CancelDialog = new RelayCommand<Window>(CancelDialogCommand);
            TitleMouseLeftButtonDown = new RelayCommand<Window>(TitleMouseLeftButtonDownCommand);
            InitModelView = new RelayCommand(InitModelViewCommand);
            InitModelViewContext = new RelayCommand<Window>(InitModelViewContextCommand);
            SelectLocationModel = new SelectLocationModel(dataService);
            Messenger.Default.Register<DialogActivity>(this, HandleDialogActivity);
        }

        public SelectLocationModel SelectLocationModel { get; set; }

        public bool IsDialogMode
        {
            get
            {
                return isDialogMode;
            }
            set
            {
                if (isDialogMode != value)
                {
                    isDialogMode = value;
                    RaisePropertyChanged(() => IsDialogMode);
                }
            }
        }

        public string SelectedPath { get; set; }

        public bool ShowOnlySelectedBranch { get; set; }

        public bool IsParent { get; set; }

        /// <summary>
        /// Every DialogActivity, from this dialog or from any other, sets IsDialogMode to that
        /// message's open state.
        /// </summary>
        private void HandleDialogActivity(DialogActivity message)
        {
            IsDialogMode = message.IsOpened;
        }

        private void CancelDialogCommand(Window window)
        {
            window.Close();
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }

        private void CloseDialogCommand(Window window)
        {
            // Setting DialogResult to true before closing lets a ShowDialog caller tell a
            // confirmed choice from a cancelled one.
            window.DialogResult = true;
            window.Close();
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }

        private void TitleMouseLeftButtonDownCommand(Window window)
        {
            window.DragMove();
        }

        private void InitModelViewCommand()
        {
            // Empties the inner model's tree before the dialog is announced as open.
            SelectLocationModel.Cleanup();
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
        }

        private void InitModelViewContextCommand(Window parent)
        {
            WaitDialog wait = new WaitDialog(Resources.LoadCabinetsWaitMessage, VeilControlType.Dialog);
            wait.Owner = parent;
            // IsDialogMode is set before the load starts. The continuation sets it back and raises
            // SelectLocationModel so that bindings reread the tree.
            IsDialogMode = true;
            Task.Run(() => SelectLocationModel.InitViewModel(SelectedPath, ShowOnlySelectedBranch, IsParent)).ContinueWith(task =>
            {
                // The error is captured before the task is disposed. The wait dialog is closed and
                // any error is shown through the UI dispatcher, because the continuation may run
                // off the UI thread.
                Exception error = task.IsFaulted ? task.Exception.GetBaseException() : null;
                task.Dispose();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    wait.Close();
                    IsDialogMode = false;
                    RaisePropertyChanged(() => SelectLocationModel);
                    if (error != null)
                    {
                        ExceptionHandlingHelper.LogAndShow(error, true);
                    }
                });
            });
            wait.Show();
        }

        public override void Cleanup()
        {
            // Failures during cleanup are logged and shown rather than thrown.
            try
            {
                if (SelectLocationModel != null)
                {
                    SelectLocationModel.Cleanup();
                }
                Messenger.Default.Unregister<DialogActivity>(this, HandleDialogActivity);
                base.Cleanup();
            }
            catch (Exception e)
            {
                ExceptionHandlingHelper.LogAndShow(e, true);
            }
        }

    }
}
