/*
 * Keeps a workflow's permission list both as an XML string and as a list of permission models, and
 * converts between the two. LoadPermissions fetches the server's user list, then parses Xml and
 * turns each entry into either a group model or a model tied to a known user. SavePermissions
 * rebuilds Xml from the list. Callers edit Permissions between those two calls, and both methods
 * log failures instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using weldeRel.Classes;
using weldeRel.GUI;
using weldeRel.GUI.Client;
using System.ServiceModel;
using weldeRel.Classes.Data;
using weldeRel.Commands;
using weldeRel.Ext;
using weldeRel.Util;

namespace weldeRel.Data
{
    public class WorkflowPermissionsEditableModel : ITemplateDocPermissionsEditable
    {
        #region ITemplateDocPermissionsEditable Members

        public string Xml
        {
            get;
            set;
        }

        #endregion

        public WorkflowPermissionsEditableModel()
        {
            Permissions = new List<AldenoDocPermissionsModel>();
            // An empty Permissions element, so LoadPermissions on a fresh instance parses
            // successfully and adds nothing.
            Xml = "<Permissions />";
        }

        public string DisplayName { get; set;}
        public List<AldenoDocPermissionsModel> Permissions { get; set;}
        #region ITemplateDocPermissionsEditable Members
        public void LoadPermissions()
        {

            try
            {
                List<AldenoUser> allUsers = new List<AldenoUser>();
                using (ServerTasksClient client = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        // If either catch below runs, allUsers stays empty and every entry with a
                        // nonzero UserID is then skipped.
                        allUsers = new List<AldenoUser>(client.UserGetList(GetUserOptions.Both,true));
                    }
                    catch (EndpointNotFoundException e)
                    {
                        DebugLogger.WriteLine("AldenoDocClientDecorator", "Failed to talk to server in LoadPermissions");
                        DebugLogger.WriteException(e);
                    }
                    catch (FaultException<AldenoServerError> e)
                    {
                        AldenoUtil.RunServerErrorHandler(e.Detail);
                    }
                    finally
                    {
                        // Close, or Abort on a faulted channel, runs here. The using block still disposes the client afterwards.
                        client.CloseOrAbort();
                    }
                }
                XElement xml = XElement.Parse(Xml);
                foreach (XElement e in xml.Elements())
                {
                    // TryParse leaves 0 when the text is empty or not a number, so an unreadable
                    // UserID is handled as a group entry.
                    long userID = 0;
                    int pbf = 0;
                    string userName = string.Empty;
                    long.TryParse(e.ElementOrDummy("UserID").Value, out userID);
                    int.TryParse(e.ElementOrDummy("PBF").Value, out pbf);
                    userName = e.ElementOrDummy("UserName").Value;
                    AldenoDocPermissions permission = new AldenoDocPermissions(pbf);

                    permission.UserID = userID;
                    AldenoDocPermissionsModel data = null;
                    // A zero UserID builds a group model whose name and ID come from the stored
                    // XML rather than from the server.
                    if (permission.UserID == 0)
                    {
                        data = new CabinetPermissionsGroupModel();
                        data.User.Name = userName;
                        data.User.UserID = userID;
                        
                    }
                    else
                    {

                        AldenoUser userData = allUsers.Find(delegate(AldenoUser u)
                        {
                            return u.UserID == userID;
                        });

                        if (userData != null)
                        {
                            data = new AldenoDocPermissionsModel();


                            data.User = userData;
                        }
                    }
                    // Entries whose user is not in the server list are dropped, so a later
                    // SavePermissions writes Xml without them.
                    if (data == null)
                        continue;
                    data.Permissions = permission;
                    // Permissions is appended to and never cleared here, so loading twice
                    // duplicates entries.
                    Permissions.Add(data);
                }
            }
            catch (Exception e)
            {
                // A malformed Xml string ends up here; entries added before the failure stay in
                // Permissions.
                DebugLogger.WriteExceptionWithComments(e, "Loading Permissions");

            }
        }

        public void SavePermissions()
        {
            try
            {
                // Element names match those LoadPermissions reads, and PBF holds the integer value
                // of PermissionFlag so it can be passed back to the AldenoDocPermissions
                // constructor.
                XElement x = new XElement("Permissions");
                foreach (var item in Permissions)
                {
                    x.Add(new XElement("Permission",
                                new XElement("UserID", item.Permissions.UserID),
                                new XElement("UserName", item.User.Name),
                                new XElement("PBF", (int)item.Permissions.PermissionFlag)));
                }
                // Xml is assigned only after the whole list is built, so if any item throws, for
                // instance one whose User is null, Xml keeps its previous value.
                Xml = x.ToString();
            }
            catch (Exception e)
            {
                DebugLogger.WriteExceptionWithComments(e, "Saving Permissions");
            }
        
        }

        #endregion


    }
}
