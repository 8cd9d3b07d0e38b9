/*
 * Version, message and release date of one update, as filled from RegCheck's replies.
 */
using System;

namespace weldeRel.WebCheck
{
    public class UpdateProperties
    {
        #region Properties
        public string Version { get; set; }
        public string Message { get; set; }
        public DateTime ReleaseDate { get; set; }
        #endregion
    }
}
