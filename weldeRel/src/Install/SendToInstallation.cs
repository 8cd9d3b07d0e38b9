/*
 * Adds or removes a shortcut in the user's Send To folder that points at a program in the client
 * installation directory. Installation state is simply whether the shortcut file exists. The
 * shortcut path and description are computed once from resources when the type is first used.
 */
using System;
using System.IO;
using weldeRel.Ext;
using weldeRel.Util;
using IWshRuntimeLibrary;

namespace weldeRel.Install 
{
    class SendToInstallation : Installation 
    {
        public static string EFILESENDTO = ResourceUtility.RetrieveResource("SendToSybeLix5Name") + ".lnk";
        public static string SENDTO_EXE = "welnevio.exe";
        public static string SENDTO_DESCRIPT = ResourceUtility.RetrieveResource("SendToSybeLix");
        public static string SENDTO_ICO = "aldeno_blue.ico";
        public static string SENDTO_LNK = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SendTo), EFILESENDTO);

        public override bool Install() 
        {
            DetectInstall();
            if (!Installed) 
            {
                try 
                {
                    var shell = new IWshShell_ClassClass();
                    var shortcut = (IWshShortcut)((IWshShell) shell).CreateShortcut(SENDTO_LNK);
                    // This is plain concatenation, so the client InstallDir as currently held must
                    // end with a path separator; Install does not refresh the client detection
                    // itself.
                    shortcut.TargetPath = AldenoInstalls.Instance.Client.InstallDir + SENDTO_EXE;
                    shortcut.Description = SENDTO_DESCRIPT;
                    shortcut.IconLocation = AldenoInstalls.Instance.Client.InstallDir + SENDTO_ICO;
                    shortcut.Save();
                    return true;
                } 
                catch (Exception e) 
                {
                    DebugLogger.WriteExceptionWithComments(e, "Send To Shortcut installation failed");
                    return false;
                }
            }
            // An existing shortcut counts as success and is left unchanged.
            return true;
        }

        public override bool Uninstall() 
        {
            if (File.Exists(SENDTO_LNK)) 
            {
                File.Delete(SENDTO_LNK);
                DetectInstall();
                return true;
            }
            // False means there was no shortcut to remove.
            return false;
        }

        public override void DetectInstall() 
        {
            Installed = File.Exists(SENDTO_LNK);
        }
    }
}
