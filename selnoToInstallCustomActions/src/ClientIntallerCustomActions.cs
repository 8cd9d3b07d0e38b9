/*
 * Before installation, copies each file listed in InstallerUtil.FilesToPreserve inside the
 * "targetdir" context parameter to the same path plus ".bak". If a copy throws, it logs the
 * exception, calls FileLockUtil to unlock the file and retries once; a second failure escapes
 * OnBeforeInstall.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using weldeRel.Classes.Util;
using weldeRel.Classes.Util.Install;
using weldeRel.Util;

namespace selnoToInstallCustomActions
{
    [RunInstaller(true)]
    public class ClientIntallerCustomActions : Installer
    {
        /// <summary>
        /// Created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        public ClientIntallerCustomActions()
        {
            InitializeComponent();
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            string targetDir = Context.Parameters["targetdir"];
            InstallerUtil.FilesToPreserve.ForEach(filename =>
                                                      {
                                                          string fileToCopy = Path.Combine(targetDir, filename);
                                                          // An existing backup is never overwritten, so a
                                                          // backup left by an earlier run survives; names with
                                                          // no file present are skipped. Example: targetdir
                                                          // C:\App with settings.xml gives
                                                          // C:\App\settings.xml.bak.
                                                          if (!File.Exists(fileToCopy + ".bak") && File.Exists(fileToCopy))
                                                          {
                                                              try
                                                              {
                                                                  File.Copy(fileToCopy, fileToCopy + ".bak");
                                                              }
                                                              catch (System.Exception ex)
                                                              {
                                                                  DebugLogger.WriteExceptionWithComments(ex, "Cannot copy " + fileToCopy + " file, trying to unlock it");
                                                                  FileLockUtil.CheckAndUnlockFile(fileToCopy);
                                                                  File.Copy(fileToCopy, fileToCopy + ".bak");
                                                              }

                                                          }
                                                      });

            // Runs only after every backup attempt, so the base BeforeInstall handling starts with
            // the files already saved.
            base.OnBeforeInstall(savedState);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on explicit disposal and only if InitializeComponent
            // created it.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
