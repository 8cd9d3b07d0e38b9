/*
 * Holds the parsed PhoneHome reply: the disabled flag, extra message strings and the newest
 * update's details.
 */
using System.Collections.Generic;

namespace weldeRel.WebCheck
{
    public class PhoneHomeReturnInfo
    {
        #region Properties
        public bool IsDisabled { get; set; }
        public List<string> ExtraMessages { get; set; }
        public UpdateProperties MostRecentUpdate { get; set; }
        #endregion

    }
}
