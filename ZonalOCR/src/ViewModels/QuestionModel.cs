using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using ZonalOCR.Messaging;

namespace ZonalOCR.ViewModels
{
    /// <summary>
    /// The question shown in a tray balloon; the answer goes out as TrayAnswerReceived, which also
    /// closes the balloon.
    /// </summary>
    public class QuestionModel : ViewModelBase
    {
        public QuestionModel(string message)
        {
            Message = message;
            Yes = new RelayCommand(() => Messenger.Default.Send(new TrayAnswerReceived(MessageBoxResult.Yes)));
            No = new RelayCommand(() => Messenger.Default.Send(new TrayAnswerReceived(MessageBoxResult.No)));
        }

        public string Message { get; private set; }

        public ICommand Yes { get; set; }

        public ICommand No { get; set; }
    }
}
