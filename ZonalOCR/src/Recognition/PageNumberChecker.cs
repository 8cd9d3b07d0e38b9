/*
 * Checks whether a recognized field value is the integer 1 and, as its action, marks a page
 * recognition result as the first page. The constructor fixes the comparison as Equals against an
 * int 1.
 */
using System;
using DrarivanOCR;
using ZonalOCR.Constants;

namespace ZonalOCR.Recognition
{
    public class PageNumberChecker : IFieldValueChecker, IFieldAction
    {
        public FieldOperation FieldOperation { get; set; }

        public Type ValueType { get; set; }

        public object Value { get; set; }
        
        public PageNumberChecker()
        {
            FieldOperation = FieldOperation.Equals;
            ValueType = typeof(int);
            Value = 1;
        }

        public bool Check(object fieldValue)
        {
            int intValue = 0;

            // fieldValue must not be null, since ToString is called on it; "01" parses to 1 and
            // passes, while "" or "1a" fail.
            if (!int.TryParse(fieldValue.ToString(), out intValue))
            {
                return false;
            }

            return intValue == (int)Value;
        }

        public void Action(ref int pageNumber, ref int templatePageNumber, object result)
        {
            // pageNumber and templatePageNumber are left unchanged, and results of any other type
            // are ignored.
            if (result is PageRecognitionResult)
            {
                (result as PageRecognitionResult).IsFirstPage = true;
            }
        }
    }
}
