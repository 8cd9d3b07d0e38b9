namespace weldeRel.Ext
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.ServiceModel;
    using weldeRel.Settings;
    using weldeRel.Util;
    using weldeRel.Classes;


    public static class ServerTaskClientExt
    {        
        /// <summary>
        /// this method will retrieve the client object for interfacing with the server communication
        /// </summary>
        /// <returns></returns>
        public static ServerTasksClient GetServerTaskClient()
        {
            try
            {
                var serverInfo = UserSettings.Instance.MostRecentServer;
                // A missing MostRecentServer raises an exception here, which is logged, and the
                // method returns null.
                return ServerTasksClient.CreateClient(serverInfo.Address, serverInfo.Port);
            }
            catch(Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "this should only happen when you are dealing with the qui editor");
            }

            // Callers must handle a null client.
            return null;
        }

        public static ServerTasksClient GetServerTaskClient(string ipAddress, int port)
        {
            try
            {
                return ServerTasksClient.CreateClient(ipAddress, port);
            }
            catch (Exception ex)
            {
                DebugLogger.WriteExceptionWithComments(ex, "this should only happen when you are dealing with the qui editor");
            }

            return null;
        }

        /// <summary>
        /// return a client to do operations on the client's computer
        /// </summary>
        /// <returns></returns>
        public static ClientTasksClient GetClientTaskClient()
        {
            try
            {
                return ClientTasksClient.CreateClient();
            }
            catch (Exception ex)
            {
                DebugLogger.WriteException(ex);
            }

            // Returns null when the client cannot be created.
            return null;
        }

        /// <summary>
        /// Closes the client, or aborts it when a failed call left its channel faulted, as Close
        /// throws then. A null client is left alone.
        /// </summary>
        public static void CloseOrAbort(this ICommunicationObject client)
        {
            if (client == null) return;
            if (client.State == CommunicationState.Faulted) client.Abort();
            else client.Close();
        }

        /// <summary>
        /// As CloseOrAbort, and a Close that still fails aborts the client, so nothing is thrown.
        /// </summary>
        public static void CloseOrAbortQuietly(this ICommunicationObject client)
        {
            try
            {
                client.CloseOrAbort();
            }
            catch (Exception)
            {
                client.Abort();
            }
        }

        /// <summary>
        /// this method will return true if the most recent server e-Reader connected to is the current execution machine
        /// </summary>
        /// <returns></returns>
        public static bool CheckIfServer()
        {
            string computer = Dns.GetHostName();

            var serverInfo = UserSettings.Instance.MostRecentServer;
            // With no recorded server, this machine is never treated as the server.
            if (serverInfo == null) return false;

            string serverAddress = serverInfo.Address;

            //run this first to catch the IP address
            List<IPAddress> addresses = new List<IPAddress>();
            // Checking resolved addresses first lets an IP-form server address match any local
            // interface or the IPv4 loopback.
            addresses.AddRange(Dns.GetHostAddresses(computer));
            addresses.Add(IPAddress.Loopback);
            if (addresses.Exists(i => i.ToString() == serverAddress))
            {
                return true;
            }

            // A host-name-form address matches the local machine name without regard to case.
            if (serverAddress.ToLower() == computer.ToLower())
            {
                return true;
            }
            
            if(serverAddress.ToLower() == "localhost" || serverAddress == "127.0.0.1")
            {
                return true;
            }

            return false;
        }
    }
}
