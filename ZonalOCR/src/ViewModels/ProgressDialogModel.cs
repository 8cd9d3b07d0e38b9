/*
 * Tracks the progress of a job over a file's pages and forms for a progress dialog: the file name,
 * page and form counters, and a percentage derived from them. Updates arrive as ProgressChanged
 * messages through the default Messenger. Each counter setter raises change notifications for the
 * text and percent properties computed from it, so bound views refresh together. InitModelView
 * announces the dialog as open with a DialogActivity message, and a CloseDialog message closes the
 * given dialog and announces it as closed. Cleanup unregisters both message handlers.
 */
using System;
using System.Windows;
using System.Windows.Input;
using DrarivanFormsApi;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using ZonalOCR.Helpers;
using ZonalOCR.Messaging;

namespace ZonalOCR.ViewModels
{
    public class ProgressDialogModel: ViewModelBase
    {
        private string filename;
        private int pagesCount;
        private int currentPage;
        private int formsCount;
        private int currentForm;
        /// <summary>
        /// Total forms processed so far; setting it raises only Percents and PercentsText, not a
        /// notification for itself.
        /// </summary>
        private int processedFormsCount;
        /// <summary>
        /// Highest percentage reported so far. Percents uses it to keep the figure from going
        /// backwards, and resets it to zero when the total is zero.
        /// </summary>
        private int currentPercents;

        public ICommand Close { get; set; }
        public ICommand InitModelView { get; set; }

        public string FileName
        {
            get
            {
                return filename;
            }
            set
            {
                filename = value;
                RaisePropertyChanged(() => FileName);
            }
        }

        public int PagesCount
        {
            get
            {
                return pagesCount;
            }
            set
            {
                pagesCount = value;
                RaisePropertyChanged(() => PagesCount);
                RaisePropertyChanged(() => PagesText);
                RaisePropertyChanged(() => Percents);
                RaisePropertyChanged(() => PercentsText);
            }
        }

        public int CurrentPage
        {
            get
            {
                return currentPage;
            }
            set
            {
                currentPage = value;
                RaisePropertyChanged(() => CurrentPage);
                RaisePropertyChanged(() => PagesText);
                RaisePropertyChanged(() => Percents);
                RaisePropertyChanged(() => PercentsText);
            }
        }

        public int FormsCount
        {
            get
            {
                return formsCount;
            }
            set
            {
                formsCount = value;
                RaisePropertyChanged(() => FormsCount);
                RaisePropertyChanged(() => FormsText);
            }
        }

        public int CurrentForm
        {
            get
            {
                return currentForm;
            }
            set
            {
                currentForm = value;
                RaisePropertyChanged(() => CurrentForm);
                RaisePropertyChanged(() => FormsText);
            }
        }

        public int ProcessedFormsCount
        {
            get
            {
                return processedFormsCount;
            }
            set
            {
                processedFormsCount = value;
                RaisePropertyChanged(() => Percents);
                RaisePropertyChanged(() => PercentsText);
            }
        }

        public string FormsText
        {
            get
            {
                return String.Format("{0}/{1} forms", CurrentForm, FormsCount);
            }
        }

        public string PagesText
        {
            get
            {
                return String.Format("{0}/{1} pages", CurrentPage, PagesCount);
            }
        }

        public int Percents
        {
            get
            {
                // The total is pages times forms. When either is zero there is nothing to divide
                // by, so both the percentage and the stored maximum drop to 0.
                if (PagesCount * FormsCount == 0)
                {
                    currentPercents = 0;
                    return currentPercents;
                }
                // Integer division truncates: with 3 pages, 4 forms and 5 processed, 500 / 12
                // gives 41. The value replaces currentPercents only when it is larger, so a
                // smaller later figure keeps showing the earlier one.
                int val = ProcessedFormsCount * 100 / (PagesCount * FormsCount);
                if (currentPercents < val)
                {
                    currentPercents = val;
                }
                return currentPercents;
            }
        }

        public string PercentsText
        {
            get
            {
                return String.Format("{0}%", Percents);
            }
        }

        /// <summary>
        /// Both message handlers stay registered for this instance until Cleanup runs.
        /// </summary>
        public ProgressDialogModel()
        {
            InitModelView = new RelayCommand(InitModelViewCommand);
            Close = new RelayCommand<Window>(CloseCommand);
            Messenger.Default.Register<ProgressChanged>(this, HandleProgressChanged);
            Messenger.Default.Register<CloseDialog>(this, HandleCloseDialog);
        }

        /// <summary>
        /// The window argument is ignored and the window is not closed here; if any task is still
        /// working, the task list is asked to cancel.
        /// </summary>
        public void CloseCommand(Window window)
        { 
            if(TasksList.Instance.GetWorkingTasksCount() > 0)
            {
                TasksList.Instance.Cancel();
            }
        }

        private void InitModelViewCommand()
        {
            Messenger.Default.Send(new DialogActivity(GetType().Name, true));
        }

        /// <summary>
        /// Once PagesCount and FormsCount are zero, the next read of Percents resets the stored
        /// maximum, so a new run starts again from 0%.
        /// </summary>
        public void Clear()
        {
            CurrentForm = 0;
            CurrentPage = 0;
            FormsCount = 0;
            PagesCount = 0;
            FileName = string.Empty;
            ProcessedFormsCount = 0;
        }

        public override void Cleanup()
        {
            Messenger.Default.Unregister<ProgressChanged>(this, HandleProgressChanged);
            Messenger.Default.Unregister<CloseDialog>(this, HandleCloseDialog);
            base.Cleanup();
        }

        /// <summary>
        /// Only the fields the message carries are applied; an empty file name or a null count
        /// leaves the current value as it is, so a sender can report one counter at a time.
        /// FormsCount is never set from the message.
        /// </summary>
        private void HandleProgressChanged(ProgressChanged message)
        {
            if(!string.IsNullOrEmpty(message.FileName))
            {
                FileName = message.FileName;
            }
            if(message.PagesCount != null)
            {
                PagesCount = (int)message.PagesCount;
            }
            if (message.CurrentPage != null)
            {
                CurrentPage = (int)message.CurrentPage;
            }
            if (message.CurrentForm != null)
            {
                CurrentForm = (int)message.CurrentForm;
            }
            if (message.ProcessedFormsCount != null)
            {
                ProcessedFormsCount = (int)message.ProcessedFormsCount;
            }
        }

        private void HandleCloseDialog(CloseDialog message)
        {
            // A null message or a message without a dialog is ignored; otherwise the dialog is
            // closed before the closed DialogActivity is sent.
            if(message == null || message.Dialog == null)
            {
                return;
            }
            message.Dialog.Close();
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }
    }
}
