using System;
using IWshRuntimeLibrary;

namespace weldeRel.Install
{
    /// <summary>
    /// Creates a Windows shortcut (.lnk) through the Windows Script Host.
    /// </summary>
    public static class ShortcutCreator
    {
        /// <summary>
        /// Null or empty optional values are left unset on the shortcut.
        /// </summary>
        public static void Create(string shortcutPath, string targetPath, string arguments, string workingDirectory,
            string description, string hotkey, string iconPath)
        {
            if (!shortcutPath.EndsWith(".lnk", StringComparison.OrdinalIgnoreCase))
            {
                shortcutPath += ".lnk";
            }
            var shell = new IWshShell_ClassClass();
            var shortcut = (IWshShortcut)((IWshShell)shell).CreateShortcut(shortcutPath);
            shortcut.TargetPath = targetPath;
            if (!String.IsNullOrEmpty(arguments))
            {
                shortcut.Arguments = arguments;
            }
            if (!String.IsNullOrEmpty(workingDirectory))
            {
                shortcut.WorkingDirectory = workingDirectory;
            }
            if (!String.IsNullOrEmpty(description))
            {
                shortcut.Description = description;
            }
            if (!String.IsNullOrEmpty(hotkey))
            {
                shortcut.Hotkey = hotkey;
            }
            if (!String.IsNullOrEmpty(iconPath))
            {
                shortcut.IconLocation = iconPath;
            }
            shortcut.Save();
        }
    }
}
