/*
 * Holds a message for a notification window to bind to, raising a change notification whenever it
 * is set, and exposes a Close command that closes whichever Window is passed as the command
 * parameter.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ZonalOCR.ViewModels
{
    public class NotificationModel: ViewModelBase
    {
        private string message;
        public ICommand Close { get; set; }

        public NotificationModel(string message)
        {
            Message = message;
            Close = new RelayCommand<Window>(CloseCommand);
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

        private void CloseCommand(Window window)
        {
            window.Close();
        }
    }
}
