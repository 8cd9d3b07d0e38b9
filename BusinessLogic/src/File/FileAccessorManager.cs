/*
 * Holds one process-wide FileAccessor chosen by login mode and forwards both store calls to it.
 * The first GetInstance(loginMode) call fixes the mode, and later calls with any mode return that
 * same instance. The parameterless GetInstance throws until one of those calls has run.
 */
using System;
using BusinessLogic.Enums;
using weldeRel.Data;
using weldeRel.Data.Profiling;

namespace BusinessLogic.File
{
    public class FileAccessorManager
    {
        private FileAccessor fileAccessor;
        static FileAccessorManager fileAccessorManager;

        public static FileAccessorManager GetInstance(LoginMode loginMode){
            if(fileAccessorManager == null){
                fileAccessorManager = new FileAccessorManager(loginMode);
            }
            return fileAccessorManager;
        }

        public static FileAccessorManager GetInstance()
        {
            if (fileAccessorManager == null)
            {
                throw new Exception("please initialize fileAccessorManager object before using it");
            }
            return fileAccessorManager;
        }

        /// <summary>
        /// Desktop maps to the desktop accessor, AldenoOnline to the online one and Utopia to the
        /// Express one. Any other value assigns none.
        /// </summary>
        public FileAccessorManager(LoginMode loginMode){
            if(loginMode == LoginMode.Desktop){
                fileAccessor = new DesktopFileAccessor();
            }
            if(loginMode == LoginMode.AldenoOnline){
                fileAccessor = new OnlineFileAccessor();
            }
            if(loginMode == LoginMode.Utopia){
                fileAccessor = new ExpressFileAccessor();
            }
        }
        public void StoreFileWithDialog(string file, AldenoProfile profile, string defaultPath = ""){
            fileAccessor.StoreFileWithDialog(file, profile, defaultPath);
        }

        public bool StoreFileWithoutDialog(string file, AldenoProfile profile,  AldenoDoc doc, StoreFileOptions options)
        {
            return fileAccessor.StoreFileWithoutDialog(file, profile, doc, options);
        }
    }
}
