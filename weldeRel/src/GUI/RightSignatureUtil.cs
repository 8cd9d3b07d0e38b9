using System.ServiceModel;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Classes.RightSignature
{
    /// <summary>
    /// The RightSignature link of the server for the current user.
    /// </summary>
    public static class RightSignatureUtil
    {
        /// <summary>
        /// True when the server reports the account linked: its account status is empty. Any
        /// failure to ask counts as not set up.
        /// </summary>
        public static bool IsAccountSetup()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return string.IsNullOrEmpty(client.AccountStatus());
                }
                catch (EndpointNotFoundException ex)
                {
                    DebugLogger.WriteException(ex);
                }
                catch (FaultException<AldenoServerError> ex)
                {
                    AldenoUtil.RunServerErrorHandler(ex.Detail);
                }
                finally
                {
                    if (client != null)
                        client.Close();
                }
            }
            return false;
        }
    }
}
