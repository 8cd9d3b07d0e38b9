/*
 * View model for a dialog that asks which files to remove: all of them, or only those processed
 * successfully. Each choice sends a FilesRemoved message with the matching FilesRemoveType to
 * whichever component performs the removal. It then closes the window and reports the dialog as
 * inactive through DialogActivity. The dialog also closes on a CloseDialog message, and Cleanup
 * drops that subscription.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;
using ZonalOCR.Constants;
using ZonalOCR.Messaging;

namespace ZonalOCR.ViewModels
{
    public class RemoveFilesDialogModel : ViewModelBase
    {
        #region Properties
        public ICommand RemoveAllFiles { get; set; }
        public ICommand RemoveProcessedFiles { get; set; }
        public ICommand Close { get; set; }
        public ICommand InitModelView { get; set; }

        #endregion

        #region Constructors
        public RemoveFilesDialogModel()
        {
            RemoveAllFiles = new RelayCommand<Window>(RemoveAllFilesCommand);
            RemoveProcessedFiles = new RelayCommand<Window>(RemoveProcessedFilesCommand);
            InitModelView = new RelayCommand(InitModelViewCommand);
            Close = new RelayCommand<Window>(CloseCommand);

            Messenger.Default.Register<CloseDialog>(this, HandleCloseDialog);
        }
        #endregion

        #region CommandMethods

        private void RemoveAllFilesCommand(Window window)
        {
            // The removal request is sent before the window closes, so receivers act while the
            // dialog is still open.
            Messenger.Default.Send(new FilesRemoved(FilesRemoveType.All));
            CloseCommand(window);
        }

        private void RemoveProcessedFilesCommand(Window window)
        {
            Messenger.Default.Send(new FilesRemoved(FilesRemoveType.SucessfullyProcessed));
            CloseCommand(window);
        }

        private void InitModelViewCommand()
        {
            Messenger.Default.Send(new DialogActivity(this.GetType().Name, true));
        }

        /// <summary>
        /// Ignores null messages and messages without a dialog.
        /// </summary>
        private void HandleCloseDialog(CloseDialog message)
        {
            if (message == null)
                return;

            //If no dialog is handeled
            if (message.Dialog == null)
                return;

            message.Dialog.Close();
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }

        private void CloseCommand(Window window)
        {
            if (window != null)
            {
                window.Close();
            }
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }

        #endregion

        #region ICleanup

        /// <summary>
        /// Unregisters the CloseDialog handler before the base cleanup, so a cleaned-up dialog no
        /// longer reacts to close requests.
        /// </summary>
        public override void Cleanup()
        {
           
            Messenger.Default.Unregister<CloseDialog>(this, HandleCloseDialog);
            base.Cleanup();
        }

        #endregion

    }
}
