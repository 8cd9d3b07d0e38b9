using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Threading;
using weldeRel.Ext;
using weldeRel.Install;
using weldeRel.Data;

namespace weldeRel.Classes.Util
{
    public class SelnoToLauncher
    {
        private const int clientLaunchAttempts = 30;

        private static bool IsSelnoToRunning()
        {
            try
            {
                // If the process list cannot be read, the client is treated as not running, which
                // leads to an attempt to start it.
                return (Process.GetProcessesByName("selnoTo").Length >= 1);
            }
            catch
            {
                return false;
            }
        } //private static bool IsSelnoToRunning()

        private static bool StartSelnoTo()
        {
            bool isStarted = false;
            try
            {
                AldenoInstalls.Instance.Client.DetectInstall();

                string clientPath = Path.Combine(AldenoInstalls.Instance.Client.InstallDir, "selnoTo.exe");
                Process.Start(clientPath);
                isStarted = true;
            }
            catch
            {
                isStarted = false;
            }

            return isStarted;
        } //private static bool StartSelnoTo()

        /// <summary>
        /// Launch client and access the ClientTasks method(s) within the action 
        /// </summary>
        /// <param name="callBackMethod"></param>
        public static bool LaunchClient(Action<ClientTasksClient> callBackMethod)
        {
            // 1. If the Client is not running
            if (!IsSelnoToRunning())
            {
                // 2. Start the client
                if (!StartSelnoTo())
                {
                    return false;
                }
            }

            int launchWaitCnt = 0;
            do
            {
                try
                {
                    ++launchWaitCnt;
                    // The connection is retried once a second, up to 30 times, while the started
                    // client comes up: the callback runs again only when its call found no client
                    // listening. Any other failure returns false, so its work is done at most once.
                    using (ClientTasksClient client = ServerTaskClientExt.GetClientTaskClient())
                    {
                        try
                        {
                            callBackMethod(client);
                        }
                        catch (System.ServiceModel.EndpointNotFoundException)
                        {
                            // Aborted, so that closing the faulted proxy does not hide this exception.
                            client.Abort();
                            throw;
                        }
                        return true;
                    }
                }
                catch (System.ServiceModel.EndpointNotFoundException)
                {
                    Thread.Sleep(1000);
                }
                catch
                {
                    return false;
                }
            } while (launchWaitCnt < clientLaunchAttempts);

            return false;

        } //public static bool LaunchClient(Action<ClientTasksClient> callBackMethod)
    } //public class SelnoToLauncher
}
