/*
 * Runs an exit callback, but first lets an open template edit be resolved. When the first window's
 * selected view model is a template editor in edit mode, the callback goes to its cancel-edit
 * handling instead of running here.
 */
using System;
using System.Windows;
using ZonalOCR.Constants;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Helpers
{
    public static class ConfirmationHelper
    {
        public static void ShowSaveTemplateConfirmationOnExit(Action clearOnExit)
        {
            // The main view model is expected to be the DataContext of the first open window; if
            // it is not, the callback runs directly.
            var mainViewModel = Application.Current.Windows[0].DataContext as MainViewModel;
            if (mainViewModel != null)
            {
                // get template editor viewmodel
                var formTemplatesModel = mainViewModel.ViewModels[mainViewModel.SelectedVMIndex] as FormTemplatesModel;
                if (formTemplatesModel != null && (formTemplatesModel.ControlMode == ControlMode.EditMode))
                {
                    // The same callback is passed for both arguments, so exit cleanup follows
                    // whichever outcome the edit handler takes.
                    formTemplatesModel.CancelEditCommand(clearOnExit, clearOnExit);
                    return;
                } 
            }

            if (clearOnExit != null)
            {
                clearOnExit();
            }
        }
    }
}
