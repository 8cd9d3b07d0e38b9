using System;
using System.IO;
using Microsoft.Win32;
using RegistryAndPathUtils;
using Xunit;

namespace RegistryAndPathUtils.Tests
{
    // Under Mono the registry is a file-backed store in the user's home; each test removes what it adds.
    public class PathTests
    {
        private const string UninstallPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        [Fact]
        public void InstallLocationComesFromTheMatchingUninstallEntry()
        {
            var tag = "ZonalOcrTest-" + Guid.NewGuid().ToString("N");
            var installDir = Path.Combine(Path.GetTempPath(), tag);
            using (var uninstall = Registry.CurrentUser.CreateSubKey(UninstallPath))
            {
                using (var other = uninstall.CreateSubKey(tag + "-other"))
                {
                    other.SetValue("DisplayName", "Another Product");
                    other.SetValue("InstallLocation", "/elsewhere");
                }
                using (var noName = uninstall.CreateSubKey(tag + "-noname"))
                {
                    noName.SetValue("InstallLocation", "/nowhere");
                }
                using (var entry = uninstall.CreateSubKey(tag))
                {
                    entry.SetValue("DisplayName", ZonalOcrPath.ZonalOcrFolderName);
                    entry.SetValue("InstallLocation", installDir);
                }
            }
            try
            {
                Assert.Equal(installDir, ZonalOcrPath.GetZonalOcrInstallLocation());
                Assert.Equal(Path.Combine(installDir, "Pdf2ZonalOcr.exe"), Pdf2ZonalOcrPath.GetPdf2ZonalOcrLocation());
            }
            finally
            {
                using (var uninstall = Registry.CurrentUser.OpenSubKey(UninstallPath, true))
                {
                    uninstall.DeleteSubKeyTree(tag);
                    uninstall.DeleteSubKeyTree(tag + "-other");
                    uninstall.DeleteSubKeyTree(tag + "-noname");
                }
            }
        }

        [Fact]
        public void WithoutAnEntryTheProgramFolderCountsOnlyWhenZonalOcrExeIsThere()
        {
            var dllDir = Path.GetDirectoryName(typeof(ZonalOcrPath).Assembly.Location);
            var exe = Path.Combine(dllDir, ZonalOcrPath.ZonalOcrExeName);

            Assert.Null(ZonalOcrPath.GetZonalOcrInstallLocation());
            Assert.Throws<ArgumentNullException>(() => Pdf2ZonalOcrPath.GetPdf2ZonalOcrLocation());

            File.WriteAllText(exe, "");
            try
            {
                Assert.Equal(dllDir, ZonalOcrPath.GetZonalOcrInstallLocation());
            }
            finally
            {
                File.Delete(exe);
            }
        }

        [Fact]
        public void TempFolderIsCreatedUnderTheUserTempPath()
        {
            var folder = ZonalOcrPath.GetTempFolder();

            Assert.Equal(Path.Combine(Path.GetTempPath(), "ZonalOCR"), folder);
            Assert.True(Directory.Exists(folder));
        }
    }
}
