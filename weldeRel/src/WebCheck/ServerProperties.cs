/*
 * Holds one registration record parsed from the service, with a display string for lists.
 */
using System;
using System.Collections.Generic;

namespace weldeRel.WebCheck
{
    public class ServerProperties
    {
        #region Properties
        public string RegistrationKey { get; set; }
        public DateTime SellDate { get; set; }
        public string CustomTag { get; set; }
        public List<string> FeatureKeys { get; set; }
        public bool UsedBefore { get; set; }
        public bool IsValid { get; set; }
        #endregion

        #region Methods
        public override string ToString()
        {
            // A null or empty tag shows as "<No Tag>"; for an Unspecified-kind date, ToLocalTime
            // treats the value as UTC.
            return (String.IsNullOrEmpty(CustomTag) ? "<No Tag>" : CustomTag) + " - " + SellDate.ToLocalTime().ToShortDateString();
        }
        #endregion
    }
}
