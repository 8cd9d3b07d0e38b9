/*
 * Buffers usage events in memory and posts them as one JSON array once enough have built up.
 * Report stamps each event with the ids last given to SetUser, adds it to the shared cache and
 * checks the limit. Only the caller that flips uploadPending from 0 to 1 starts an asynchronous
 * POST of a snapshot. The flag is reset when that upload ends or fails to start, and the cache is
 * cleared only on a successful upload, so a failed batch stays queued for the next attempt.
 */
using System;
using Newtonsoft.Json;
using System.Net;
using System.Threading;

namespace weldeRel
{
    public static class AppUsageTracker
    {
        #region Variables
        private const string REPORT_USAGE_URL = "http://hub.example/Api/ApiUsageTracker";
        private const string HEADER_CONTENT_TYPE = "application/json";
        private const string APPLICATION_NAME = "sybeLixDesktop";
        /// <summary>
        /// Count at which Report tries an upload: with 5, the fifth queued event starts the first
        /// send.
        /// </summary>
        private const int CACHE_ITEM_LIMIT = 5; 

        private static ConcurrentList<AppUsageItem> cache = new ConcurrentList<AppUsageItem>();
        /// <summary>
        /// Until SetUser runs, every event carries "0" for both ids.
        /// </summary>
        private static string AccountID = 0.ToString();
        private static string UserID = 0.ToString();
        /// <summary>
        /// 0 while idle and 1 while an upload is in flight; it is changed only through Interlocked.
        /// </summary>
        private static int uploadPending = 0;

        [JsonObject]
        public class AppUsageItem
        {
            [JsonProperty]
            public string AccountId { get; set; }
            [JsonProperty]
            public string UserId { get; set; }
            [JsonProperty]
            public DateTime occurredOn { get; set; }
            [JsonProperty]
            public string Application { get; set; }
            [JsonProperty]
            public string EventItem { get; set; }
            [JsonProperty]
            public string MetaItem { get; set; }

            /// <summary>
            /// Each item gets the fixed application name and a UTC timestamp taken when Report
            /// builds it.
            /// </summary>
            public AppUsageItem()
            {
                this.Application = APPLICATION_NAME;
                this.occurredOn = DateTime.UtcNow;
            }
        }        
        #endregion


        public static void SetUser(string accountID, Int64 userID)
        {
            AccountID = accountID;
            UserID = userID.ToString();
        }

        public static void Report(string eventItem, string metaItem = "")
        {
            AppUsageItem item = new AppUsageItem { AccountId = AccountID, UserId = UserID, EventItem = eventItem, MetaItem = metaItem };
            cache.Add(item);

            CheckCacheLimits();
        }

        private static void CheckCacheLimits()
        {
            // Only the thread whose CompareExchange swaps 0 to 1 sends; other callers return while
            // the flag is 1, and their items stay cached.
            if (cache.Count >= CACHE_ITEM_LIMIT && Interlocked.CompareExchange(ref uploadPending, 1, 0) == 0) SendData();
        }

        private static void SendData()
        {
            try
            {
                WebClient webClient = new WebClient();
                webClient.Headers[HttpRequestHeader.ContentType] = HEADER_CONTENT_TYPE;
                // A snapshot is serialized so the shared list is not read while the upload runs.
                string serializedObject = JsonConvert.SerializeObject(cache.GetListCopy());
                // Any error keeps the cache, but the flag is always reset so a later Report can
                // retry.
                webClient.UploadStringCompleted += (sender, e) => { if (e.Error == null) cache.Clear(); Interlocked.Exchange(ref uploadPending, 0); };
                webClient.UploadStringAsync(new Uri(REPORT_USAGE_URL), "POST", serializedObject);
            }
            catch (Exception) { Interlocked.Exchange(ref uploadPending, 0); return; }
        }

    }
}
