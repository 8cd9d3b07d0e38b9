/*
 * View model for a notice dialog about a metering limit that displays six text values: header,
 * message, subheader, phone number, calendar dates and e-mail address, all passed to the
 * constructor. The only command, Close, closes the window given as its parameter and then sends a
 * DialogActivity message with this type's name and false. Unlike the confirmation and remove-files
 * dialogs, it has no InitModelView command, so it never sends a DialogActivity with true. A
 * CloseDialog message received on the default messenger closes the window that message names.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Input;
using ZonalOCR.Messaging;

namespace ZonalOCR.ViewModels
{
    public class MeteringLimitDialogModel : ViewModelBase
    {
        #region private members
        private string header;
        private string message;
        private string subheader;
        private string phoneNumber;
        private string calendarDates;
        private string emailAddress;
        #endregion

        #region Properties
        
        public ICommand Close { get; set; }

        /// <summary>
        /// Each text property raises PropertyChanged on every assignment, even when the value is
        /// unchanged, so the view refreshes on each set.
        /// </summary>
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

        public string SubHeader
        {
            get
            {
                return subheader;
            }

            set
            {
                subheader = value;
                RaisePropertyChanged(() => SubHeader);
            }
        }

        public string PhoneNumber
        {
            get
            {
                return phoneNumber;
            }

            set
            {
                phoneNumber = value;
                RaisePropertyChanged(() => PhoneNumber);
            }
        }

        public string CalendarDates
        {
            get
            {
                return calendarDates;
            }

            set
            {
                calendarDates = value;
                RaisePropertyChanged(() => CalendarDates);
            }
        }

        public string EmailAddress
        {
            get
            {
                return emailAddress;
            }

            set
            {
                emailAddress = value;
                RaisePropertyChanged(() => EmailAddress);
            }
        }
        #endregion

        #region Constructors

        public MeteringLimitDialogModel(string header, string message, string subheader, string phoneNumber, string calendarDates, string emailAddress)
        {
            Header = header;
            Message = message;
            SubHeader = subheader;
            PhoneNumber = phoneNumber;
            CalendarDates = calendarDates;
            EmailAddress = emailAddress;
            Close = new RelayCommand<Window>(CloseCommand);
            Messenger.Default.Register<CloseDialog>(this, HandleCloseDialog);
        }
        #endregion

        #region HadnleMethods
        /// <summary>
        /// Ignores a null message and a message with no dialog. Otherwise it closes the named
        /// window even if it is not this model's own, then reports the close under this type's
        /// name.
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
        #endregion

        #region CommandMethods
        /// <summary>
        /// Sends the closing DialogActivity whether or not a window was passed, so listeners learn
        /// that the dialog ended in both cases.
        /// </summary>
        private void CloseCommand(Window window)
        {
            if (window != null)
            {
                window.Close();
            }
            Messenger.Default.Send(new DialogActivity(GetType().Name, false));
        }
        #endregion
    }
}
