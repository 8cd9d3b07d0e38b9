using System;
using System.ServiceModel;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.GUI
{
    /// <summary>
    /// One call to the server the way the view models make it: a lost connection is logged, a
    /// server fault goes to the shared error handler, and the client is closed afterwards.
    /// </summary>
    internal static class GuiServer
    {
        public static T Call<T>(string caller, Func<ServerTasksClient, T> call, T fallback)
        {
            return Run(caller, "Failed to talk to server", call, fallback);
        }

        public static bool Call(string caller, Action<ServerTasksClient> call)
        {
            return Call(caller, c => { call(c); return true; }, false);
        }

        /// <summary>
        /// As Call, but a lost connection is logged with the name of the calling method.
        /// </summary>
        public static T CallIn<T>(string caller, string method, Func<ServerTasksClient, T> call, T fallback)
        {
            return Run(caller, "Failed to talk to server in " + method, call, fallback);
        }

        public static bool CallIn(string caller, string method, Action<ServerTasksClient> call)
        {
            return CallIn(caller, method, c => { call(c); return true; }, false);
        }

        private static T Run<T>(string caller, string lostMessage, Func<ServerTasksClient, T> call, T fallback)
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return call(client);
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteLine(caller, lostMessage);
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    client.CloseOrAbort();
                }
            }
            return fallback;
        }
    }
}
