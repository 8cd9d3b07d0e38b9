using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using selnoToInstallCustomActions;
using Xunit;

namespace selnoToInstallCustomActions.Tests
{
    // Before the client MSI installs, the custom action copies the files to preserve to *.bak.
    public class BackupTests : IDisposable
    {
        private readonly string targetDir = Path.Combine(Path.GetTempPath(), "cica-" + Guid.NewGuid().ToString("N"));

        public BackupTests()
        {
            Directory.CreateDirectory(targetDir);
        }

        public void Dispose()
        {
            Directory.Delete(targetDir, true);
        }

        // The installer host calls OnBeforeInstall before it installs (Mono's Installer.Install does not).
        private class CustomActions : ClientIntallerCustomActions
        {
            public void BeforeInstall()
            {
                OnBeforeInstall(new Hashtable());
            }
        }

        private void RunBeforeInstall(string targetdir)
        {
            var installer = new CustomActions();
            installer.Context = new InstallContext();
            if (targetdir != null)
                installer.Context.Parameters["targetdir"] = targetdir;
            installer.BeforeInstall();
        }

        private string PathOf(string name)
        {
            return Path.Combine(targetDir, name);
        }

        [Fact]
        public void FilesToPreserveThatArePresentAreCopiedToBak()
        {
            File.WriteAllText(PathOf("FoxitReader_AX_4.OCX"), "ocx");
            File.WriteAllText(PathOf("Interop.FoxitPDFSDKProLib.dll"), "interop");

            RunBeforeInstall(targetDir);

            Assert.Equal("ocx", File.ReadAllText(PathOf("FoxitReader_AX_4.OCX.bak")));
            Assert.Equal("interop", File.ReadAllText(PathOf("Interop.FoxitPDFSDKProLib.dll.bak")));
            Assert.False(File.Exists(PathOf("AxInterop.FoxitPDFSDKProLib.dll.bak")));
        }

        [Fact]
        public void AnExistingBackupIsKept()
        {
            File.WriteAllText(PathOf("FoxitReader_AX_4.OCX"), "new");
            File.WriteAllText(PathOf("FoxitReader_AX_4.OCX.bak"), "first");

            RunBeforeInstall(targetDir);

            Assert.Equal("first", File.ReadAllText(PathOf("FoxitReader_AX_4.OCX.bak")));
        }

        [Fact]
        public void WithoutTargetdirTheInstallStopsBeforeCopying()
        {
            File.WriteAllText(PathOf("FoxitReader_AX_4.OCX"), "ocx");

            Assert.ThrowsAny<Exception>(() => RunBeforeInstall(null));
            Assert.False(File.Exists(PathOf("FoxitReader_AX_4.OCX.bak")));
        }
    }
}
