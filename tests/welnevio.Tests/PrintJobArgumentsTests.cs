using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using weldeRel.Ext;
using Xunit;

namespace welnevio.Tests
{
    // The printer or Send To starts welnevio with the printed file's path, split at its spaces and
    // mixed with the printer's switches. The job then goes to the QuickBooks record that the add-in
    // left in quickBooksData.txt. (A PDF job first waits for more jobs with the client settings'
    // times; the document here is not a PDF, so the job goes on at once.)
    public class PrintJobArgumentsTests : IDisposable
    {
        private readonly string jobDir = Path.Combine(Path.GetTempPath(), "print job " + Guid.NewGuid().ToString("N"));
        private readonly string quickBooksData = Path.Combine(DirectoryExt.GetEFileCabinetDataDir(), "quickBooksData.txt");

        public PrintJobArgumentsTests()
        {
            Directory.CreateDirectory(jobDir);
            // An item type the client does not store: the job is handed over without a client call.
            File.WriteAllText(quickBooksData, "None\n<QBXML />");
        }

        public void Dispose()
        {
            File.Delete(quickBooksData);
            Directory.Delete(jobDir, true);
        }

        private List<int> Process(params string[] args)
        {
            var countdowns = new List<int>();
            object pmc = Activator.CreateInstance(Assembly.Load("welnevio").GetType("welnevio.PrintManagerCode", true));
            pmc.GetType().GetProperty("TimerDialog").SetValue(pmc, new Action<int>(countdowns.Add));
            try
            {
                pmc.GetType().GetMethod("ProcessPrintJob").Invoke(pmc, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            return countdowns;
        }

        [Fact]
        public void ADocumentSentWithItsPathSplitAmongSwitchesGoesToTheQuickBooksRecordWithoutWaiting()
        {
            string doc = Path.Combine(jobDir, "scanned bill.txt");
            File.WriteAllText(doc, "text");
            var args = new List<string>(doc.Split(' '));
            args.Insert(0, "/NODEL");
            args.Insert(2, "/ORIGINAL");

            var countdowns = Process(args.ToArray());

            Assert.Empty(countdowns);
            Assert.False(File.Exists(quickBooksData));
        }

        [Fact]
        public void SwitchesWithoutAPathStopTheJobBeforeItIsHandedOver()
        {
            Assert.Throws<ArgumentException>(() => Process("/NODEL", "/ORIGINAL"));
            Assert.True(File.Exists(quickBooksData));
        }
    }
}
