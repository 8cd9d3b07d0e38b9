using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// The profile editor (attributes saved and deleted, profiles deleted) and the items' profile
    /// values (edited, listed for drawers, read for a workflow's sort, a recognition's fields).
    /// </summary>
    public class ProfileJobTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly AldenoCabinet _cabinet;
        private readonly AldenoProfile _invoice;

        public ProfileJobTests()
        {
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            _invoice = _server.Store.SaveProfile(new AldenoProfile
            {
                DisplayName = "Invoice",
                Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Vendor" }, new AldenoAttribute { DisplayName = "Total", Type = AldenoAttributeType.Number } }
            });
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private AldenoDrawer SaveDrawer(string name, params string[] values)
        {
            AldenoProfile profile = null;
            if (values.Length > 0)
            {
                profile = ProductServerStore.Copy(_invoice);
                for (int i = 0; i < values.Length; i++)
                    profile.Attributes[i].Value = values[i];
            }
            using (var client = _server.Client())
            {
                return client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = _cabinet.CabinetID, DisplayName = name, ProfileID = profile?.ProfileID ?? -1, Profile = profile });
            }
        }

        [Fact]
        public void AnAttributeSavedInTheEditorIsListedAndAddedToTheProfile()
        {
            // As UserControlEditProfile.SaveAttribute: save, reload the list, add the saved one.
            var profile = new AldenoProfileModel(ProductServerStore.Copy(_invoice));
            AldenoAttribute[] listed;
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var saved = client.DocSaveAttribute(new AldenoAttributeModel { DisplayName = "Due", Type = AldenoAttributeType.Date }.Attribute);
                listed = client.DocGetAllAttributes();
                profile.AddAttribute(new AldenoAttributeModel(listed.Single(a => a.AttributeID == saved.AttributeID)));
            }
            Assert.True(profile.SaveToServer());

            Assert.Equal(new[] { "Due", "Total", "Vendor" }, listed.Select(a => a.DisplayName));
            Assert.Equal(new[] { "Vendor", "Total", "Due" }, _server.Store.Profiles[_invoice.ProfileID].Attributes.Select(a => a.DisplayName));
        }

        [Fact]
        public void ADeletedAttributeLeavesTheListAndTheProfile()
        {
            Assert.True(new AldenoAttributeModel(_invoice.Attributes[0]).Delete());

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Equal(new[] { "Total" }, client.DocGetAllAttributes().Select(a => a.DisplayName));
                Assert.Equal(new[] { "Total" }, client.GetProfile(_invoice.ProfileID).Attributes.Select(a => a.DisplayName));
            }
        }

        [Fact]
        public void AProfileInUseIsCountedThenDeletedAndItsDrawerIsLeftWithoutIt()
        {
            // As the main window's DeleteSelectedProfiles.
            var drawer = SaveDrawer("Acme", "Acme Ltd");
            var profile = new AldenoProfileModel(ProductServerStore.Copy(_invoice));

            Assert.Equal(1, profile.GetItemsWithProfileCount());
            Assert.True(profile.DeleteProfile());

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Null(client.GetProfile(_invoice.ProfileID));
                Assert.Empty(client.DocGetProfileData(drawer.DocID, -1).Attributes);
            }
        }

        [Fact]
        public void EditedProfileValuesOfADrawerAreStoredAndReadBack()
        {
            // As UserControlEditDocProfile: a profile chosen for the drawer, its values edited.
            var model = new AldenoDrawerModel(SaveDrawer("Acme"));
            model.Profile = ProductServerStore.Copy(_invoice);
            model.LoadProfileData(true);
            model.Attributes[0].Value = "Acme Ltd";
            model.Attributes[1].Value = "12.5";
            model.SaveProfileData();

            AldenoDrawerModel again;
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                again = new AldenoDrawerModel((AldenoDrawer)client.DocGetAldenoDoc(model.DocID));
            }
            again.LoadProfileData(true);

            Assert.Equal(_invoice.ProfileID, again.Profile.ProfileID);
            Assert.Equal(new[] { "Acme Ltd", "12.5" }, again.Attributes.Select(a => a.Value));
        }

        [Fact]
        public void TheDrawersProfileDataListHoldsTheDrawersThatHaveAProfile()
        {
            // As the guest-user and account-mapping pages: one call for all drawers, matched by DocID.
            var acme = SaveDrawer("Acme", "Acme Ltd", "7");
            var blank = SaveDrawer("Blank");

            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var profiles = client.DocGetProfileDataList(new List<long> { acme.DocID, blank.DocID });

                Assert.Equal(new[] { acme.DocID }, profiles.Select(p => p.DocID));
                Assert.Equal(new[] { "Acme Ltd", "7" }, profiles[0].Attributes.Select(a => a.Value));
            }
        }

        [Fact]
        public void AWorkflowSortsByTheValueOfItsFirstFile()
        {
            // As UserControlAdvancedWorkflowArea.PopulateAttributeValueForWorkflowInstances.
            var drawer = SaveDrawer("Acme");
            var profile = ProductServerStore.Copy(_invoice);
            profile.Attributes[1].Value = "42";
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                var file = client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = _cabinet.CabinetID, ParentID = drawer.DocID, DisplayName = "scan.txt", ProfileID = profile.ProfileID, Profile = profile },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65 })
                }).File;

                var attribute = client.DocGetAttributeByDocID(_invoice.Attributes[1].AttributeID, file.DocID);

                Assert.Equal("42", attribute.Value);
                Assert.Equal(AldenoAttributeType.Number, attribute.Type);
            }
        }

        [Fact]
        public void ARecognitionOffersTheAttributesOfTheChosenProfile()
        {
            // As UserControlEditRecognition.GetAttributes.
            using (var client = ServerTaskClientExt.GetServerTaskClient())
            {
                Assert.Equal(new[] { "Vendor", "Total" }, client.GetProfileAttributesByID(_invoice.ProfileID).Select(a => a.DisplayName));
            }
        }
    }
}
