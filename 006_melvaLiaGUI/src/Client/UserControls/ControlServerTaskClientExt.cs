using System.Windows.Controls;

using weldeRel.Ext;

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
    }
}
