using System;
using ZonalOCR.DataAccess;

namespace ZonalOCR.Recognition
{
    /// <summary>
    /// Interface for field action.
    /// </summary>
    public interface IFieldAction
    {
        /// <param name="pageNumber">Current page (start as 1).</param>
        /// <param name="templatePageNumber">Setup page number of template</param>
        /// <param name="result">Can be TemplateField or Zone.</param>
        void Action(ref int pageNumber, ref int templatePageNumber, object result);
    }

}
