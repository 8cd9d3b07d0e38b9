using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace weldeRel.Install
{
    /// <summary>
    /// Every product and feature the client, server and their setup programs detect, install or
    /// remove. The first use of Instance detects them all.
    /// </summary>
    public class AldenoInstalls
    {
        private static AldenoInstalls _instance;

        /// <summary>
        /// Windows Installer upgrade codes (for WindowsInstallation) and product codes (for
        /// ProductInstallation). The tree holds no installer projects, so these are this build's
        /// own codes: replace them with the codes of the shipped packages.
        /// </summary>
        private static readonly Guid ClientCode = new Guid("840e8028-9318-4a18-9eca-d3407de59305");
        private static readonly Guid ServerCode = new Guid("8bfc0e0b-5d68-413c-b4c6-a6fce0d60acb");
        private static readonly Guid ScannerCode = new Guid("80145857-5154-4f5f-802c-ce3eb0e7af67");
        private static readonly Guid PrinterCode = new Guid("fbec5503-233d-4c32-9c5a-01024f2d5c34");
        private static readonly Guid Client5Code = new Guid("c5ffcc3e-5dbf-45f1-8fd3-2d869662b41a");
        private static readonly Guid Server5Code = new Guid("ffec4344-c8de-4ef3-92e7-d140244fb706");
        private static readonly Guid OfficeAddinLegacyCode = new Guid("0fb63f85-3a39-4037-90ef-283747595a38");
        private static readonly Guid WordAddinCode = new Guid("e16c89bc-0600-41d3-a3b6-accbaabdafb1");
        private static readonly Guid ExcelAddinCode = new Guid("e658cb76-4f7a-4970-b632-2fb37b5ad0e9");
        private static readonly Guid OutlookAddinCode = new Guid("9be5c9d2-174d-4dbf-a9ae-2f24db6501b2");
        private static readonly Guid PowerPointAddinCode = new Guid("5129fc6e-451e-4034-aaef-b7e7023c890f");
        private static readonly Guid Word2007AddinCode = new Guid("16aa52a1-7d5e-411f-b113-b9c0418010ea");
        private static readonly Guid Excel2007AddinCode = new Guid("436ceac0-4f80-4f7e-80b8-26a1bdcd9048");
        private static readonly Guid Outlook2007AddinCode = new Guid("10943bde-64db-4d9e-8909-e3ebb3a3929c");
        private static readonly Guid PowerPoint2007AddinCode = new Guid("e27ed24b-1005-44cd-bf27-263a7157adb1");
        private static readonly Guid Word2010AddinCode = new Guid("24d292c1-62b7-413c-ae2a-81fc34d1f667");
        private static readonly Guid Excel2010AddinCode = new Guid("0adaf72b-7024-44a2-b61f-d1bbe9d4e983");
        private static readonly Guid Outlook2010AddinCode = new Guid("b565ab7c-c785-45ff-b95f-d123743ba69b");
        private static readonly Guid PowerPoint2010AddinCode = new Guid("b75bb2b7-4ac9-467a-ac9e-35dad9869474");
        private static readonly Guid VSTO2Code = new Guid("cea79512-ddfc-4e54-be13-589ba5150caf");
        private static readonly Guid VSTO3Code = new Guid("b62f0315-537e-4e69-946c-84b557354a35");
        private static readonly Guid VSTO4x86Code = new Guid("e60adfb4-23e5-4475-b3bb-03a9f4ac6bad");
        private static readonly Guid VSTO4x64Code = new Guid("6f335d1c-0b49-4e1e-946e-a9846540b6bc");
        private static readonly Guid PIA2003Code = new Guid("51cbeaa9-04ac-4528-9a3a-a73fdda5e937");
        private static readonly Guid PIA2007Code = new Guid("c322dc01-1a34-4ffd-a0a3-d0822dea5535");
        private static readonly Guid FoxitPdfReaderCode = new Guid("4cb2005d-38fb-4608-b3e8-4a86248efd0d");

        /// <summary>
        /// Installer packages are looked for beside the running setup program ([INSTALLERDIR]).
        /// </summary>
        private const string PackageFolder = @"[INSTALLERDIR]\Installers\";

        public static AldenoInstalls Instance
        {
            get
            {
                if (_instance == null)
                {
                    // The instance is published before the installations are made, because
                    // e4OfficeInstallation reads the others through Instance while it is built.
                    _instance = new AldenoInstalls();
                    _instance.ReInit();
                }
                return _instance;
            }
        }

        private AldenoInstalls()
        {
        }

        public Installation Client { get; private set; }
        public Installation Server { get; private set; }
        public Installation Scanner { get; private set; }
        public Installation Printer { get; private set; }
        public Installation Client5 { get; private set; }
        public Installation Server5 { get; private set; }
        public Installation OfficeAddinLegacy { get; private set; }
        public Installation WordAddin { get; private set; }
        public Installation ExcelAddin { get; private set; }
        public Installation OutlookAddin { get; private set; }
        public Installation PowerPointAddin { get; private set; }
        public Installation Word2007Addin { get; private set; }
        public Installation Excel2007Addin { get; private set; }
        public Installation Outlook2007Addin { get; private set; }
        public Installation PowerPoint2007Addin { get; private set; }
        public Installation Word2010Addin { get; private set; }
        public Installation Excel2010Addin { get; private set; }
        public Installation Outlook2010Addin { get; private set; }
        public Installation PowerPoint2010Addin { get; private set; }
        public Installation VSTO2 { get; private set; }
        public Installation VSTO3 { get; private set; }
        public Installation VSTO4x86 { get; private set; }
        public Installation VSTO4x64 { get; private set; }
        public Installation PIA2003 { get; private set; }
        public Installation PIA2007 { get; private set; }
        public Installation FoxitPdfReader { get; private set; }
        public Installation DotNet35 { get; private set; }
        public Installation SendTo { get; private set; }
        public Installation QuickBooks { get; private set; }
        public Installation OfficeAddin { get; private set; }

        /// <summary>
        /// Makes every installation again, which detects each one anew. The Office add-in set
        /// comes last because it reads the single add-ins and runtimes.
        /// </summary>
        public void ReInit()
        {
            Client = new WindowsInstallation(ClientCode, Msi(@"Client.msi"));
            Server = new WindowsInstallation(ServerCode, Msi(@"Server.msi"));
            Scanner = new WindowsInstallation(ScannerCode, Msi(@"Scanner.msi"));
            Printer = new WindowsInstallation(PrinterCode, Msi(@"Printer.msi"));
            Client5 = new WindowsInstallation(Client5Code, null);
            Server5 = new WindowsInstallation(Server5Code, null);
            OfficeAddinLegacy = new WindowsInstallation(OfficeAddinLegacyCode, Msi(@"OfficeAddinLegacy.msi"));
            WordAddin = new WindowsInstallation(WordAddinCode, Msi(@"WordAddin2003.msi"));
            ExcelAddin = new WindowsInstallation(ExcelAddinCode, Msi(@"ExcelAddin2003.msi"));
            OutlookAddin = new WindowsInstallation(OutlookAddinCode, Msi(@"OutlookAddin2003.msi"));
            PowerPointAddin = new WindowsInstallation(PowerPointAddinCode, Msi(@"PowerPointAddin2003.msi"));
            Word2007Addin = new WindowsInstallation(Word2007AddinCode, Msi(@"WordAddin2007.msi"));
            Excel2007Addin = new WindowsInstallation(Excel2007AddinCode, Msi(@"ExcelAddin2007.msi"));
            Outlook2007Addin = new WindowsInstallation(Outlook2007AddinCode, Msi(@"OutlookAddin2007.msi"));
            PowerPoint2007Addin = new WindowsInstallation(PowerPoint2007AddinCode, Msi(@"PowerPointAddin2007.msi"));
            Word2010Addin = new WindowsInstallation(Word2010AddinCode, Msi(@"WordAddin2010.msi"));
            Excel2010Addin = new WindowsInstallation(Excel2010AddinCode, Msi(@"ExcelAddin2010.msi"));
            Outlook2010Addin = new WindowsInstallation(Outlook2010AddinCode, Msi(@"OutlookAddin2010.msi"));
            PowerPoint2010Addin = new WindowsInstallation(PowerPoint2010AddinCode, Msi(@"PowerPointAddin2010.msi"));
            VSTO2 = new ProductInstallation(VSTO2Code, Exe(@"vstor.exe"));
            VSTO3 = new ProductInstallation(VSTO3Code, Exe(@"vstor30.exe"));
            VSTO4x86 = new ProductInstallation(VSTO4x86Code, Exe(@"vstor40_x86.exe"));
            VSTO4x64 = new ProductInstallation(VSTO4x64Code, Exe(@"vstor40_x64.exe"));
            PIA2003 = new ProductInstallation(PIA2003Code, Msi(@"O2003PIA.msi"));
            PIA2007 = new ProductInstallation(PIA2007Code, Msi(@"o2007pia.msi"));
            FoxitPdfReader = new WindowsInstallation(FoxitPdfReaderCode, Msi(@"FoxitReader.msi"));
            DotNet35 = new DotNetInstallation(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), @"Microsoft.NET\Framework\v3.5"), Exe(@"dotnetfx35setup.exe"));
            SendTo = new SendToInstallation();
            SendTo.DetectInstall();
            QuickBooks = new QuickBooksInstallation();
            QuickBooks.DetectInstall();
            OfficeAddin = new e4OfficeInstallation();
        }

        /// <summary>
        /// True when the given Office application of the given version is installed: Office
        /// records the application's InstallRoot under its version key (in the 32-bit view too on
        /// a 64-bit Windows).
        /// </summary>
        public static bool IsOfficeAppInstalled(OfficeVersion version, OfficeApplication application)
        {
            string key = String.Format(@"SOFTWARE\Microsoft\Office\{0}\{1}\InstallRoot", OfficeVersionNumber(version), application);
            return HasInstallRoot(key) || HasInstallRoot(key.Replace(@"SOFTWARE\", @"SOFTWARE\Wow6432Node\"));
        }

        private static bool HasInstallRoot(string keyPath)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
                {
                    return key != null && !String.IsNullOrEmpty(key.GetValue("Path") as string);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string OfficeVersionNumber(OfficeVersion version)
        {
            switch (version)
            {
                case OfficeVersion.Office2000: return "9.0";
                case OfficeVersion.Office2002: return "10.0";
                case OfficeVersion.Office2003: return "11.0";
                case OfficeVersion.Office2007: return "12.0";
                case OfficeVersion.Office2010: return "14.0";
                case OfficeVersion.Office2013: return "15.0";
                default: return "16.0";
            }
        }

        private static ProcessStartInfo Msi(string package)
        {
            return new ProcessStartInfo(Path.Combine(Environment.SystemDirectory, "msiexec.exe"),
                "/i \"" + PackageFolder + package + "\" /passive /norestart");
        }

        private static ProcessStartInfo Exe(string program)
        {
            return new ProcessStartInfo(PackageFolder + program, "/q");
        }
    }
}
