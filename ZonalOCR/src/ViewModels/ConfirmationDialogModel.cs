/*
 * View model for a yes/no confirmation dialog that shows a header and a message and closes the
 * window passed as the command parameter. Yes and No set the window's DialogResult before closing,
 * so a caller using ShowDialog reads true or false. The InitModelView command sends a
 * DialogActivity message with this type's name and true when the view starts. Every close path
 * sends one with false. A CloseDialog message from elsewhere on the default messenger can also
 * close the dialog that message names.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;
using ZonalOCR.Messaging;

namespace ZonalOCR.ViewModels
{
    public class ConfirmationDialogModel : ViewModelBase
    {
        #region private members
        private string header;
        private string message;
        #endregion

        #region Properties
        public ICommand YesClicked { get; set; }
        public ICommand NoClicked { get; set; }
        public ICommand Close { get; set; }
        public ICommand InitModelView { get; set; }
        public string Header
        {
            
            get
            {
                return header;
            }
            set
            {
                header = value;
                RaisePropertyChanged(() => Header);
            }
        }

        public string Message
        {
            get
            {
                return message;
            }

            set
            {
                message = value;
                RaisePropertyChanged(() => Message);
            }
        }

        #endregion

        #region Constructors

        public ConfirmationDialogModel(string header, string message)
        {
            Header = header;
            Message = message;
            YesClicked = new RelayCommand<Window>(YesClickedCommand);
            NoClicked = new RelayCommand<Window>(NoClickedCommand);
            InitModelView = new RelayCommand(InitModelViewCommand);
            Close = new RelayCommand<Window>(CloseCommand);

            // Subscribes on the default messenger. The handler closes whatever window the message
            // carries, not only this model's own window.
            Messenger.Default.Register<CloseDialog>(this, HandleCloseDialog);
        }
        #endregion

        #region CommandMethods
        private void YesClickedCommand(Window window)
        {
            window.DialogResult = true;
            CloseCommand(window);
        }

        private void NoClickedCommand(Window window)
        {
            window.DialogResult = false;
            CloseCommand(window);
        }

        private void InitModelViewCommand()
        {
            Messenger.Default.Send(new DialogActivity(this.GetType().Name, true));
        }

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

        /// <summary>
        /// A null window is skipped, but the closing DialogActivity is still sent, so listeners
        /// learn that the dialog ended either way.
        /// </summary>
        private void CloseCommand(Window window)
        {
            if(window != null)
            {
                window.Close();
            }
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }
        #endregion
    }
}
