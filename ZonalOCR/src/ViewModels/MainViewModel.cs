/*
 * Runs the main window: it builds three menu pages that share one profile collection and one form
 * collection, switches the current page by index, and reacts to broadcast messages for dialog
 * veils, window mode, tray balloons and list refreshes. After construction the view must call the
 * init command, which stores the collapsible view, replays buffered peripheral commands into the
 * OCR page, may start the folder watcher and loads profiles and forms in the background behind a
 * wait dialog. Page switches pass through a change check that can ask for confirmation before
 * unsaved settings or template edits are left.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using System.Windows.Input;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using DataAccess.EntityModel;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using ZonalOCR.Common;
using ZonalOCR.Constants;
using ZonalOCR.DataAccess;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;
using ZonalOCR.Models;
using ZonalOCR.Peripherals;
using ZonalOCR.Views;
using ZonalOCR.Views.UserControls;
using Default = ZonalOCR.Properties.Settings;
using Resources = ZonalOCR.Properties.Resources;


namespace ZonalOCR.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Set by the init command; the closing handler calls into it, so that command has to run
        /// before the window can be closed.
        /// </summary>
        private ICollapsibleView view;

        private IDataService dataService;
        private ObservableCollection<FormView> formList;
        private ObservableCollection<ProfileView> profileList;
        private bool isOnline;
        private bool enambledMenu;
        private ViewModelBase currentViewModel;

        public ICommand InitModelView { get; set; }
        public ICommand WindowClosing { get; set; }
        public ICommand CheckChanges { get; set; }

        /// <summary>
        /// A failure anywhere in setup is logged and shown instead of rethrown, so the model can
        /// end up only partly built.
        /// </summary>
        public MainViewModel(IDataService dataService, RegistrationMediator mediator)
        {
            try
            {
                this.dataService = dataService;
                // Read once here and passed to the OCR page when the pages are built below; later
                // changes on the mediator are not seen.
                isOnline = mediator.IsOnline;

                // Both collections exist before GetViewModels runs, which hands these same
                // instances to the page models. They are later filled and cleared in place, never
                // replaced, so every page keeps seeing the current contents.
                profileList = new ObservableCollection<ProfileView>();
                formList = new ObservableCollection<FormView>();

                this.ViewModels = GetViewModels();
                // The OCR page is shown first; selectedVMIndex keeps its default of 0, so index
                // and current page agree from the start.
                CurrentViewModel = this.ViewModels[0];

                InitModelView = new RelayCommand<ICollapsibleView>(InitModelViewCommand);
                WindowClosing = new RelayCommand<CancelEventArgs>(WindowClosingHandler);
                CheckChanges = new RelayCommand<object>(CheckChangesCommand, CanCheckChangesCommand);

                // Each handler is registered with this instance as recipient. Only dialog activity
                // aimed at the main window changes dialog mode.
                Messenger.Default.Register<DialogActivity>(this, (message) =>
                {
                    if (message.VeilControl == VeilControlType.MainWindow)
                    {
                        IsDialogMode = message.IsOpened;
                    }
                });

                Messenger.Default.Register<ChangeMainWindowMode>(this, (message) => { ChangeMode(message); });

                Messenger.Default.Register<TrayQuestion>(this, (message) => { ShowTrayQuestion(message); });

                Messenger.Default.Register<TrayAnswerReceived>(this, (f) => { HideTrayQuestion(f); });

                Messenger.Default.Register<TrayNotification>(this, (f) => { ShowTrayNotification(f); });

                Messenger.Default.Register<RefreshReceived>(this, (f) => { RefreshLists(f); });
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex, true);
            }
        }

        #region Properties

        public bool EnabledMenu
        {
            get { return enambledMenu; }
            set
            {
                if (enambledMenu == value)
                    return;
                enambledMenu = value;
                RaisePropertyChanged(() => EnabledMenu);
            }
        }

        public ObservableCollection<MenuItemViewModel> ViewModels { get; set; }

        public ViewModelBase CurrentViewModel
        {
            get { return currentViewModel; }
            set
            {
                // Reference equality stops a repeated assignment of the same page from raising a
                // change notification.
                if (ReferenceEquals(currentViewModel, value))
                    return;

                currentViewModel = value;

                RaisePropertyChanged(() => CurrentViewModel);
            }
        }

        private int selectedVMIndex;

        public int SelectedVMIndex
        {
            get { return selectedVMIndex; }
            set
            {
                // Negative values such as -1 are ignored and the current page stays. Otherwise the
                // index notification is raised before the page changes, and an index past the end
                // of ViewModels throws from the indexer.
                if (selectedVMIndex == value || value < 0)
                    return;
                selectedVMIndex = value;

                RaisePropertyChanged(() => SelectedVMIndex);

                CurrentViewModel = ViewModels[selectedVMIndex];
            }
        }

        private bool isDialogMode;

        public bool IsDialogMode
        {
            get { return isDialogMode; }
            set
            {
                if (isDialogMode != value)
                {
                    isDialogMode = value;
                    // Copies the dialog state into the shared busy flag, so code that reads
                    // CommonParameters sees the application as busy while a main-window dialog is
                    // open.
                    CommonParameters.Instance.IsBusy = isDialogMode;
                    RaisePropertyChanged(() => IsDialogMode);
                }
            }
        }

        #endregion

        #region Command Implementation

        private void InitModelViewCommand(ICollapsibleView view)
        {
            try
            {
                this.view = view;

                // When peripheral commands were queued before the window was ready, the window
                // first switches to the OCR page in the printer settings display mode, and only
                // then is the queue sent to OCR.
                if (!PeripheralsCommandsBuffer.Instance.IsEmpty)
                {
                    ChangeMode(new ChangeMainWindowMode(SettingsModel.PrinterSettingsModel.DisplayMode, MainWindowViewType.FormsOcr));
                    PeripheralsCommandsBuffer.Instance.SendBufferToOcr();
                }

                if (Default.Default.IsWatchedFolderChecked)
                {
                    FolderWatcherManager.GetInstance().Start();
                }

                FillLists();
            }
            catch (Exception ex)
            {
                ExceptionHandlingHelper.LogAndShow(ex, true);
            }
        }

        private void WindowClosingHandler(CancelEventArgs e)
        {
            // Closing is always cancelled. The window collapses only when the view allows it, so
            // the close button never ends the application from here.
            e.Cancel = true;

            if (view.CanCollapse())
            {
                view.Collapse();
            }
        }

        private void ChangeMode(ChangeMainWindowMode message)
        {
            if (message.ViewType != null)
            {
                // The view type's numeric value is used directly as a page index, so the enum
                // values have to match the page order built in GetViewModels.
                SelectedVMIndex = (int)message.ViewType;
            }

            // Only the first application window is checked; if it is not the main window, the mode
            // is left as it is. The tray handlers below follow the same rule.
            var window = Application.Current.Windows[0];
            if (window is MainWindow)
            {
                (window as MainWindow).Mode = message.Mode;
            }
        }

        private void ShowTrayQuestion(TrayQuestion message)
        {
            var window = Application.Current.Windows[0];
            if (!(window is MainWindow))
            {
                return;
            }

            var dialog = new TrayQuestionDialog(message.Message);
            (window as MainWindow).taskbarIcon.ShowCustomBalloon(dialog, System.Windows.Controls.Primitives.PopupAnimation.None, null);
        }

        private void HideTrayQuestion(TrayAnswerReceived message)
        {
            var window = Application.Current.Windows[0];
            if (!(window is MainWindow))
            {
                return;
            }

            (window as MainWindow).taskbarIcon.CloseBalloon();
        }

        private void ShowTrayNotification(TrayNotification message)
        {
            // None suppresses every notification, ErrorsOnly lets only error messages through, and
            // any other setting shows them all.
            if (SettingsModel.GeneralSettingsModel.NotificationType == NotificationType.None)
            {
                return;
            }

            if (SettingsModel.GeneralSettingsModel.NotificationType == NotificationType.ErrorsOnly && !message.IsError)
            {
                return;
            }

            // Runs at once when already on the UI thread and is queued to it otherwise, so this
            // message can be sent from other threads. The balloon icon follows the error flag.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var window = Application.Current.Windows[0];
                if (!(window is MainWindow))
                {
                    return;
                }

                (window as MainWindow).taskbarIcon.ShowBalloonTip(
                    message.Title,
                    message.Message,
                    message.IsError ? Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Error : Hardcodet.Wpf.TaskbarNotification.BalloonIcon.Info
                    );
            });
        }

        private void RefreshLists(RefreshReceived message)
        {
            // Several view models share this message type, so only messages addressed to this type
            // are handled.
            if (message.Receiver != GetType())
            {
                return;
            }

            // A refresh not started by a command reloads profiles synchronously on the calling
            // thread, without a wait dialog, and then passes the refresh on to the templates page.
            if (!message.FromCommand)
            {
                var profiles = dataService.GetProfiles();
                profileList.Clear();
                profiles.ForEach(p => profileList.Add(new ProfileView(p)));
                Messenger.Default.Send(new RefreshReceived() { Sender = GetType(), Receiver = typeof(FormTemplatesModel) });

                return;
            }

            // Set by the background task and read on the UI thread after it finishes, so a load
            // failure is reported only after the wait dialog has closed and the veil is cleared.
            Exception exception = null;

            var wait = new WaitDialog(Resources.RefreshWaitMessage);
            wait.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));

            Task.Factory.StartNew<IEnumerable<AldenoProfile>>(() =>
            {
                try
                {
                    return dataService.GetProfiles();
                }
                catch (Exception ex)
                {
                    exception = ex;
                    return null;
                }
            }).ContinueWith(task =>
            {
                var profiles = task.Result;
                // The continuation runs only after the task has completed, so reading Result here
                // does not block, and it is read before the task is disposed.
                task.Dispose();
                DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    // After a failure the task returns null, so the old profile list is kept, but
                    // the templates page is still asked to refresh.
                    if (profiles != null)
                    {
                        profileList.Clear();
                        profiles.ForEach(p => profileList.Add(new ProfileView(p)));
                    }

                    Messenger.Default.Send(new RefreshReceived() { Sender = GetType(), Receiver = typeof(FormTemplatesModel) });

                    wait.Close();
                    Messenger.Default.Send(new DialogActivity(GetType().Name, false));

                    if(exception != null)
                    {
                        ExceptionHandlingHelper.LogAndShow(exception, true);
                    }
                });
            });

            // The continuation closes this dialog through the UI dispatcher once loading ends,
            // whether or not it succeeded.
            wait.Show();
        }

        /// <summary>
        /// Receives the page the user picked. If leaving the current page is refused, re-raising
        /// the index notification makes bound selectors snap back to the current page. Otherwise
        /// the picked page's index becomes the selection; a page that is not in the list gives -1,
        /// which the setter ignores.
        /// </summary>
        public void CheckChangesCommand(object viewModel)
        {
            if (!(viewModel is MenuItemViewModel))
            {
                return;
            }

            if (!CheckChangesInternal(ViewModels[SelectedVMIndex]))
            {
                RaisePropertyChanged(() => SelectedVMIndex);
                return;
            }

            SelectedVMIndex = ViewModels.IndexOf(viewModel as MenuItemViewModel);
        }

        /// <summary>
        /// Enabled only for menu page arguments, the same test the command repeats before acting.
        /// </summary>
        public bool CanCheckChangesCommand(object prevViewModel)
        {
            return prevViewModel is MenuItemViewModel;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Fills the shared collections from a pool thread instead of the UI thread. A failure is
        /// logged there, and the finally block still closes the wait dialog and clears the veil
        /// through the UI dispatcher.
        /// </summary>
        private void FillLists()
        {
            var dialog = new WaitDialog(Resources.LoadFormsAndProfilesWaitMessage);
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
            dialog.Show();
            Task.Factory.StartNew(() =>
            {
                try
                {
                    dataService.GetProfiles().ForEach(p => { profileList.Add(new ProfileView(p)); });
                    // Forms are read after profiles because each FormView receives the already
                    // filled profile list.
                    dataService.GetForms().ForEach(f => { formList.Add(new FormView(f, profileList)); });
                }
                catch (Exception ex)
                {
                    ExceptionHandlingHelper.LogAndShow(ex, true);
                }
                finally
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        dialog.Close();
                        Messenger.Default.Send(new DialogActivity(GetType().Name, false));
                    });
                }
            });
        }

        /// <summary>
        /// The order here sets the indices used by SelectedVMIndex and by view type values in
        /// ChangeMode: OCR is 0, templates 1 and settings 2.
        /// </summary>
        private ObservableCollection<MenuItemViewModel> GetViewModels()
        {
            return new ObservableCollection<MenuItemViewModel>()
            {
                new FormsOcrModel(dataService, formList, CommonParameters.Instance.License, isOnline)
                {
                    Caption = Resources.MainMenu_Caption_FormsOcr,
					Icon = "/ZonalOCR;component/Resources/menu_ocr_1.png",
					SelectedStateIcon = "/ZonalOCR;component/Resources/menu_ocr_2.png"
                },
                new FormTemplatesModel(dataService, formList, profileList)
                {
                    Caption = Resources.MainMenu_Caption_Templates,
					Icon = "/ZonalOCR;component/Resources/menu_temp_1.png",
					SelectedStateIcon = "/ZonalOCR;component/Resources/menu_temp_2.png"
                },
                new SettingsModel(formList)
                {
                    Caption = Resources.MainMenu_Caption_Settings,
					Icon = "/ZonalOCR;component/Resources/settings_1.png",
					SelectedStateIcon = "/ZonalOCR;component/Resources/settings_2.png"
                }
            };
        }

        /// <summary>
        /// Returns whether the current page may be left. For changed settings, confirming saves
        /// them and blocks leaving when the save fails, while declining reloads the stored settings
        /// and lets the switch go ahead.
        /// </summary>
        private bool CheckChangesInternal(MenuItemViewModel selectedViewModel)
        {
            if (selectedViewModel is SettingsModel && (selectedViewModel as SettingsModel).IsChanged)
            {
                var result = new ConfirmationDialog(Resources.Confirmation_SettingsChangedMessage_Caption, Resources.Confirmation_SettingsChangedMessage_Text);
                if (result.ShowDialog() == true)
                {
                    if (!((selectedViewModel as SettingsModel).SaveSettings()))
                    {
                        return false;
                    }
                }
                else
                {
                    SettingsModel.ReloadSettings();
                }
            }

            if (selectedViewModel is FormTemplatesModel)
            {
                var formTemplatesModel = (selectedViewModel as FormTemplatesModel);
                if (formTemplatesModel.ControlMode == ControlMode.EditMode)
                {
                    // The confirmation is asked only when IsChanged is true; in either case
                    // editing is cancelled once leaving is allowed.
                    if (formTemplatesModel.IsChanged)
                    {
                        var result =
                            new ConfirmationDialog(Resources.Confirmation_ExitFromTemplateEdit_Caption,
                                Resources.Confirmation_ExitFromTemplateEdit_Text);
                        if (result.ShowDialog() != true)
                        {
                            return false;
                        }
                    }

                    formTemplatesModel.CancelEditCommand();
                }
            }

            return true;
        }

        #endregion

        public override void Cleanup()
        {
            Messenger.Default.Unregister<DialogActivity>(this, (message) =>
            {
                if (message.VeilControl == VeilControlType.MainWindow)
                {
                    IsDialogMode = message.IsOpened;
                }
            });

            Messenger.Default.Unregister<ChangeMainWindowMode>(this, (message) => { ChangeMode(message); });

            Messenger.Default.Unregister<TrayQuestion>(this, (message) => { ShowTrayQuestion(message); });

            Messenger.Default.Unregister<TrayAnswerReceived>(this, (f) => { HideTrayQuestion(f); });

            Messenger.Default.Unregister<TrayNotification>(this, (f) => { ShowTrayNotification(f); });

            Messenger.Default.Unregister<RefreshReceived>(this, (f) => { RefreshLists(f); });

            // Each non-null page gets its own cleanup before the base cleanup runs last.
            foreach (MenuItemViewModel item in ViewModels)
            {
                if (item != null)
                {
                    item.Cleanup();
                }
            }

            base.Cleanup();
        }
    }
}
