/*
 * Keeps one shared instance holding the service login, the billing organisations available to it
 * and the selected one (CurrentSIFO), and answers state, county and FIPS lookups from that
 * organisation's county XML. UpdateCounties is the hub. It uses the organisation list cached as
 * XML in UserSettings while fresh and otherwise fetches it through
 * EvrinixWebRequest.GetActiveCounties. It then picks CurrentSIFO and writes the cache back. The
 * lookups and the EvrinixBillingOrgs getter call it lazily when nothing is loaded, so reading them
 * may trigger network requests. Save writes credentials, cache and the chosen organisation name
 * back to UserSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using weldeRel.Settings;

namespace weldeRel.Data.Evrinix
{
    public class EvrinixSettings
    {
        /// <summary>
        /// NoNet is an alias with the same value as NoNetwork, so the two compare equal.
        /// </summary>
        public enum UpdateCountiReturns
        {
            OK,
            BadPassword,
            NoNetwork,
            NoNet = NoNetwork
        }
        private const string countyTag = "County";
        /// <summary>
        /// Created by the static initializer before first use; the private constructor keeps
        /// outside code from making another.
        /// </summary>
        private static EvrinixSettings _instance = new EvrinixSettings();

        public static EvrinixSettings Instance
        {
            get
            {
                return _instance;
            }
        }

        private List<EvriNixInfo> _billingOrgs;

        public string UserName { get; set; }
        public bool isLogedIn { get; set; }
        public string Password { get; set; }
        public EvriNixInfo CurrentSIFO { get; set; }
        /// <summary>
        /// Lazily runs UpdateCounties(false) when nothing is loaded; if that update returns before
        /// assigning the list, the getter still returns null.
        /// </summary>
        public List<EvriNixInfo> EvrinixBillingOrgs 
        {
            get 
            {
                if (_billingOrgs == null)
                    UpdateCounties(false);
                return _billingOrgs;
            }
            set 
            {
                _billingOrgs = value;
            }
        }
        public List<string> Counties { get; set; }

        /// <summary>
        /// Starts from the credentials saved in UserSettings; no network access happens here.
        /// </summary>
        private EvrinixSettings()
        {
            Password = UserSettings.Instance.EvriNixPassword;
            UserName = UserSettings.Instance.EvriNixUser;
        }

        /// <summary>
        /// Distinct state attribute values across all County elements of the current organisation;
        /// an empty list when no organisation can be loaded.
        /// </summary>
        public List<string> PublishStates()
        {
            if (checkForCountys())
                return new List<string>(
                        CurrentSIFO.CountiesXElement
                            .Descendants(countyTag)
                            .Select(c => c.Attribute("state").Value)
                            .Distinct()
                                );
            return new List<string>();
        }

        /// <summary>
        /// True when an organisation is already selected; otherwise runs UpdateCounties(false) and
        /// reports whether it returned OK, which is the only result that assigns CurrentSIFO.
        /// </summary>
        private bool checkForCountys()
        {
            return CurrentSIFO == null ? UpdateCounties(false) == UpdateCountiReturns.OK : true;
        }

        public List<string> PublishCountys(string stateAbrv)
        {
            if(checkForCountys())
                return new List<string>(
                   CurrentSIFO.CountiesXElement
                        .Descendants(countyTag)
                        .Where(p => p.Attribute("state").Value == stateAbrv)
                        .Select(p => p.Value));
            return new List<string>();
        }

        /// <summary>
        /// Exact match on county text and state attribute; First throws InvalidOperationException
        /// when nothing matches, while a failed organisation load returns an empty string.
        /// </summary>
        public string GetFipsCode(string county, string stattAbrve)
        {
            if (checkForCountys())
                return CurrentSIFO.CountiesXElement
                    .Descendants(countyTag)
                    .Where(j => j.Value == county && j.Attribute("state").Value == stattAbrve)
                    .Select(j => j.Attribute("fips").Value).First();
            return string.Empty;
        }

        /// <summary>
        /// Needs CurrentSIFO set, since its DisplayName is stored as the default organisation;
        /// reading EvrinixBillingOrgs may itself call UpdateCounties.
        /// </summary>
        public void Save()
        {
            UserSettings.Instance.EvriNixPassword = Password;
            UserSettings.Instance.EvriNixUser = UserName;
            XElement xDoc = MakeEvrinixDataString();
            UserSettings.Instance.EvriNixCountyXML = xDoc.ToString();
            UserSettings.Instance.EvrinixBillingOrgDefault = CurrentSIFO.DisplayName;

        }

        private XElement MakeEvrinixDataString()
        {
            XElement xDoc = new XElement("SfData");
            foreach(var i in EvrinixBillingOrgs)
            {
                xDoc.Add(i.ToXML());
            }
            return xDoc;
        }

        /// <summary>
        /// Rebuilds organisations from the cached XML in UserSettings, one per SimplifFileInfo
        /// element; no cache gives an empty list.
        /// </summary>
        private List<EvriNixInfo> ParceOutCounties()
        {
            List<EvriNixInfo> ret = new List<EvriNixInfo>();
            string countyStr = UserSettings.Instance.EvriNixCountyXML;

            if (!string.IsNullOrEmpty(countyStr))
            {
                XElement xDoc = XElement.Parse(countyStr);
                foreach (XElement i in xDoc.Descendants("SimplifFileInfo"))
                {
                    ret.Add(EvriNixInfo.ParceEvriNixInfoXml(i));
                }
            }
            return ret;
        }

        /// <summary>
        /// Missing credentials return BadPassword before anything is stored or fetched.
        /// </summary>
        public UpdateCountiReturns UpdateCounties(bool forceUpdate)
        {
            if (string.IsNullOrEmpty(Password) || string.IsNullOrEmpty(UserName))
            {
                return UpdateCountiReturns.BadPassword;
            }

            
            UserSettings.Instance.EvriNixPassword = Password;
            UserSettings.Instance.EvriNixUser = UserName;



            // The first cached organisation's Freshness decides for the whole cache: refresh when
            // the cache is empty, forced, or more than five whole days old. 5 days 23 hours gives
            // Days 5 and keeps the cache; 6 days refreshes. Because | binds tighter than ||, an
            // empty cache makes the condition true before counties[0] is read.
            List<EvriNixInfo> counties = ParceOutCounties();
            if (counties.Count == 0 | forceUpdate || (DateTime.Now - counties[0].Freshness).Days > 5)
                counties = EvrinixWebRequest.GetActiveCounties(UserName, Password);
            
            // null comes from a network or per-organisation request failure; an empty list, taken
            // next as bad credentials, means the service returned nothing.
            if (counties == null)
            {
                isLogedIn = false;
                return UpdateCountiReturns.NoNetwork;
            }
            if (counties.Count == 0)
            {
                isLogedIn = false;
                return UpdateCountiReturns.BadPassword;
            }

            EvrinixBillingOrgs = counties;
            isLogedIn = true;
            // A single organisation is selected directly; with several, the saved default name
            // wins and the first is the fallback.
            if (EvrinixBillingOrgs.Count == 1)
                CurrentSIFO = EvrinixBillingOrgs[0];
            else
            {
                EvriNixInfo tmp = EvrinixBillingOrgs.Find(c => c.DisplayName == UserSettings.Instance.EvrinixBillingOrgDefault);
                if (tmp == null)
                    CurrentSIFO = EvrinixBillingOrgs[0];
                else
                    CurrentSIFO = tmp;
            }

            // Rewrites the cache even when the list was just read from it.
            UserSettings.Instance.EvriNixCountyXML = MakeEvrinixDataString().ToString();

            return UpdateCountiReturns.OK;
        }

        /// <summary>
        /// Selects by display name and falls back to the first organisation; an empty list makes
        /// that fallback throw.
        /// </summary>
        public void SetBillingOrg(string p)
        {
            EvriNixInfo billingOrg = EvrinixBillingOrgs.Find(c => c.DisplayName == p);
            if(billingOrg != null)
                CurrentSIFO = billingOrg;
            else
                CurrentSIFO = EvrinixBillingOrgs[0];
        }
    }
}
