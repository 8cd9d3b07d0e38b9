using System;
using System.IO;
using weldeRel.Install;
using Xunit;

namespace weldeRel.Tests
{
    public class ShortcutTests
    {
        [Fact]
        public void DesktopShortcutIsSaved()
        {
            // Away from Windows the shortcut stand-in writes the shortcut's fields as text.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "weldeRel test.lnk");
            InstallHelper.CreateDesktopShortcut("weldeRel test", "/opt/sybeLix/selnoTo.exe");
            try
            {
                Assert.Contains("Target=/opt/sybeLix/selnoTo.exe", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ClientUninstallRemovesTheDesktopShortcutOf2016()
        {
            // The 2016 conversion leaves "sybeLix 2016.lnk" on the desktop; the client uninstaller removes it.
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonDesktopDirectory), "sybeLix 2016.lnk");
            InstallHelper.CreateDesktopShortcut("sybeLix 2016", "/opt/sybeLix/selnoTo.exe");
            try
            {
                InstallHelper2016.Uninstall2016ClientShortcuts();

                Assert.False(File.Exists(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
