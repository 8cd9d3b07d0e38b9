using System.Xml.Linq;
using e4Classes;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// The client API (.efm) commands: read as the files carry them, written back, and read again.
    /// </summary>
    public class InteropCommandTests
    {
        public InteropCommandTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void StoreFileCommandIsReadAndWrittenBack()
        {
            var command = new StoreFileCommand(
                "<StoreFile DeleteOnStore=\"true\"><DrawerName>Acme</DrawerName><CabinetName>Clients</CabinetName>" +
                "<FilePathInDrawer>2024\\Invoices</FilePathInDrawer><LocalFilePath>C:\\temp\\inv.pdf</LocalFilePath>" +
                "<ActionIfExists>Overwrite</ActionIfExists></StoreFile>");

            Assert.Equal("Acme", command.DrawerName);
            Assert.Equal("Clients", command.CabinetName);
            Assert.Equal("\\2024\\Invoices", command.FilePathInDrawer);
            Assert.Equal(FileStoreActionIfExists.Overwrite, command.ActionIfExists);
            Assert.True(command.DeleteTempFile);
            Assert.Equal(-1, command.CUID);

            command.CUID = 7;
            var reread = new StoreFileCommand(command.ToXML());
            Assert.Equal(7, reread.CUID);
            Assert.Equal(-1, reread.DUID);
            Assert.Equal("Acme", reread.DrawerName);
            Assert.Equal("\\2024\\Invoices", reread.FilePathInDrawer);
            Assert.Equal("C:\\temp\\inv.pdf", reread.LocalFilePath);
            Assert.Equal(FileStoreActionIfExists.Overwrite, reread.ActionIfExists);
            Assert.True(reread.DeleteTempFile);
        }

        [Fact]
        public void StoreFileCommandReportsTheFirstMissingPart()
        {
            var command = new StoreFileCommand();
            Assert.Equal("ClientAPIStoreFileFilePathInDrawerErrorText",
                command.LoadXML(XElement.Parse("<storefile><drawername>a</drawername><cabinetname>b</cabinetname></storefile>")));
            Assert.Equal("ClientAPIDeleteOnStoreErrorText",
                command.LoadXML(XElement.Parse("<storefile deleteonstore=\"perhaps\"><drawername>a</drawername><cabinetname>b</cabinetname>" +
                    "<filepathindrawer>x</filepathindrawer><localfilepath>y</localfilepath></storefile>")));
        }

        [Fact]
        public void OpenDrawerCommandIsReadAndWrittenBack()
        {
            var command = new OpenDrawerCommand(
                "<OpenDrawer Create=\"true\"><CabinetName>Clients</CabinetName>" +
                "<DrawerName>Acme</DrawerName><City MustMatch=\"true\">Springfield</City></OpenDrawer>");

            Assert.Equal("Clients", command.CabinetName);
            Assert.True(command.CreateIfNotExists);
            Assert.Equal("Acme", command.Fields.DrawerName);
            Assert.Equal("Springfield", command.Fields.City);
            Assert.Single(command.FieldsToMatchAgainst);
            Assert.Equal(weldeRel.Data.DrawerField.City, command.FieldsToMatchAgainst[0].Field);

            var reread = new OpenDrawerCommand(command.ToXML());
            Assert.Equal("Clients", reread.CabinetName);
            Assert.True(reread.CreateIfNotExists);
            Assert.Equal("Acme", reread.Fields.DrawerName);
            Assert.Equal(weldeRel.Data.DrawerField.City, reread.FieldsToMatchAgainst[0].Field);
        }

        [Fact]
        public void OpenDrawerCommandThatCreatesNeedsACabinetAndMatchesOnTheNameByDefault()
        {
            var command = new OpenDrawerCommand();
            Assert.Equal("ClientAPICreateTrueNoCabinetErrorText",
                command.LoadXML(XElement.Parse("<opendrawer create=\"true\"><drawername>Acme</drawername></opendrawer>")));
            Assert.Equal(weldeRel.Data.DrawerField.DrawerName, command.FieldsToMatchAgainst[0].Field);
        }
    }
}
