using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using weldeRel.Settings;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// What an administrator does in the client against the server: cabinets with their rights,
    /// deleted cabinets, users and groups, sessions; the rights a user then has; and the user's
    /// own password and settings.
    /// </summary>
    public class AdminJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();

        public AdminJobTests()
        {
            _server.MakeMostRecentServer();
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        [Fact]
        public void ACabinetIsCreatedWithItsRightsAsTheCabinetEditorDoes()
        {
            using (var client = _server.Client())
            {
                // The editor shows where a cabinet without a path goes; here nowhere on disk.
                Assert.Empty(client.CabinetGetPathWhenEmpty());
            }
            var model = new AldenoCabinetModel(new AldenoCabinet { Name = "Legal" });
            model.Permissions = new List<AldenoDocPermissionsModel>
            {
                new AldenoCabinetPermissionsModel(new AldenoCabinetPermissions { UserID = AldenoUser.Current.UserID, UserCanOpen = true, UserCanEditCabinet = true })
            };
            model.SaveToServer();
            Assert.True(model.CabID > 0);

            model.RefreshEffectivePermissions();
            Assert.True(model.EffectivePermissions.UserCanEditCabinet);
            model.LoadPermissions();
            Assert.Equal("root", model.Permissions.Single().User.Name);
            using (var client = _server.Client())
            {
                Assert.Equal(new[] { "Legal" }, client.CabinetGetList(true, GetCabinetsOption.NonDeleted).Select(c => c.Name));
                // A folder's rights editor offers the users with rights on its cabinet.
                Assert.Equal(new[] { "root" }, client.UserGetListForCabinet(model.CabID).Select(u => u.Name));
            }
        }

        [Fact]
        public void RootMayDoEverythingWithoutRightsOfHisOwn()
        {
            // The client saves no rights for root on his new cabinet (ApplyPermissionsNewCabinet).
            Assert.True(AldenoUser.Current.EffectivePermissions.CanAdminServer);
            Assert.True(AldenoUser.Current.EffectivePermissions.CanAdminCabinets);
            var cabinet = new AldenoCabinetModel(new AldenoCabinet { Name = "Legal" });
            cabinet.SaveToServer();
            cabinet.AldenoDrawerCreate(new AldenoDrawer { DisplayName = "Acme" });

            cabinet.RefreshEffectivePermissions();
            Assert.True(cabinet.EffectivePermissions.UserCanEditCabinet);
            Assert.True(cabinet.Drawers.Single().Permissions.UserCanAdmin);
        }

        [Fact]
        public void AClerkHasTheRightsGivenHimAndHisGroupOnOneDrawerAndNoneElsewhere()
        {
            var clerks = new AldenoUserModel(new AldenoUser { Name = "Clerks", IsGroup = true });
            clerks.SaveToServer();
            var bob = new AldenoUserModel(new AldenoUser { Name = "bob", PasswordHash = PasswordHasher.ComputePasswordHash("pw"), Groups = new List<AldenoUser> { clerks.User } });
            bob.SaveToServer();
            var carol = new AldenoUserModel(new AldenoUser { Name = "carol", PasswordHash = PasswordHasher.ComputePasswordHash("pw") });
            carol.SaveToServer();
            var cabinet = new AldenoCabinetModel(new AldenoCabinet { Name = "Legal" });
            cabinet.Permissions = new List<AldenoDocPermissionsModel> { new AldenoCabinetPermissionsModel(new AldenoCabinetPermissions { UserID = bob.UserID, UserCanViewCabinet = true }) };
            cabinet.SaveToServer();
            cabinet.AldenoDrawerCreate(new AldenoDrawer { DisplayName = "Acme" });
            cabinet.AldenoDrawerCreate(new AldenoDrawer { DisplayName = "Zenith" });
            // As the drawer's rights editor saves: bob may open it, his group may edit it, and everyone
            // with access to the cabinet (UserID 0, the row under the cabinet's name) may delete it.
            var acme = cabinet.Drawers.First().Drawer;
            acme.Permissions = new List<AldenoDocPermissionsModel>
            {
                new AldenoDocPermissionsModel(new AldenoDocPermissions { UserID = bob.UserID, UserCanView = true, UserCanOpen = true }),
                new AldenoDocPermissionsModel(new AldenoDocPermissions { UserID = clerks.UserID, UserCanEdit = true }),
                new AldenoDocPermissionsModel(new AldenoDocPermissions { UserID = 0, UserCanDelete = true })
            };
            acme.SavePermissions();

            _server.SignIn("bob", "pw");
            Assert.False(AldenoUser.Current.EffectivePermissions.CanAdminServer);
            Assert.False(AldenoUser.Current.EffectivePermissions.CanAdminCabinets);
            using (var client = _server.Client())
            {
                var seen = new AldenoCabinetModel(client.CabinetGetList(true, GetCabinetsOption.AccessibleOnly).Single());
                Assert.True(seen.EffectivePermissions.UserCanViewCabinet);
                Assert.False(seen.EffectivePermissions.UserCanEditCabinet);
                Assert.Equal(new[] { true, false }, seen.Drawers.Select(d => d.Permissions.UserCanOpen));
                Assert.Equal(new[] { true, false }, seen.Drawers.Select(d => d.Permissions.UserCanEdit));
                Assert.Equal(new[] { true, false }, seen.Drawers.Select(d => d.Permissions.UserCanDelete));
                Assert.False(seen.Drawers.First().Permissions.UserCanAdmin);
            }

            // carol has no access to the cabinet, so the cabinet-wide entry gives her nothing.
            _server.SignIn("carol", "pw");
            using (var client = _server.Client())
            {
                var seen = new AldenoCabinetModel(client.CabinetGetList(true, GetCabinetsOption.AccessibleOnly).Single());
                Assert.Equal(new[] { false, false }, seen.Drawers.Select(d => d.Permissions.UserCanDelete));
            }
        }

        [Fact]
        public void ADeletedCabinetIsListedAmongTheDeletedRestoredAndPurged()
        {
            var cabinet = new AldenoCabinetModel(_server.Store.AddCabinet("Archive"));
            cabinet.Delete();
            using (var client = _server.Client())
            {
                Assert.Empty(client.CabinetGetList(true, GetCabinetsOption.NonDeleted));
                Assert.Equal(new[] { "Archive" }, client.CabinetGetDeleted().Select(c => c.Name));

                Assert.True(client.CabinetBatchRestore(new List<long> { cabinet.CabID }));
                Assert.Equal(new[] { "Archive" }, client.CabinetGetList(true, GetCabinetsOption.NonDeleted).Select(c => c.Name));

                cabinet.Delete();
                Assert.True(client.CabinetBatchPurge(new List<long> { cabinet.CabID }));
                Assert.Empty(client.CabinetGetDeleted());
                Assert.Empty(client.CabinetGetList(true, GetCabinetsOption.All));
            }
        }

        [Fact]
        public void AUserIsCreatedInAGroupSignsInAndIsDeleted()
        {
            var group = new AldenoUserModel(new AldenoUser { Name = "Accounting", IsGroup = true });
            group.SaveToServer();
            var user = new AldenoUserModel(new AldenoUser { Name = "alice", PasswordHash = PasswordHasher.ComputePasswordHash("pw"), Groups = new List<AldenoUser> { group.User } });
            user.SaveToServer();
            Assert.True(user.UserID > 0);

            using (var client = _server.Client())
            {
                Assert.Equal(new[] { "Accounting", "alice" }, client.UserGetList(GetUserOptions.Both, false).Select(u => u.Name).Where(n => n != "root" && n != "Administrators"));
                Assert.Equal(new[] { "alice" }, client.UserGetGroupsUsers(group.UserID).Select(u => u.Name));
                Assert.Equal(new[] { "Accounting" }, client.UserGetUsersGroups(user.UserID).Select(u => u.Name));
            }
            Assert.False(new AldenoUserModel(AldenoUser.Current).DeleteUser());
            Assert.True(user.DeleteUser());
            Assert.Equal(LogInResultStatus.InvalidUserName, _server.SignIn("alice", "pw").Result);
        }

        [Fact]
        public void TheUserChangesThePasswordGivingTheOldOne()
        {
            using (var client = _server.Client())
            {
                var fault = Assert.Throws<FaultException<AldenoServerError>>(() => client.UserChangePassword(PasswordHasher.ComputePasswordHash("wrong"), PasswordHasher.ComputePasswordHash("new")));
                Assert.Equal(AldenoServerError.ErrorCode.OldPasswordInvalid, fault.Detail.Error);
                Assert.True(client.UserChangePassword(AldenoUser.Current.PasswordHash, PasswordHasher.ComputePasswordHash("new")));
            }
            Assert.Equal(LogInResultStatus.InvalidPassword, _server.SignIn("root", TestServer.RootPassword).Result);
            Assert.Equal(LogInResultStatus.OK, _server.SignIn("root", "new").Result);
        }

        [Fact]
        public void SessionsAreListedAndOneIsEnded()
        {
            using (var client = _server.Client())
            {
                client.UserLogIn("root", PasswordHasher.ComputePasswordHash(TestServer.RootPassword), false, false, "ZonalOCR");
                var sessions = client.UserGetUserSessions();
                Assert.Equal(new[] { TestServer.ApplicationName, "ZonalOCR" }, sessions.Select(s => s.Application));
                Assert.All(sessions, s => Assert.Equal("root", s.Name));

                client.UserTerminateSessions(sessions.Where(s => s.Application == "ZonalOCR").ToList());
                Assert.Equal(new[] { TestServer.ApplicationName }, client.UserGetUserSessions().Select(s => s.Application));
            }
        }

        [Fact]
        public void TheUsersSettingsAreSavedAndReadBackAtSignIn()
        {
            UserSettings.Instance.LastStoredInDrawer = "Invoices";
            UserSettings.Instance.SaveSettingsToServer();
            UserSettings.Instance.LastStoredInDrawer = "elsewhere";

            new UserModel().GetUserSettingsForSystem();

            Assert.Equal("Invoices", UserSettings.Instance.LastStoredInDrawer);
        }

        [Fact]
        public void TheUsersPropertiesAreSaved()
        {
            using (var client = _server.Client())
            {
                client.UserSaveProperties(AldenoUser.Current.UserID, "<Properties><ShareFileUser>a</ShareFileUser></Properties>");
                Assert.Equal("<Properties><ShareFileUser>a</ShareFileUser></Properties>", client.UserGet(AldenoUser.Current.UserID).PropertiesXml);
            }
        }
    }
}
