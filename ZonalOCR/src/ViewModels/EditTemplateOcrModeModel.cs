/*
 * Exposes the OCR mode and the exclude-first-page flag of one FormView for a menu item to bind to.
 * It reads and writes straight through to that form rather than keeping copies.
 */
using GalaSoft.MvvmLight;
using ZonalOCR.Constants;
using ZonalOCR.Models;

namespace ZonalOCR.ViewModels
{
    public class EditTemplateOcrModeModel : MenuItemViewModel
    {
        #region private members

        private FormView currentForm;

        #endregion

        #region Properties

        public TemplateOcrMode CurrentOcrMode
        {
            get
            {
                return currentForm.OcrMode;
            }
            set
            {
                // Assigning the current value returns early, so bindings get no redundant
                // notification.
                if (currentForm.OcrMode == value)
                    return;

                currentForm.OcrMode = value;
                RaisePropertyChanged(() => CurrentOcrMode);
            }
        }

        public bool ExcludeFirstPage
        {
            get
            {
                return currentForm.ExcludeFirstPage;
            }
            set
            {
                if (currentForm.ExcludeFirstPage == value)
                    return;

                currentForm.ExcludeFirstPage = value;
                RaisePropertyChanged(() => ExcludeFirstPage);
            }
        }

        #endregion

        /// <summary>
        /// The form must not be null, because every getter and setter dereferences it. Changes made
        /// here appear at once in that FormView.
        /// </summary>
        public EditTemplateOcrModeModel(FormView currentForm)
        {
            this.currentForm = currentForm;
        }
    }
}
