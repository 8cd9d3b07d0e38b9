// Stand-in for the product's own server (not in the tree, can't be had): the workflow operations
// the client calls whatever its licence: the workflow items of the main window's minute check and
// workflow area, and the alerts of the item the details pane shows, on the in-memory store.
using System;
using System.Collections.Generic;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Data;

namespace ProductServer
{
    public partial class ServerTasksService
    {
        #region Workflow items

        /// <summary>
        /// The docs that meet the condition, deleted ones too, by name; each with the user's rights
        /// on it and, as the client reads it, DeletedByUserID -1 while it is not deleted.
        /// </summary>
        private List<AldenoDoc> WorkflowItems(long currentUserID, Func<AldenoDoc, bool> condition)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Docs.Values.Where(condition).OrderBy(d => d.DisplayName, StringComparer.OrdinalIgnoreCase).Select(d =>
                {
                    var item = Output(d, currentUserID);
                    if (item.DateDeleted == default(DateTime))
                    {
                        item.DeletedByUserID = -1;
                    }
                    return item;
                }).ToList();
            }
        }

        /// <summary>
        /// The items assigned to the user.
        /// </summary>
        public List<AldenoDoc> DocGetUserAssignedWorkflowItems(long currentUserID)
        {
            return WorkflowItems(currentUserID, d => d.UserAssignedID == currentUserID);
        }

        /// <summary>
        /// The items the user owns (tracks) while they are assigned.
        /// </summary>
        public List<AldenoDoc> DocGetUserTrackedWorkflowItems(long currentUserID)
        {
            return WorkflowItems(currentUserID, d => d.UserOwnerID == currentUserID && d.UserAssignedID > 0);
        }

        /// <summary>
        /// The items the user owns that are no longer assigned: finished.
        /// </summary>
        public List<AldenoDoc> DocGetUserFinishedWorkflowItems(long currentUserID)
        {
            return WorkflowItems(currentUserID, d => d.UserOwnerID == currentUserID && d.UserAssignedID == -1);
        }

        #endregion

        #region Alerts

        /// <summary>
        /// The doc's alerts, pending and finished, by date.
        /// </summary>
        public List<AldenoAlert> GetAlertsForDoc(long currentUserID, long docId)
        {
            RequireSession(currentUserID);
            lock (_store.Lock)
            {
                return _store.Alerts.Where(a => a.DocID == docId).OrderBy(a => a.Date).Select(ProductServerStore.Copy).ToList();
            }
        }

        #endregion
    }
}
