using System;
using System.Configuration;

namespace aldenoShareFileApi
{
    /// <summary>
    /// Where the ShareFile REST API is reached. The appSetting "ShareFileApiBaseUrl" overrides the
    /// default, so a run can point it at this machine.
    /// </summary>
    public static class ShareFileApiSettings
    {
        public static string BaseAddress
        {
            get
            {
                string configured = null;
                try
                {
                    configured = ConfigurationManager.AppSettings["ShareFileApiBaseUrl"];
                }
                catch (Exception)
                {
                }
                return String.IsNullOrEmpty(configured) ? "https://secure.sf-api.com/sf/v3/" : configured;
            }
        }
    }
}
