using System;
using System.Collections.Generic;
using System.Configuration;
using ZonalOCR.Constants;

namespace ZonalOCR.Utils
{
    /// <summary>
    /// Finds the online services where the user's credentials are known, and hands out one log-in
    /// strategy per service. The services' addresses are the settings "OnlineApiUrl.&lt;type&gt;" of
    /// App.config; a custom address replaces them all.
    /// </summary>
    public class OnlineLoginStrategySelector
    {
        private static readonly OnlineLoginType[] Services = { OnlineLoginType.Teldarix, OnlineLoginType.GovCloud, OnlineLoginType.TeldarixUK };

        private readonly string userName;
        private readonly string password;
        private readonly string customUrl;
        private readonly Dictionary<OnlineLoginType, OnlineLoginStrategy> strategies = new Dictionary<OnlineLoginType, OnlineLoginStrategy>();

        public OnlineLoginStrategySelector(string userName, string password, string customUrl)
        {
            this.userName = userName;
            this.password = password;
            this.customUrl = customUrl;
        }

        /// <summary>
        /// The services that accept the credentials: only the custom one when an address is given.
        /// </summary>
        public IEnumerable<OnlineLoginType> CheckLoginStrategies()
        {
            var found = new List<OnlineLoginType>();
            var candidates = customUrl != null ? new[] { OnlineLoginType.Custom } : Services;
            foreach (var type in candidates)
            {
                var strategy = GetOnlineLoginStrategy(type);
                if (strategy != null && strategy.CanConnect())
                {
                    found.Add(type);
                }
            }

            return found;
        }

        /// <summary>
        /// Null for a service without an address.
        /// </summary>
        public OnlineLoginStrategy GetOnlineLoginStrategy(OnlineLoginType onlineLoginType)
        {
            OnlineLoginStrategy strategy;
            if (strategies.TryGetValue(onlineLoginType, out strategy))
            {
                return strategy;
            }

            var url = GetApiUrl(onlineLoginType);
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            strategy = new OnlineLoginStrategy(onlineLoginType, userName, password, url);
            strategies[onlineLoginType] = strategy;
            return strategy;
        }

        private string GetApiUrl(OnlineLoginType onlineLoginType)
        {
            if (onlineLoginType == OnlineLoginType.Custom)
            {
                return customUrl;
            }

            return ConfigurationManager.AppSettings["OnlineApiUrl." + onlineLoginType];
        }
    }
}
