/*
 * View model for a wait dialog that shows a message and reports its own lifetime. InitModelView
 * sends a DialogActivity with true and WindowClosing sends one with false; both name this type and
 * carry the VeilControl value. Nothing here closes the window; it only announces the opening and
 * closing raised by the view.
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
    public class WaitDialogModel : ViewModelBase
    {
        #region private members
        private VeilControlType veilControl;
        private string message;
        #endregion

        #region Properties
        /// <summary>
        /// Set without change notification. Its value is read each time one of the two messages is
        /// sent, so it should be assigned before the view initializes.
        /// </summary>
        public VeilControlType VeilControl
        {
            get
            {
                return veilControl;
            }

            set
            {
                veilControl = value;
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
        public ICommand InitModelView { get; set; }
        public ICommand WindowClosing { get; set; }
        #endregion

        #region Constructors
        public WaitDialogModel()
        {
            InitModelView = new RelayCommand(InitModelViewCommand);
            WindowClosing = new RelayCommand(WindowClosingCommand);
        }

        
        #endregion

        #region CommandMethods

        private void InitModelViewCommand()
        {
            Messenger.Default.Send(new DialogActivity(this.GetType().Name, true, VeilControl));
        }

        private void WindowClosingCommand()
        {
            Messenger.Default.Send(new DialogActivity(this.GetType().Name, false, VeilControl));
        }
        #endregion
    }
}
