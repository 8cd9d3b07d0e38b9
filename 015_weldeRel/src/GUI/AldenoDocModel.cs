using System;
using System.Collections.Generic;
using System.ServiceModel;
using weldeRel.Commands;
using weldeRel.Data;
using weldeRel.Ext;
using weldeRel.GUI.Client;
using weldeRel.Util;

namespace weldeRel.GUI
{
    /// <summary>
    /// A drawer, folder or file as the client's pages show it.
    /// </summary>
    public class AldenoDocModel : DocModelBase
    {
        private List<AldenoDocPermissionsModel> _permissions;

        public AldenoDocModel(AldenoDoc doc)
        {
            Doc = doc;
        }

        public List<AldenoDocPermissionsModel> Permissions
        {
            get { return _permissions; }
            set
            {
                if (_permissions != value)
                {
                    _permissions = value;
                    Changed("Permissions");
                }
            }
        }

        public DateTime DateCreated
        {
            get { return Doc.DateCreated; }
        }

        public DateTime DateModified
        {
            get { return Doc.DateModified; }
        }

        /// <summary>
        /// The folders from the cabinet down to the item, as the server names them; empty when the
        /// server cannot be asked.
        /// </summary>
        public string GetLogicalPath()
        {
            using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
            {
                try
                {
                    return client.DocGetLogicalPath(DocID);
                }
                catch (EndpointNotFoundException exception)
                {
                    DebugLogger.WriteLine("AldenoDocModel", "Failed to talk to server in GetLogicalPath()");
                    DebugLogger.WriteException(exception);
                }
                catch (FaultException<AldenoServerError> exception)
                {
                    AldenoUtil.RunServerErrorHandler(exception.Detail);
                }
            }
            return String.Empty;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
