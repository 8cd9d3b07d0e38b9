using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using aldenoShareFileApi.Classes;
using aldenoShareFileApi.Models.Items;
using Newtonsoft.Json.Linq;

namespace aldenoShareFileApi.Api
{
    /// <summary>
    /// Client of the ShareFile REST API (OData, bearer token).
    /// </summary>
    public partial class ShareFileApi
    {
        private readonly string baseAddress;

        public ShareFileApi()
        {
            baseAddress = ShareFileApiSettings.BaseAddress;
            if (!baseAddress.EndsWith("/"))
            {
                baseAddress += "/";
            }
        }

        /// <summary>
        /// Lists the child folders and files of each folder id given; with no ids, the children of
        /// the user's top folder.
        /// </summary>
        public List<ShareFileItemModel> GetFolders(AccessTokensModel token, string[] folderIds)
        {
            var items = new List<ShareFileItemModel>();
            if (folderIds == null || folderIds.Length == 0)
            {
                folderIds = new[] { "top" };
            }
            foreach (string folderId in folderIds)
            {
                string json = Get(token.AccessToken, String.Format("Items({0})/Children", folderId));
                JToken values = JObject.Parse(json)["value"];
                if (values != null)
                {
                    items.AddRange(values.ToObject<List<ShareFileItemModel>>());
                }
            }
            return items;
        }

        private string Get(string token, string path)
        {
            var request = (HttpWebRequest)WebRequest.Create(baseAddress + path);
            request.Method = "GET";
            request.Accept = "application/json";
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + token;
            using (var response = (HttpWebResponse)request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
