using System.IO;
using selnoTo;
using weldeRel.Util;
using Xunit;

namespace selnoTo.Tests
{
    /// <summary>
    /// The client API request the client reads from its command line: an .efm file or the XML.
    /// </summary>
    public class ClientAPITests
    {
        public ClientAPITests()
        {
            DebugLogger.LogFilePath = Path.Combine(Path.GetTempPath(), "selnoTo.Tests.debug_log.txt");
            ClientAPI.Instance.RequestHandled();
        }

        [Fact]
        public void AnEfmFileBecomesAPendingOpenDrawerCommand()
        {
            string path = Path.Combine(Path.GetTempPath(), "selnoTo.Tests.request.efm");
            File.WriteAllText(path,
                "<SybeLixAction><OpenDrawer Create=\"true\"><CabinetName>Clients</CabinetName>" +
                "<DrawerName>Acme</DrawerName><City MustMatch=\"true\">Springfield</City></OpenDrawer></SybeLixAction>");
            try
            {
                ClientAPI.Instance.ConsumeApiFile(path);
            }
            finally
            {
                File.Delete(path);
            }

            Assert.True(ClientAPI.Instance.RequestPending);
            Assert.False(ClientAPI.Instance.ErrorWithApiRequest);
            Assert.NotNull(ClientAPI.Instance.OpenDrawer);
            Assert.Equal("Clients", ClientAPI.Instance.OpenDrawer.CabinetName);
            Assert.Equal("Acme", ClientAPI.Instance.OpenDrawer.Fields.DrawerName);
            Assert.True(ClientAPI.Instance.OpenDrawer.CreateIfNotExists);
            Assert.Null(ClientAPI.Instance.OpenFile);
            Assert.Null(ClientAPI.Instance.SearchDrawer);

            ClientAPI.Instance.RequestHandled();
            Assert.False(ClientAPI.Instance.RequestPending);
            Assert.Null(ClientAPI.Instance.OpenDrawer);
        }

        [Fact]
        public void AnXmlActionBecomesItsCommand()
        {
            ClientAPI.Instance.ConsumeApiXml(
                "<sybelixaction><OpenFile action=\"open\"><DrawerName>Acme</DrawerName><CabinetName>Clients</CabinetName>" +
                "<FilePathInDrawer>2024\\inv.pdf</FilePathInDrawer></OpenFile></sybelixaction>");
            Assert.False(ClientAPI.Instance.ErrorWithApiRequest);
            Assert.Equal("Acme", ClientAPI.Instance.OpenFile.DrawerName);
            Assert.Equal("2024\\inv.pdf", ClientAPI.Instance.OpenFile.FilePathInDrawer);

            ClientAPI.Instance.ConsumeApiXml(
                "<sybelixaction><SearchDrawer><SearchText>Smith</SearchText><CabinetName>Clients</CabinetName></SearchDrawer>" +
                "<ExportCabinetsFieldsPath>C:\\export</ExportCabinetsFieldsPath></sybelixaction>");
            Assert.Null(ClientAPI.Instance.OpenFile);
            Assert.Equal("Smith", ClientAPI.Instance.SearchDrawer.SearchText);
            Assert.Equal("C:\\export", ClientAPI.Instance.ExportCabinetsFieldsPath);
        }

        [Fact]
        public void AnIncompleteOrUnreadableRequestIsAPendingError()
        {
            // The open file command names no file path.
            ClientAPI.Instance.ConsumeApiXml("<sybelixaction><OpenFile><DrawerName>Acme</DrawerName><CabinetName>Clients</CabinetName></OpenFile></sybelixaction>");
            Assert.True(ClientAPI.Instance.RequestPending);
            Assert.True(ClientAPI.Instance.ErrorWithApiRequest);
            Assert.Null(ClientAPI.Instance.OpenFile);

            ClientAPI.Instance.ConsumeApiXml("<sybelixaction><OpenDrawer>");
            Assert.True(ClientAPI.Instance.ErrorWithApiRequest);

            ClientAPI.Instance.ConsumeApiFile(Path.Combine(Path.GetTempPath(), "selnoTo.Tests.missing.efm"));
            Assert.True(ClientAPI.Instance.RequestPending);
            Assert.True(ClientAPI.Instance.ErrorWithApiRequest);
        }
    }
}
