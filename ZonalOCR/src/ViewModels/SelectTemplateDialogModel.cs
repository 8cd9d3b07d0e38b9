/*
 * View model for choosing one form from a list of FormView items, keeping the selected index and
 * the matching FormView in step. Setting the index looks the form up in FormList. A changed form
 * is broadcast as a property-changed message so other view models can follow the selection.
 * Confirming sets the window's DialogResult to true and closes it.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using ZonalOCR.Models;

namespace ZonalOCR.ViewModels
{
    public class SelectTemplateDialogModel : ViewModelBase
    {
        #region private members

        private int currentFormIndex;
        private FormView currentForm;

        #endregion

        #region Properties

        public ObservableCollection<FormView> FormList { get; set; }

        public int CurrentFormIndex
        {
            get
            {
                return currentFormIndex;
            }
            set
            {
                // Negative indices are ignored. So when the constructor's IndexOf finds no match
                // and returns -1, the index stays 0 and CurrentForm stays null. An index past the
                // end throws from the collection indexer.
                if (value < 0)
                    return;

                currentFormIndex = value;
                RaisePropertyChanged(() => CurrentFormIndex);
                CurrentForm = FormList[currentFormIndex];
            }
        }

        public FormView CurrentForm
        {
            get
            {
                return currentForm;
            }
            set
            {
                if (currentForm == value)
                    return;

                currentForm = value;
                // The broadcast flag sends a PropertyChangedMessage through the messenger as well
                // as PropertyChanged. Receivers see null as the old value.
                RaisePropertyChanged(() => CurrentForm, null, value, true);
            }
        }

        public ICommand YesClicked { get; set; }

        #endregion

        #region Constructors
        public SelectTemplateDialogModel(ObservableCollection<FormView> formList, FormView currentForm)
        {
            FormList = formList;
            CurrentFormIndex = formList.IndexOf(currentForm);
            YesClicked = new RelayCommand<Window>(YesClickedCommand);
        }
        #endregion

        #region CommandMethods
        private void YesClickedCommand(Window window)
        {
            window.DialogResult = true;
            if (window != null)
            {
                window.Close();
            }
        }
        #endregion
    }
}
