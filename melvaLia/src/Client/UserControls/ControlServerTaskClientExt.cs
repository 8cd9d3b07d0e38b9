using System;
using System.ServiceModel;
using System.Windows.Controls;

using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.Util;

namespace melvaLia.GUI.Client.UserControls
{
    /// <summary>
    /// Lets a control open a server client as this.GetServerTaskClient(); the client is the one
    /// ServerTaskClientExt opens for the most recent server (null when none can be created).
    /// </summary>
    internal static class ControlServerTaskClientExt
    {
        public static ServerTasksClient GetServerTaskClient(this UserControl control)
        {
            return ServerTaskClientExt.GetServerTaskClient();
        }

        /// <summary>
        /// Runs one call on a fresh server client (nothing when none can be created): a lost
        /// connection is logged under the control's name, a server fault goes to the shared handler.
        /// </summary>
        public static void CallServer(this UserControl control, string caller, Action<ServerTasksClient> call)
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                if (client == null)
                    return;
                try
                {
                    call(client);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine(control.GetType().Name, "Failed to talk to server in " + caller);
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
            }
        }
    }
}
