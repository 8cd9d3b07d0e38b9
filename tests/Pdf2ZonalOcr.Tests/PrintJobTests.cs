using System;
using System.IO;
using System.Linq;
using log4net.Appender;
using log4net.Config;
using Pdf2ZonalOcr;
using Xunit;

namespace Pdf2ZonalOcr.Tests
{
    public class PrintJobTests
    {
        private static MemoryAppender Capture()
        {
            var memory = new MemoryAppender();
            BasicConfigurator.Configure(memory);
            return memory;
        }

        [Fact]
        public void PdfPathSplitOverArgumentsIsHandedToZonalOcr()
        {
            // No ZonalOCR.exe lies beside the tests, so the launch is attempted and its failure logged.
            var memory = Capture();
            new PrintManagerCode().ProcessPrintJob(new[] { "/NODEL", "C:\\Scans\\My", "Invoice.pdf", "/ORIGINAL" });

            Assert.Contains(memory.GetEvents(), e => e.RenderedMessage.Contains("failed to connect to client"));
        }

        [Fact]
        public void OtherFilesAreNotHandedOn()
        {
            var memory = Capture();
            new PrintManagerCode().ProcessPrintJob(new[] { "C:\\Scans\\letter.docx" });

            Assert.Empty(memory.GetEvents());
        }
    }
}
