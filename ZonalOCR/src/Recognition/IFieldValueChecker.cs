using System;
using ZonalOCR.DataAccess;
using ZonalOCR.Constants;

namespace ZonalOCR.Recognition
{
    /// <summary>
    /// Interface for field value check.
    /// </summary>
    public interface IFieldValueChecker
    {
        /// <summary>
        /// Operation.
        /// </summary>
        FieldOperation FieldOperation { get; }

        /// <summary>
        /// Value type.
        /// </summary>
        Type ValueType { get; }

        /// <summary>
        /// Value.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Check if the given value is satisfied.
        /// </summary>
        /// <param name="fieldValue">The value to be checked.</param>
        bool Check(object fieldValue);
    }

}
