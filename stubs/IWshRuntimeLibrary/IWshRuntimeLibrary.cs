// Stands in for the Windows Script Host COM interop (IWshRuntimeLibrary, wshom.ocx), which is a
// Windows COM library and not served here. Plain stand-in: it keeps the members the product calls
// (CreateShortcut, TargetPath, Arguments, WorkingDirectory, Description, Hotkey, IconLocation, Save).
// Save hands the shortcut to the Windows Script Host (WScript.Shell, late bound) on Windows;
// elsewhere it writes the shortcut's fields as a small text file, since a .lnk needs the Windows shell.
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string WorkingDirectory { get; set; }
        string Description { get; set; }
        string Hotkey { get; set; }
        string IconLocation { get; set; }
        void Save();
    }

    public interface IWshShell
    {
        object CreateShortcut(string PathLink);
    }

    public class IWshShell_ClassClass : IWshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }
    }

    public class WshShell : IWshShell_ClassClass
    {
    }

    internal class WshShortcut : IWshShortcut
    {
        public WshShortcut(string fullName) { FullName = fullName; }
        public string FullName { get; private set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string Description { get; set; }
        public string Hotkey { get; set; }
        public string IconLocation { get; set; }

        public void Save()
        {
            Type shellType = Environment.OSVersion.Platform == PlatformID.Win32NT ? Type.GetTypeFromProgID("WScript.Shell") : null;
            if (shellType != null)
            {
                object shell = Activator.CreateInstance(shellType);
                object shortcut = shellType.InvokeMember("CreateShortcut", BindingFlags.InvokeMethod, null, shell, new object[] { FullName });
                Type shortcutType = shortcut.GetType();
                Set(shortcutType, shortcut, "TargetPath", TargetPath);
                Set(shortcutType, shortcut, "Arguments", Arguments);
                Set(shortcutType, shortcut, "WorkingDirectory", WorkingDirectory);
                Set(shortcutType, shortcut, "Description", Description);
                Set(shortcutType, shortcut, "Hotkey", Hotkey);
                Set(shortcutType, shortcut, "IconLocation", IconLocation);
                shortcutType.InvokeMember("Save", BindingFlags.InvokeMethod, null, shortcut, null);
                return;
            }

            var sb = new StringBuilder();
            sb.AppendLine("[Shortcut]");
            sb.AppendLine("Target=" + TargetPath);
            sb.AppendLine("Arguments=" + Arguments);
            sb.AppendLine("WorkingDirectory=" + WorkingDirectory);
            sb.AppendLine("Description=" + Description);
            sb.AppendLine("IconLocation=" + IconLocation);
            File.WriteAllText(FullName, sb.ToString());
        }

        private static void Set(Type type, object target, string property, string value)
        {
            if (value != null)
            {
                type.InvokeMember(property, BindingFlags.SetProperty, null, target, new object[] { value });
            }
        }
    }
}
