using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BusinessLogic.Cabinet;
using BusinessLogic.Drawer;
using BusinessLogic.Enums;
using BusinessLogic.Login;
using gardeNix;
using gardeNix.Models;
using LoopbackHttp;
using Newtonsoft.Json;
using weldeRel.Commands;
using LogInResult = weldeRel.Data.LogInResult;
using Xunit;

namespace BusinessLogic.Tests
{
    /// <summary>
    /// The online partner API in memory: sign-in, cabinets and their children, object creation
    /// and permissions. Every call is a POST; the ids travel in headers.
    /// </summary>
    public class OnlineStandIn : IDisposable
    {
        public readonly LoopbackServer Server;
        public readonly List<AldenoObject> Objects = new List<AldenoObject>();
        public readonly List<AldenoUserPermission> Applied = new List<AldenoUserPermission>();
        private long nextId = 100;

        public OnlineStandIn()
        {
            Server = new LoopbackServer(Handle);
            Add(1, "Legal", AldenoObjectType.Cabinet, -1);
            Add(2, "Invoices", AldenoObjectType.Drawer, 1);
            Add(3, "Contracts", AldenoObjectType.Drawer, 1);
        }

        public string Url { get { return Server.BaseUrl; } }

        private void Add(long id, string name, AldenoObjectType type, long parent)
        {
            Objects.Add(new AldenoObject { AldenoObjectId = id, Name = name, TypeEnum = type, ParentAldenoObjectId = parent, CreatedByUser = new AldenoUser { AldenoUserId = 7 } });
        }

        private static Reply Json(object value)
        {
            return Reply.Json(JsonConvert.SerializeObject(value));
        }

        private Reply Handle(RecordedRequest r)
        {
            lock (Objects)
            {
                switch (r.Path)
                {
                    case "/AldenoPartner/GenerateUserAuthTokenByUserId":
                        if (r.Headers["AldenoUserPassword"] == "unlicensed")
                            return Reply.Json("\"User feature not enabled for product\"", 403);
                        if (r.Headers["AldenoUserPassword"] == "mfa")
                            return Reply.Json("\"The Security Code was sent to your Email\"", 401);
                        return Reply.Json("\"tok-7\"");
                    case "/AldenoPartner/GetAvailableLogins":
                        return Json(new[] { new AldenoAccount { AccountHolder = "Acme", AldenoUserId = 7, UserName = "ann", Role = AldenoUserRoleType.Admin } });
                    case "/AldenoUser/GetByAuthToken":
                        return Json(new AldenoUser { AldenoUserId = 7, Role = AldenoUserRoleType.Admin });
                    case "/AldenoObject/GetCabinets":
                        return Json(Objects.Where(o => o.TypeEnum == AldenoObjectType.Cabinet).ToList());
                    case "/AldenoObject/GetChildren":
                        long parent = long.Parse(r.Headers["AldenoObjectId"]);
                        int flag = int.Parse(r.Headers["AldenoObjectTypeFlag"]);
                        return Json(Objects.Where(o => o.ParentAldenoObjectId == parent && ((int)o.TypeEnum & flag) != 0).ToList());
                    case "/AldenoObject/Create":
                        var created = JsonConvert.DeserializeObject<AldenoObject>(r.BodyText);
                        created.AldenoObjectId = ++nextId;
                        Objects.Add(created);
                        return Json(created);
                    case "/AldenoObject/GetAldenoObjectPermissions":
                        return Json(r.Headers["AldenoObjectId"] == "1"
                            ? new[] { new AldenoUserPermission { AldenoUserId = 7, AldenoObjectId = 1, PermissionType = AldenoPermissionType.Admin } }
                            : new AldenoUserPermission[0]);
                    case "/AldenoUser/ApplyPermission":
                        var permission = JsonConvert.DeserializeObject<AldenoUserPermission>(r.BodyText);
                        Applied.Add(permission);
                        return Json(permission);
                }
                return new Reply { Status = 404 };
            }
        }

        public void Dispose()
        {
            Server.Dispose();
        }
    }

    /// <summary>Signs the process-wide online client in once.</summary>
    public class OnlineSession : IDisposable
    {
        public readonly OnlineStandIn Api = new OnlineStandIn();
        public readonly List<OnlineAldenoUser> Logins;
        public readonly LogInResult SignInResult;

        public OnlineSession()
        {
            Logins = OnlineLoginManager.GetAvailableLogins("ann", "pw", Api.Url);
            SignInResult = OnlineLoginManager.Login(Logins.Single().UserID, "pw", Api.Url, "123456", null);
        }

        public void Dispose()
        {
            Api.Dispose();
        }
    }

    public class OnlineTests : IClassFixture<OnlineSession>
    {
        private readonly OnlineSession session;

        public OnlineTests(OnlineSession session)
        {
            this.session = session;
        }

        [Fact]
        public void SignIn_WithTheChosenLogin()
        {
            var login = session.Logins.Single();
            Assert.Equal(new object[] { "Acme", 7L, UserRole.Admin }, new object[] { login.Name, login.UserID, login.Role });
            Assert.Equal(LogInResultStatus.OK, session.SignInResult.Result);
            Assert.Equal(7, session.SignInResult.UserID);
            Assert.True(new OnlineLoginManager().UserCanAdminProfiles());
        }

        [Fact]
        public void ListsCabinetsAndDrawers_AndCreatesAMissingDrawer()
        {
            var cabinet = Assert.Single(new CabinetAccessorManager(LoginMode.AldenoOnline).GetAvailableCabinets());
            var drawers = new DrawerAccessorManager(LoginMode.AldenoOnline);
            Assert.Equal(new[] { "Contracts", "Invoices" }, drawers.GetDrawersByCabinetId(cabinet.CabinetID).Select(d => d.DisplayName).OrderBy(n => n));

            var created = drawers.GetByName(cabinet.CabinetID, "Receipts", true, "Receipts", false, null, null);

            var made = session.Api.Objects.Single(o => o.AldenoObjectId == created.DocID);
            Assert.Equal(new object[] { "Receipts", AldenoObjectType.Drawer, 1L }, new object[] { made.Name, made.TypeEnum, made.ParentAldenoObjectId });
            // The cabinet's permissions are copied onto the new drawer.
            var copied = Assert.Single(session.Api.Applied);
            Assert.Equal(new object[] { created.DocID, AldenoPermissionType.Admin }, new object[] { copied.AldenoObjectId, copied.PermissionType });
        }

        [Fact]
        public void StoreAsNewVersion_DoesNotReuseAFileOfTheSameNameWithAnotherExtension()
        {
            lock (session.Api.Objects)
            {
                session.Api.Objects.Add(new AldenoObject { AldenoObjectId = 50, Name = "Report", Extension = "docx", TypeEnum = AldenoObjectType.File, ParentAldenoObjectId = 3 });
            }
            var creator = new BusinessLogic.File.OnlineFileNodeCreator(OnlineApiClient.GetInstance());

            var pdf = creator.GetOrCreateAldenoObject(new weldeRel.Data.AldenoFile { DisplayName = "Report.pdf", ParentID = 3 }, true);
            var readme = creator.GetOrCreateAldenoObject(new weldeRel.Data.AldenoFile { DisplayName = "README", ParentID = 3 }, true);

            Assert.NotEqual(50, pdf.AldenoObjectId);
            Assert.Equal(new object[] { "Report", "pdf" }, new object[] { pdf.Name, pdf.Extension });
            Assert.Equal(new object[] { "README", "" }, new object[] { readme.Name, readme.Extension });
        }
    }

    /// <summary>
    /// Refused sign-ins need the process-wide client unset, as a signed-in client is reused.
    /// </summary>
    public class OnlineSignInFaultTests : IDisposable
    {
        private static readonly FieldInfo Instance = typeof(OnlineApiClient).GetField("onlineApiClient", BindingFlags.NonPublic | BindingFlags.Static);
        private readonly object signedIn = Instance.GetValue(null);
        private readonly OnlineStandIn api = new OnlineStandIn();

        public OnlineSignInFaultTests()
        {
            Instance.SetValue(null, null);
        }

        public void Dispose()
        {
            Instance.SetValue(null, signedIn);
            api.Dispose();
        }

        [Fact]
        public void SigningOutAndInAgain_GivesAWorkingClient()
        {
            OnlineLoginManager.Login(7, "pw", api.Url, null, null);
            OnlineLoginManager.Logout();

            Assert.Equal(LogInResultStatus.OK, OnlineLoginManager.Login(7, "pw", api.Url, null, null).Result);
            Assert.True(new OnlineLoginManager().UserCanAdminProfiles());
        }

        [Fact]
        public void FeatureNotEnabled_IsNoLicence()
        {
            Assert.Equal(LogInResultStatus.NoLicenseAssigned, OnlineLoginManager.Login(7, "unlicensed", api.Url, null, null).Result);
        }

        [Fact]
        public void SecurityCodeSentByEmail_IsMfaRequiredByEmail()
        {
            var check = OnlineLoginManager.IsUserCanConnect(7, "mfa", api.Url, null, null);

            Assert.Equal(ConnectionResults.MfaRequired, check.ConnectionResults);
            Assert.Equal(EfcoMfaType.EmailAuthentication, check.MfaType);
        }
    }
}
