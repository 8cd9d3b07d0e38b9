using System;
using System.Collections.Generic;
using System.IO;
using weldeRel.Classes.Util;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.Ext;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// Exporting the profile data of a cabinet's drawers, folders and files to CSV, read from the
    /// server through ServerTasksClient.
    /// </summary>
    public class ExportProfileDataTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "ProductServer.Tests." + Guid.NewGuid().ToString("N"));

        public ExportProfileDataTests()
        {
            Directory.CreateDirectory(_directory);
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_directory, true);
        }

        private static AldenoProfile WithValues(AldenoProfile definition, params string[] values)
        {
            var profile = definition.Clone();
            for (int i = 0; i < values.Length; i++)
            {
                profile.Attributes[i].Value = values[i];
            }
            return profile;
        }

        [Fact]
        public void TheProfileValuesOfDrawersFoldersAndFilesGoToOneCsvFile()
        {
            _server.MakeMostRecentServer();
            var cabinet = _server.Store.AddCabinet("Accounts");
            var invoice = _server.Store.SaveProfile(new AldenoProfile
            {
                DisplayName = "Invoice",
                Attributes = new List<AldenoAttribute>
                {
                    new AldenoAttribute { DisplayName = "Vendor" },
                    new AldenoAttribute { DisplayName = "Amount", Type = AldenoAttributeType.Number },
                }
            });

            using (var client = _server.Client())
            {
                var acme = client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = cabinet.CabinetID, DisplayName = "Acme", ProfileID = invoice.ProfileID, Profile = WithValues(invoice, "Acme Ltd", "12.5") });
                // A drawer whose profile holds no value gives no row.
                client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = cabinet.CabinetID, DisplayName = "Blank", ProfileID = invoice.ProfileID, Profile = WithValues(invoice) });
                var folder = client.DocSaveDirectoryToDB(new AldenoDirectory { CabinetID = cabinet.CabinetID, ParentID = acme.DocID, DisplayName = "2024", ProfileID = invoice.ProfileID, Profile = WithValues(invoice, "Beta, Inc") });
                client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = cabinet.CabinetID, ParentID = folder.DocID, DisplayName = "scan.pdf", ProfileID = invoice.ProfileID, Profile = WithValues(invoice, "Gamma", "3") },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 1, 2, 3 })
                });
            }

            var errors = ExportProfileDataToCsv.ExportProfileData(_directory, "ignored", new List<AldenoCabinet> { cabinet }, true, true, true);

            Assert.Empty(errors);
            var csv = File.ReadAllText(Path.Combine(_directory, DateTime.Now.ToShortDateString().Replace('/', '-') + " Exported Profile Data.csv"));
            Assert.Equal(string.Join(Environment.NewLine, ",Vendor,Amount", "Acme,Acme Ltd,12.5", "2024,\"Beta, Inc\",", "scan.pdf,Gamma,3", "", ""), csv);
        }

        [Fact]
        public void NothingSelectedExportsNothing()
        {
            var cabinet = _server.Store.AddCabinet("Accounts");

            var errors = ExportProfileDataToCsv.ExportProfileData(_directory, "ignored", new List<AldenoCabinet> { cabinet }, false, false, false);

            Assert.Single(errors);
            Assert.Empty(Directory.GetFiles(_directory));
        }
    }
}
