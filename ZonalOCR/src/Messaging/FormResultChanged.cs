/*
 * Carries an observable collection of FieldView items with a FormIdentificationResult; both are
 * stored as given, so Fields is the same collection instance the sender passed in.
 */
using System.Collections.ObjectModel;
using DrarivanOCR;
using ZonalOCR.Constants;
using ZonalOCR.Models;

namespace ZonalOCR.Messaging
{
    public class FormResultChanged
    {
        #region Constructors
        
        public FormResultChanged(ObservableCollection<FieldView> fields, FormIdentificationResult formResult)
        {
            this.Fields = fields;
            FormResult = formResult;
        }

        #endregion

        #region Properties

        public ObservableCollection<FieldView> Fields { get; set; }

        public FormIdentificationResult FormResult { get; set; }
        #endregion
    }
}
