using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Threading;
using log4net.Appender;
using log4net.Config;
using Microsoft.CSharp;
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
            // Beside the launcher goes a ZonalOCR.exe that writes down the arguments it is given.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string recorded = Path.Combine(dir, "ZonalOCR.args");
            File.Delete(recorded);
            var compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "ZonalOCR.exe") },
                "class P { static void Main(string[] a) { string f = System.AppDomain.CurrentDomain.BaseDirectory + \"ZonalOCR.\";"
                + " System.IO.File.WriteAllLines(f + \"tmp\", a); System.IO.File.Move(f + \"tmp\", f + \"args\"); } }");
            Assert.Empty(compiled.Errors);

            new PrintManagerCode().ProcessPrintJob(new[] { "/NODEL", "C:\\Scans\\My", "Invoice.pdf", "/ORIGINAL" });

            // The launcher does not wait for ZonalOCR.
            for (int i = 0; i < 300 && !File.Exists(recorded); i++)
                Thread.Sleep(100);
            Assert.Equal(new[] { "C:\\Scans\\My Invoice.pdf" }, File.ReadAllLines(recorded));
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
