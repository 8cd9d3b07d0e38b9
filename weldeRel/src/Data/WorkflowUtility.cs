/*
 * Decides whether a user may take a workflow action on a document by comparing the user's id with
 * the document's assignee, owner and admin ids.
 */
using System;
using System.Runtime.Serialization;

namespace weldeRel.Data
{
    [DataContract(Name = "WorkflowUtility", Namespace = "ServerTasks")]
    public static class WorkflowUtility
    {
        /// <summary>
        /// Determines if the passed in user has rights to perform the actions specified.
        /// </summary>
        public static bool UserHasRights(long currentUserID, AldenoDoc doc, WorkflowRight action)
        {
            //psuedo admins can do anything
            if (action == WorkflowRight.Finish)
            {
                // Finish is denied to everyone, admin included, while no user is assigned (-1). On
                // an assigned document the admin passes and others fall through to the owner
                // check.
                if (doc.UserAssignedID == -1)
                {
                    return false;
                }
                if (currentUserID == AldenoUser.UserID_Admin)
                    return true;
            }
            else if (doc.UserAssignedID == -1 || currentUserID == AldenoUser.UserID_Admin)
            {
                // For every other right, an unassigned document or the admin user passes at once.
                return true;
            }

            bool rights = true;

            #region Check rights
            if (action == WorkflowRight.View || action == WorkflowRight.CheckOut || action == WorkflowRight.Edit)
            {
                if (currentUserID != doc.UserAssignedID)
                {
                    rights = false;
                }
            }
            else if (action == WorkflowRight.Assign || action == WorkflowRight.Finish)
            {
                // Assign and Finish pass for the owner or the assignee. For example, a non-admin
                // user 7 on a document owned by 7 and assigned to 9 may Finish but not View.
                if (currentUserID != doc.UserOwnerID && currentUserID != doc.UserAssignedID)
                {
                    rights = false;
                }
            }
            else
            {
                // This is reached only for a non-admin on an assigned document.
                throw new NotImplementedException(String.Format("WorkflowAction '{0}' has not been implemented.", action.ToString()));
            }
            #endregion

            return rights;
        }

    }
}
