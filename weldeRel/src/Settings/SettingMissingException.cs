/*
 * Exception type with only a parameterless constructor, carrying no message or data.
 */
using System;

namespace weldeRel.Settings
{
    public class SettingMissingException : ApplicationException
    {
        #region Constructors
        public SettingMissingException()
            : base()
        {
        }
        #endregion
    }
}
