using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using weldeRel.Classes.Util;
using weldeRel.Cryptography;
using weldeRel.Data;
using weldeRel.Data.Profiling;
using weldeRel.GUI;
using Xunit;

namespace ProductServer.Tests
{
    /// <summary>
    /// Exporting a drawer to a folder on disk, importing a folder tree into a cabinet, and
    /// importing drawers from a CSV file, against the server.
    /// </summary>
    public class ImportExportTests : IDisposable
    {
        private readonly TestServer _server = new TestServer();
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "ProductServer.Tests." + Guid.NewGuid().ToString("N"));
        private readonly AldenoCabinet _cabinet;
        private readonly AldenoProfile _invoice;

        public ImportExportTests()
        {
            Directory.CreateDirectory(_directory);
            _server.MakeMostRecentServer();
            _cabinet = _server.Store.AddCabinet("Accounts");
            _invoice = _server.Store.SaveProfile(new AldenoProfile
            {
                DisplayName = "Invoice",
                Attributes = new List<AldenoAttribute> { new AldenoAttribute { DisplayName = "Vendor" }, new AldenoAttribute { DisplayName = "City" } }
            });
            _server.SignInAsRoot();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_directory, true);
        }

        private AldenoProfile Invoice(string vendor, string city)
        {
            var profile = _invoice.Clone();
            profile.Attributes[0].Value = vendor;
            profile.Attributes[1].Value = city;
            return profile;
        }

        private AldenoDrawer SaveDrawer(string name, AldenoProfile profile)
        {
            using (var client = _server.Client())
            {
                return client.DocSaveDrawerToDB(new AldenoDrawer { CabinetID = _cabinet.CabinetID, DisplayName = name, ProfileID = profile.ProfileID, Profile = profile });
            }
        }

        private List<string> Values(long docID)
        {
            using (var client = _server.Client())
            {
                return client.DocGetProfileData(docID, -1).Attributes.ConvertAll(a => a.Value);
            }
        }

        private AldenoDirectoriesAndFiles Children(long docID)
        {
            using (var client = _server.Client())
            {
                return client.DocGetChildrenByParent(docID, true);
            }
        }

        private List<AldenoDrawer> Drawers()
        {
            using (var client = _server.Client())
            {
                return client.DocGetAllDrawersByCabinet(_cabinet.CabinetID, string.Empty, false);
            }
        }

        [Fact]
        public void ADrawerIsExportedWithItsMetadataAndAnExistingFileIsKept()
        {
            var drawer = SaveDrawer("Acme", Invoice("Acme Ltd", "Paris"));
            using (var client = _server.Client())
            {
                var folder = client.DocSaveDirectoryToDB(new AldenoDirectory { CabinetID = _cabinet.CabinetID, ParentID = drawer.DocID, DisplayName = "2024" });
                client.DocStoreFile(new AldenoFileStream
                {
                    File = new AldenoFile { CabinetID = _cabinet.CabinetID, ParentID = folder.DocID, DisplayName = "scan.txt", ProfileID = _invoice.ProfileID, Profile = Invoice("Beta", "") },
                    UserID = AldenoUser.Current.UserID,
                    Stream = new MemoryStream(new byte[] { 65, 66, 67 })
                });
            }

            var first = AldenoImportExport.ExportToWindows(_server.Port, _directory, new List<AldenoDoc> { drawer }, true, false);
            var second = AldenoImportExport.ExportToWindows(_server.Port, _directory, new List<AldenoDoc> { drawer }, true, false);

            Assert.Empty(first);
            Assert.Empty(second);
            Assert.Equal("ABC", File.ReadAllText(Path.Combine(_directory, "Acme", "2024", "scan.txt")));
            // Exported again without overwriting, the file on disk is kept and the new copy is versioned.
            Assert.Equal("ABC", File.ReadAllText(Path.Combine(_directory, "Acme", "2024", "scan_v1.txt")));
            var drawerMeta = XDocument.Load(Path.Combine(_directory, "Acme", "Acme.xml")).Root.Element("Profile");
            Assert.Equal(_invoice.ProfileID.ToString(), drawerMeta.Element("ID").Value);
            Assert.Equal(new[] { "Acme Ltd", "Paris" }, drawerMeta.Element("Attributes").Elements("Attribute").Select(a => a.Element("Value").Value));
            // Attributes without a value are left out of the metadata.
            var fileMeta = XDocument.Load(Path.Combine(_directory, "Acme", "2024", "scan.txt.xml")).Root.Element("Profile");
            Assert.Equal(new[] { "Beta" }, fileMeta.Element("Attributes").Elements("Attribute").Select(a => a.Element("Value").Value));
        }

        [Fact]
        public void AFolderTreeIsImportedAsDrawersFoldersAndFilesWithTheirMetadata()
        {
            SaveDrawer("Receipts", Invoice("", ""));
            // Each stored file carries a FileMoveHash, a hash of its path that may hold characters XML
            // forbids; Mono's net.tcp never delivers such a message, so the tree goes under a folder
            // name for which no file's hash holds one.
            string tree;
            for (int i = 0; ; i++)
            {
                tree = Path.Combine(_directory, "tree" + i);
                if (new[] { Path.Combine(tree, "Invoices", "a.txt"), Path.Combine(tree, "Invoices", "2024", "b.txt"), Path.Combine(tree, "Receipts", "c.txt") }
                    .All(file => PasswordHasher.ComputePasswordHash(file).All(XmlConvert.IsXmlChar)))
                {
                    break;
                }
            }
            Directory.CreateDirectory(Path.Combine(tree, "Invoices", "2024"));
            Directory.CreateDirectory(Path.Combine(tree, "Receipts"));
            File.WriteAllText(Path.Combine(tree, "loose.txt"), "not imported");
            File.WriteAllText(Path.Combine(tree, "Invoices", "a.txt"), "alpha");
            File.WriteAllText(Path.Combine(tree, "Invoices", "a.txt.xml"), new XDocument(new XElement("DocMetaData", new XElement("Profile",
                new XElement("ID", _invoice.ProfileID), new XElement("DisplayName", "Invoice"),
                new XElement("Attributes",
                    new XElement("Attribute", new XElement("ID", _invoice.Attributes[1].AttributeID), new XElement("Value", "Rome")),
                    new XElement("Attribute", new XElement("ID", 9999), new XElement("Value", "not on the server")))))).ToString());
            File.WriteAllText(Path.Combine(tree, "Invoices", "2024", "b.txt"), "beta");
            File.WriteAllText(Path.Combine(tree, "Receipts", "c.txt"), "gamma");
            AldenoProfile noProfile;
            using (var client = _server.Client())
            {
                noProfile = client.GetProfileByName("No profile");
            }

            var messages = AldenoImportExport.ImportFromWindows(_server.Port, tree, _cabinet.CabinetID, false, noProfile, false, AldenoUser.Current.UserID);

            Assert.Empty(messages);
            var drawers = Drawers();
            // The folder named like an existing drawer comes in under the next free name.
            Assert.Equal(new[] { "Invoices", "Receipts", "Receipts(1)" }, drawers.Select(d => d.DisplayName));
            var invoices = Children(drawers[0].DocID);
            Assert.Equal(new[] { "2024" }, invoices.Directories.Select(d => d.DisplayName));
            Assert.Equal(new[] { "a.txt" }, invoices.Files.Select(f => f.DisplayName));
            Assert.Equal(new[] { "", "Rome" }, Values(invoices.Files[0].DocID));
            Assert.Equal(new[] { "b.txt" }, Children(invoices.Directories[0].DocID).Files.Select(f => f.DisplayName));
            Assert.Equal(new[] { "c.txt" }, Children(drawers[2].DocID).Files.Select(f => f.DisplayName));
            Assert.Empty(Children(drawers[1].DocID).Files);
        }

        [Fact]
        public void DrawersAreImportedFromCsvNewOnesCreatedAndExistingOnesUpdated()
        {
            var acme = SaveDrawer("Acme", Invoice("Old", "Paris"));
            var csv = Path.Combine(_directory, "drawers.csv");
            File.WriteAllLines(csv, new[] { "Name,Vendor,City", "Acme,New Vendor,Rome", "Beta,Beta Co,Oslo", ".Gamma.,Gamma Co,Lima", "Bad|Name,X,Y", "beta,Beta Two,Bern" });
            var mappings = new List<string> { "select", "ignore", "<Name>", "<Vendor>", "<City>" };
            var vendor = new AldenoImportMappingModel(_invoice.Attributes[0]) { Mappings = mappings, SelectedMapping = "<Vendor>" };
            // City is left unmapped: an updated drawer keeps its own value.
            var city = new AldenoImportMappingModel(_invoice.Attributes[1]) { Mappings = mappings, SelectedMapping = "ignore" };

            var messages = AldenoImportExport.ImportDrawersFromCSV(csv, _server.Port, _cabinet, 0, "<Name>", false, true,
                new List<AldenoImportMappingModel> { vendor, city }, _invoice.Clone(), AldenoUser.Current.UserID);

            // Mono gives the summary's texts as their bare resource keys, without the counts, so the
            // counts are read from the server. Created: two drawers beside Acme. Updated: Acme, and
            // Beta by the later "beta" row.
            var drawers = Drawers();
            Assert.Equal(new[] { "Beta", "Gamma" }, drawers.Where(d => d.DocID != acme.DocID).Select(d => d.DisplayName));
            Assert.Equal(new[] { "New Vendor", "Paris" }, Values(acme.DocID));
            Assert.Equal(new[] { "Beta Two", "" }, Values(drawers[1].DocID));
            Assert.Equal(new[] { "Gamma Co", "" }, Values(drawers[2].DocID));
            // Refused: the one bad name, its line after the four summary lines, a blank line and the
            // errors header.
            Assert.Equal(7, messages.Count);
        }
    }
}
