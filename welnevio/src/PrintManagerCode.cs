using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.ServiceModel;
using weldeRel.Classes;
using weldeRel.Util;
using weldeRel.Ext;
using weldeRel.Settings;
using weldeRel.Install;
using System.ServiceModel.Description;
using CDIntfEx;

namespace welnevio
{
    class PrintManagerCode
    {
        #region DLLImport

        [DllImport("cdintf.dll", CharSet = CharSet.Ansi)]
        public static extern int SetLicenseKeyA(string company, string key);

        [DllImport("cdintf.dll", CharSet = CharSet.Ansi)]
        public static extern bool ConcatenateFiles(
                                   string file1,
                                   string file2,
                                   string file3);
        [DllImport("cdintf.dll", CharSet = CharSet.Ansi)]
        public static extern int DocSetBookmarkXYA(
                                                 string pdfFilePath,
                                                 int pdfPageNumber,
                                                 int xPos,
                                                 int yPos,
                                                 string BookMarkName,
                                                 int nLevel);
        #endregion

        const int LAUNCH_CLIENT_ATTEMPTS = 3;
        /// <summary>
        /// Read from the data directory; the first line names the item type and the rest is the XML
        /// for it.
        /// </summary>
        const string quickBooksDataFile = "quickBooksData.txt";

        public Action<int> TimerDialog { get; set; }

        /// <summary>
        /// Process the print job.
        /// </summary>
        /// <param name="args">The decrypted args the "was" passed in on the command line.</param>
        public void ProcessPrintJob(string[] args)
        {
            bool doDelete = false;
            string filePath = string.Empty;

            // Switches are dropped and every other argument is joined with single spaces, so a
            // path split at its spaces becomes whole again.
            foreach (string arg in args)
            {
                switch (arg)
                {
                    case "/ORIGINAL":
                        continue;
                    case "/NODEL":
                        // doDelete starts false and nothing sets it true, so the client always
                        // receives "False".
                        doDelete = false;
                        continue;
                }
                if (filePath == string.Empty)
                {
                    filePath = arg;
                }
                else
                {
                    filePath += " " + arg;
                }
            }
            
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Extension.ToLower() == ".pdf")
            {
                // Get the directory containing the file and the time the file was created.
                DirectoryInfo containingDir = fileInfo.Directory;
                List<FileInfo> filesTracked = new List<FileInfo>();
                filesTracked.Add(fileInfo);
                DateTime lastFileWrittenTime = fileInfo.CreationTime;

                // The names cross over: pauseCheck comes from DoPauseBig and concatCheck from
                // DoPauseSmall, matching how the settings dialog saves them.
                Boolean pauseCheck = ClientSettings.Instance.DoPauseBig;
                Boolean concatCheck = ClientSettings.Instance.DoPauseSmall;
                // The settings hold seconds; multiplying by 1000 gives the milliseconds
                // Thread.Sleep expects, so 5 gives 5000.
                int pauseWaitMilliseconds = ClientSettings.Instance.PauseSmallTime * 1000;
                int concatWaitMilliseconds = ClientSettings.Instance.PauseBigTime * 1000;

                bool doContinue;
                // Each pass does the short repeated wait while new files keep arriving, then the
                // long wait shown by the countdown; a file found after the long wait starts
                // another pass with the short wait turned on.
                do
                {
                    doContinue = false;

                    // do a wait and see if any additional files were printed. If so
                    //  do another wait. Continue until no additional files are printed.

                    if (concatCheck)
                    {
                        // Loop until sleeping for a period of time and there are no 
                        //  new matching files.
                        do
                        {
                            // Sleep for the requested time
                            System.Threading.Thread.Sleep(pauseWaitMilliseconds);
                        }
                        while (getAnyNewFiles(containingDir, lastFileWrittenTime, ref filesTracked));
                    }

                    // Once no new files show up for xxx amount of time, 
                    //  if significant time has passed since the originating file was printed,
                    //  wait for another significant time period to see if any new files are printed

                    if (pauseCheck)
                    {
                        // The dialog takes whole seconds, so the millisecond value is divided back
                        // by 1000.
                        if (TimerDialog != null)
                            TimerDialog(concatWaitMilliseconds / 1000);

                        // Then check for additional files
                        if (getAnyNewFiles(containingDir, lastFileWrittenTime, ref filesTracked))
                        {
                            doContinue = true;

                            // Switch to short wait since matching files are still coming across
                            concatCheck = true;
                        }
                    }
                } while (doContinue);

                // Concatenate all of the found files into one if needed
                if (filesTracked.Count > 1)
                {
                    // Files are appended in the order they were found, onto the file that began
                    // the job.
                    concatenateFiles(filePath, filesTracked);
                }
            }
            // Set bookmarks in the document if bookmarks file exists
            // This is done last because of the file operations that occur above, it might put the temp file in a different directory
            setBookMarks(filePath);

            // The data file is deleted once read, so only the next print job is stored as an
            // accounting record; other jobs go to the client.
            if (QuickBooksDataExists())
            {
                StoreQuickBooksItem(filePath);
            }
            else
            {
                // launch the client
                bool result = launchClient(filePath, doDelete.ToString());

                if (!result)
                {
                    DebugLogger.WriteLine("ProcessPrintJob", "launchClient() failed to connect to client.");
                }
            }
        }
        /// <summary>
        /// Concatenates the files.
        /// </summary>
        /// <param name="filesTracked">The files tracked.</param>
        private void concatenateFiles(string filePath, List<FileInfo> filesTracked)
        {
            SetLicenseKeyA("Example Licensee", "LICENSE_KEY_PLACEHOLDER");
            // Starts at 1 because entry 0 is the original file, which is both the first input and
            // the output.
            for (int i = 1; i < filesTracked.Count; i++)
            {
                // The first file "owns" the file name
                ConcatenateFiles(filePath, filesTracked[i].FullName, filePath);
            }
        }
        /// <summary>
        /// Gets a list of files to by tracked.
        /// </summary>
        /// <param name="workingDir">The working dir.</param>
        /// <param name="fileCreationTime">The file creation time.</param>
        /// <param name="filesTracked">The files tracked.</param>
        /// <returns></returns>
        /// <remarks>
        /// Determines if there are any new files since the last scan. If so adds them to the
        /// currently tracked collection.
        /// </remarks>
        private bool getAnyNewFiles(DirectoryInfo workingDir, DateTime fileCreationTime, ref List<FileInfo> filesTracked)
        {
            bool returnValue = false;

            // Get pdf files created since the given time
            List<FileInfo> files = new List<FileInfo>(workingDir.GetFiles());
            // Uses >= so files made at the same moment as the original count; the original itself
            // is filtered out below because it is already tracked.
            files = files.FindAll(f => f.Extension.ToLower() == ".pdf" && f.CreationTime >= fileCreationTime);
            
            // Look for files that are not already tracked
            foreach (FileInfo file in files)
            {
                // Files are matched by full path, so each one is added only once across repeated
                // scans.
                if (!filesTracked.Exists(fi => fi.FullName == file.FullName))
                {
                    returnValue = true;
                    filesTracked.Add(file);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Is the aldeno client running?
        /// </summary>
        /// <returns></returns>
        private bool IsSelnoToRunning()
        {
            try
            {
                Process clientProc = null;
                Process procCurrent = Process.GetCurrentProcess();

                Process[] processes = Process.GetProcessesByName("selnoTo");
            
                for (int i = 0; i < processes.Length; i++)
                {
                    // While there could be more than one selnoTo instance at a time
                    // only consider the session that this process is attached to
                    // (this handles FUS as well as indipendent processes)
                    if (processes[i].SessionId == procCurrent.SessionId)
                    {
                        clientProc = processes[i];
                        break;
                    }
                }
                return clientProc != null;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Start the aldeno client.
        /// </summary>
        private void StartSelnoTo()
        {
            ProcessExt.ProtectedStartProcess(Path.Combine(AldenoInstalls.Instance.Client5.InstallDir, "selnoTo.exe"), "");
        }

        /// <summary>
        /// Does the quick books data exist
        /// </summary>
        private bool QuickBooksDataExists()
        {
            try
            {
                return File.Exists(Path.Combine(DirectoryExt.GetEFileCabinetDataDir(), quickBooksDataFile));
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Processes the quick books data
        /// </summary>
        /// <param name="filePath">The file path of the document</param>
        private void StoreQuickBooksItem(string filePath)
        {
            string quickBooksDataFilePath = Path.Combine(DirectoryExt.GetEFileCabinetDataDir(), quickBooksDataFile);

            string quickBooksItemName = string.Empty;
            string quickBooksItemXml = string.Empty;

            try
            {
                using (StreamReader sr = new StreamReader(quickBooksDataFilePath))
                {
                    quickBooksItemName = sr.ReadLine();
                    quickBooksItemXml = sr.ReadToEnd();
                }

                // Deleted before the store is tried, so a failed store is not retried on a later
                // print job.
                File.Delete(quickBooksDataFilePath);

                if (!StoreQuickBooksItem(filePath, quickBooksItemName, quickBooksItemXml))
                {
                    DebugLogger.WriteLine("StoreQuickBooksItem", "Failed to store the accounting item.");
                }
            }
            catch (Exception exc)
            {
                DebugLogger.WriteLine("StoreQuickBooksItem", "Failed to read or store the accounting item.");
                DebugLogger.WriteException(exc);
            }
        }

        private bool StoreQuickBooksItem(string filePath, string quickBooksItemName, string quickBooksItemXml)
        {
            // No pause after starting the client; the retry loop below, with two seconds between
            // tries, gives it time to come up.
            if (!IsSelnoToRunning())
            {
                StartSelnoTo();
            }
            
            int attempts = 0;
            do
            {
                try
                {
                    using (ClientTasksClient clientTaskClient = ServerTaskClientExt.GetClientTaskClient())
                    {
                        // Counted only after the proxy is made, so an exception while creating it
                        // does not use up a try and the loop may repeat.
                        attempts++;

                        // An unknown item name stores nothing and still returns true.
                        switch (quickBooksItemName)
                        {
                            case "Bill":
                                clientTaskClient.StoreQuickBooksBill(filePath, quickBooksItemXml);
                                break;
                            case "PurchaseOrder":
                                clientTaskClient.StoreQuickBooksPurchaseOrder(filePath, quickBooksItemXml);
                                break;
                            case "Invoice":
                                clientTaskClient.StoreQuickBooksInvoice(filePath, quickBooksItemXml);
                                break;
                            case "SalesOrder":
                                clientTaskClient.StoreQuickBooksSalesOrder(filePath, quickBooksItemXml);
                                break;
                            case "ReceivePayment":
                                clientTaskClient.StoreQuickBooksReceivePayment(filePath, quickBooksItemXml);
                                break;
                        }

                        return true;
                    }
                }
                catch { System.Threading.Thread.Sleep(2000); }
            } while (attempts < LAUNCH_CLIENT_ATTEMPTS);

            return false;
        }

        /// <summary>
        /// Launches the client.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <param name="args">The arguments passed to the client.</param>
        /// <returns></returns>
        private bool launchClient(string filePath, string args)
        {
            if (!IsSelnoToRunning())
            {
                StartSelnoTo();
                // Gives a newly started client time to open its endpoint before the first call.
                Thread.Sleep(3000);
            }

            int attempts = 0;
            do
            {
                using (ClientTasksClient clientTaskClient = ServerTaskClientExt.GetClientTaskClient())
                {
                    try
                    {
                        attempts++;
                        clientTaskClient.ClientStoreDocument(filePath, string.Empty, args);
                        return true;
                    }
                    catch (EndpointNotFoundException) { clientTaskClient.Abort(); Thread.Sleep(2000); }
                    catch (Exception exc)
                    {
                        DebugLogger.WriteLine("launchClient", "Failed to talk to server in lanuchClient");
                        DebugLogger.WriteException(exc);
                        break;
                    }
                }
            } while (attempts < LAUNCH_CLIENT_ATTEMPTS);

            return false;
        }

        /// <summary>
        /// Sets the book marks.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        private void setBookMarks(String filePath)
        {
            string bookmarkSectionName = "Settings";
            // The trailing backslash is trimmed before the file name is joined on.
            string bookMarkDir = DirectoryExt.GetBookMarkLocation().TrimEnd(new char[] { '\\' });
            string bookMarkFilePath = Path.Combine(bookMarkDir, "aldenoBookmarks.ini");

            // Only do it if the source file and bookmark files exist

            if (File.Exists(filePath) && File.Exists(bookMarkFilePath))
            {
                // Initialize the bookmark object and read the bookmarks and the line numbers

                IniFile bmInifile = new IniFile(bookMarkFilePath);

                // Open the document

                Document document = new DocumentClass();
                ((IDIDocument)document).SetLicenseKey("Example Licensee", "LICENSE_KEY_PLACEHOLDER");

                //using string version of openex
                ((IDIDocument)document).OpenEx(filePath, "");

                // Set the bookmarks then close the document saving changes

                bool addBookMarks = true;
                // Keys are read as Mark_1p/Mark_1n, Mark_2p/Mark_2n and so on; the first empty or
                // missing name ends the list, so a gap in the numbers hides every later mark.
                int count = 1;
                while (addBookMarks)
                {
                    string markPageKey = string.Format("Mark_{0}p", count);
                    string markLabelKey = string.Format("Mark_{0}n", count);

                    // A missing value for the given key should have no effect because
                    //   of how we compare in the ReadValue function. 
                    int pageNumber = int.Parse(bmInifile.IniReadValue(bookmarkSectionName, markPageKey, "-1"));
                    // The page value is parsed before the name is checked; a page entry that is
                    // not a number throws, and then the document is not saved and the bookmark
                    // file is kept.
                    string bookMarkName = bmInifile.IniReadValue(bookmarkSectionName, markLabelKey, string.Empty);
                    if (!string.IsNullOrEmpty(bookMarkName))
                    {
                        ((IDIDocument)document).SetBookmark(pageNumber, bookMarkName, 0);
                    }
                    else
                    {
                        addBookMarks = false;
                    }
                    count++;
                }

                ((IDIDocument)document).Save(filePath);

                // Remove the bookmark file

                File.Delete(bookMarkFilePath);
            }
        }
    }
}
