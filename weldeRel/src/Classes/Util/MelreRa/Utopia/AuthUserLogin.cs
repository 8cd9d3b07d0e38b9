/*
 * Groups a user id and access token with the chosen AuthAccount; no JSON keys are set.
 */
using Newtonsoft.Json;
using System;

namespace weldeRel.Classes.Util.MelreRa.Utopia
{
    public class AuthUserLogin
    {
        #region GET/SET

        public int UserID { get; set; }

        public Guid AccessToken { get; set; }

        public AuthAccount AuthAccount { get; set; }
        #endregion
    }
}
