using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using BusinessLogic.Enums;
using BusinessLogic.Login;
using ExpressApiClient.Models;
using LoopbackHttp;
using Newtonsoft.Json;
using weldeRel.Data;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// The express API as the tests need it, kept in memory on a loopback listener: sign-in,
    /// accounts, the node tree, profiles, node profiles and chunked uploads.
    /// </summary>
    public class ExpressStandIn : IDisposable
    {
        public readonly LoopbackServer Server;
        public readonly Dictionary<long, ExpressNode> Nodes = new Dictionary<long, ExpressNode>();
        public readonly Dictionary<long, ExpressProfile> Profiles = new Dictionary<long, ExpressProfile>();
        public readonly Dictionary<long, ExpressNodeProfile> NodeProfiles = new Dictionary<long, ExpressNodeProfile>();
        public readonly Dictionary<long, MemoryStream> Uploads = new Dictionary<long, MemoryStream>();
        public readonly List<ExpressAccount> Accounts = new List<ExpressAccount>();
        private long nextId = 1000;

        /// <summary>Answers before the in-memory API when it returns a reply (fault cases).</summary>
        public Func<RecordedRequest, Reply> Override;

        public ExpressStandIn()
        {
            Server = new LoopbackServer(Handle);
        }

        public string Url { get { return Server.BaseUrl; } }

        public ExpressNode AddNode(long id, string name, ExpressNodeType type, long parentId, long accountId)
        {
            var node = new ExpressNode { id = id.ToString(), name = name, systemType = type, parentID = parentId.ToString(), accountID = accountId };
            lock (Nodes) { Nodes[id] = node; }
            return node;
        }

        public ExpressNodeProfile SetNodeProfile(long nodeId, ExpressProfile profile, params string[] values)
        {
            var items = profile.profileItems.Select((p, i) => new ExpressProfileItem { id = p.id, name = p.name, value = i < values.Length ? values[i] : "", include = true }).ToList();
            var nodeProfile = new ExpressNodeProfile { nodeID = nodeId, profileID = profile.id, profileName = profile.name, profileItems = items };
            lock (Nodes) { NodeProfiles[nodeId] = nodeProfile; }
            return nodeProfile;
        }

        public List<ExpressNode> ChildrenOf(long id)
        {
            lock (Nodes) { return Nodes.Values.Where(n => n.parentID == id.ToString()).ToList(); }
        }

        private static Reply Json(object value, int status = 200)
        {
            return Reply.Json(JsonConvert.SerializeObject(value), status);
        }

        private static T Body<T>(RecordedRequest r)
        {
            return JsonConvert.DeserializeObject<T>(r.BodyText);
        }

        private Reply Handle(RecordedRequest r)
        {
            Reply reply = Override != null ? Override(r) : null;
            if (reply != null)
                return reply;
            lock (Nodes)
            {
                return Answer(r);
            }
        }

        private Reply Answer(RecordedRequest r)
        {
            string path = r.Path;
            if (path == "/Token")
            {
                var form = HttpUtility.ParseQueryString(r.BodyText);
                if (form["username"] == "mfa-user" && form["mfa_security_code"] == null)
                    return Reply.Json("{\"error\":\"MFA is required by the user\",\"error_description\":\"{\\\"errorType\\\":2,\\\"errorId\\\":1,\\\"message\\\":\\\"Security code sent\\\"}\"}", 400);
                return Reply.Json("{\"access_token\":\"T-" + form["username"] + "\",\"refresh_token\":\"R1\",\".expires\":\"2030-01-01T00:00:00Z\"}");
            }
            if (path == "/api/Authentication")
            {
                if (r.Method == "GET")
                    return Json(new ExpressAuthAccount { authAccounts = Accounts });
                return Json(Body<ExpressAccount>(r));
            }
            if (path == "/api/Node/Data")
                return Json(Nodes.Values.Where(n => n.systemType == ExpressNodeType.Account).ToList());
            if (path == "/api/Node/Children")
                return Json(ChildrenOf(long.Parse(r.Query["id"])));
            if (path.StartsWith("/api/Node/"))
            {
                ExpressNode node;
                return Nodes.TryGetValue(long.Parse(path.Substring("/api/Node/".Length)), out node) ? Json(node) : new Reply { Status = 404 };
            }
            if (path == "/api/Node" && r.Method == "POST")
            {
                var node = Body<ExpressNode>(r);
                node.id = (++nextId).ToString();
                Nodes[nextId] = node;
                return Json(node);
            }
            if (path == "/api/Profile")
            {
                if (r.Method == "GET" && r.Query["id"] == null)
                    return Json(Profiles.Values.ToList());
                if (r.Method == "GET")
                {
                    ExpressProfile profile;
                    return Profiles.TryGetValue(long.Parse(r.Query["id"]), out profile) ? Json(profile) : new Reply { Status = 404 };
                }
                var sent = Body<ExpressProfile>(r);
                if (r.Method == "POST")
                    sent.id = ++nextId;
                if (sent.profileItems == null)
                    sent.profileItems = new List<ExpressProfileItem>();
                Profiles[sent.id] = sent;
                return Json(sent);
            }
            if (path == "/api/ProfileItem")
            {
                if (r.Method == "GET")
                    return Json(Profiles.Values.SelectMany(p => p.profileItems).GroupBy(i => i.id).Select(g => g.First()).ToList());
                var item = Body<ExpressProfileItem>(r);
                item.id = ++nextId;
                return Json(item);
            }
            if (path == "/api/NodeProfileBatch/Get")
            {
                var ids = Body<List<long>>(r);
                return Json(ids.Where(NodeProfiles.ContainsKey).Select(id => NodeProfiles[id]).ToList());
            }
            if (path.StartsWith("/api/NodeProfile/Direct/"))
            {
                long id = long.Parse(path.Substring("/api/NodeProfile/Direct/".Length));
                ExpressNodeProfile nodeProfile;
                return Json(NodeProfiles.TryGetValue(id, out nodeProfile) ? nodeProfile : new ExpressNodeProfile { nodeID = id, profileItems = new List<ExpressProfileItem>() });
            }
            if (path == "/api/NodeProfile/Update")
            {
                var nodeProfile = Body<ExpressNodeProfile>(r);
                NodeProfiles[nodeProfile.nodeID] = nodeProfile;
                return Json(nodeProfile);
            }
            if (path == "/api/FileUpload" && r.Method == "POST")
            {
                var wanted = Body<List<ExpressUploadFileReq>>(r);
                return Json(wanted.Select(w => new ExpressUploadFileResp { nodeID = w.nodeID, uploadIdentifier = "up-" + w.nodeID, sizeInBytes = w.length }).ToList());
            }
            if (path == "/api/FileUpload" && r.Method == "PUT")
            {
                long id = long.Parse(r.Query["id"]);
                if (!Uploads.ContainsKey(id))
                    Uploads[id] = new MemoryStream();
                if (r.Query["complete"] == "False")
                {
                    Uploads[id].Position = long.Parse(r.Query["index"]);
                    Uploads[id].Write(r.Body, 0, r.Body.Length);
                }
                return Json(new List<ExpressUploadFileResp>());
            }
            return new Reply { Status = 404 };
        }

        /// <summary>
        /// Signs in the way ZonalOCR's express login does: token, account list, account choice.
        /// The client's error box is replaced by a recorder, as no one can close a box here.
        /// </summary>
        public LogInResult SignIn(string user, out List<OnlineAldenoUser> logins)
        {
            ExpressLoginManager.TokenInfo token;
            ExpressLoginManager.UtopiaError error;
            var connected = ExpressLoginManager.IsUserCanConnect(user, "pw", Url, null, false, out token, out error);
            if (connected != ConnectionResults.Connected)
                throw new InvalidOperationException("no token: " + connected);
            logins = ExpressLoginManager.GetAvailableLogins(token.AccessToken, Url);
            var result = ExpressLoginManager.Login(user, "pw", (int)logins.First().UserID, Url, token.AccessToken, token.RefreshToken);
            RecordErrors(ExpressApiClient.ExpressApiClient.GetInstance());
            return result;
        }

        public static readonly List<string> ShownErrors = new List<string>();

        private static void RecordErrors(ExpressApiClient.ExpressApiClient client)
        {
            var executor = typeof(ExpressApiClient.ExpressApiClient).GetField("requestExecutor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            executor.GetType().GetField("ShowError", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(executor, (Action<string, string>)((message, status) => { lock (ShownErrors) ShownErrors.Add(status + " " + message); }));
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>
    /// One express account "Acme" (node 1, account 501) with cabinet "Legal" (10), drawers
    /// "Invoices 2024" (20) and "Invoices 2025" (21), and profile "Invoice" (300) with the items
    /// Customer and Total; signed in once for all express tests.
    /// </summary>
    public class ExpressSession : IDisposable
    {
        public readonly ExpressStandIn Api = new ExpressStandIn();
        public readonly LogInResult SignInResult;
        public readonly List<OnlineAldenoUser> Logins;
        public readonly ExpressProfile Invoice;

        public ExpressSession()
        {
            Api.Accounts.Add(new ExpressAccount { accountID = 501, accountName = "Acme", roleID = 2, userID = 9 });
            Api.AddNode(1, "Acme", ExpressNodeType.Account, 0, 501);
            Api.AddNode(10, "Legal", ExpressNodeType.Cabinet, 1, 501).hasChildren = true;
            Api.AddNode(20, "Invoices 2024", ExpressNodeType.Drawer, 10, 501);
            Api.AddNode(21, "Invoices 2025", ExpressNodeType.Drawer, 10, 501);
            Invoice = new ExpressProfile
            {
                id = 300, accountID = 501, name = "Invoice",
                profileItems = new List<ExpressProfileItem>
                {
                    new ExpressProfileItem { id = 301, name = "Customer", include = true },
                    new ExpressProfileItem { id = 302, name = "Total", include = true }
                }
            };
            Api.Profiles[300] = Invoice;
            List<OnlineAldenoUser> logins;
            SignInResult = Api.SignIn("ann", out logins);
            Logins = logins;
        }

        public void Dispose()
        {
            Api.Dispose();
        }
    }
}
