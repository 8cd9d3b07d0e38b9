/*
 * Shuts the application down in a fixed order: it waits for running tasks to cancel, stops folder
 * watching and deletes temp data, then disposes the task list, logs out, cleans up view models and
 * closes the log.
 */
using DrarivanFormsApi;
using BusinessLogic.Login;
using ZonalOCR.Peripherals;
using ZonalOCR.ViewModels;

namespace ZonalOCR.Helpers
{
    public class ClearResourcesHelper
    {
        public static void ClearOnExit()
        {
            TasksList.Instance.WaitCancel();
            FolderWatcherManager.GetInstance().Stop();
            RemoveTempDataHelper.RemoveTempData();
            TasksList.Instance.Dispose();
            OnlineLoginManager.Logout();
            ViewModelLocator.Cleanup();
            LogHelper.Close();
        }
    }
}
