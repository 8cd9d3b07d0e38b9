/*
 * Checks that an AP profile on the server has the attributes an integration needs, and returns a
 * localized error message or an empty string. It takes a profile id from the argument or from the
 * server settings, fetches the profile through a server task client, and looks up nine required
 * attributes by display name. A caller treats an empty result as "no error to show".
 */
using System;
using System.ServiceModel;
using weldeRel.Ext;
using weldeRel.Util;
using weldeRel.Commands;
using weldeRel.Settings;
using System.Windows;
using weldeRel.Data.Profiling;

namespace weldeRel.Classes
{
    public class AccpacIntegration
    {
        public static String GetApProfileErrors(long selectedProfileId = -1)
        {
            // An id above zero wins. Otherwise, for -1, 0 or any negative value, it falls back to
            // the stored profile id in the settings for the most recent server's port. For
            // example, passing 0 with a stored id of 7 checks profile 7.
            long selectedProfile = selectedProfileId > 0 ? selectedProfileId : ServerSettings.GetInstance(UserSettings.Instance.MostRecentServer.Port).AccpacApProfileId;
            // If neither source gives a positive id, no server call is made and the result is
            // empty.
            if (selectedProfile > 0)
            {
                using (var tasks = ServerTaskClientExt.GetServerTaskClient())
                {
                    try
                    {
                        var profile = tasks.GetProfile(selectedProfile);
                        if (profile != null)
                        {
                            // Attributes are matched by DisplayName ignoring case, so "document
                            // number" also matches. A missing attribute leaves its variable null.
                            var docNum = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Document Number", true) == 0);
                            var docTotal = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Document Total", true) == 0);
                            var docDate = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Document Date", true) == 0);
                            var vendorNum = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Vendor Number", true) == 0);
                            var vendorName = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Vendor Name", true) == 0);
                            var remitLocation = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Remit Location", true) == 0);
                            var poNum = profile.Attributes.Find(a => String.Compare(a.DisplayName, "PO Number", true) == 0);
                            var selectCheckDate = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Check Date", true) == 0);
                            var selectCheckNumber = profile.Attributes.Find(a => String.Compare(a.DisplayName, "Check Number", true) == 0);
                            // All nine names must be present. Any single missing one returns the
                            // same resource message, without saying which was missing.
                            if ((docNum == null)||(docTotal == null) || (vendorNum == null) || (vendorName == null) ||
                                (docDate == null)||(remitLocation == null) || (poNum == null) || 
                                (selectCheckDate == null) || (selectCheckNumber == null))
                                return ResourceUtility.RetrieveResource("ProfileDoesNotHaveCorrectAttributes");
                        }
                        else
                        {
                            return ResourceUtility.RetrieveResource("ProfileNotFound");
                        }                        
                    }
                    catch (EndpointNotFoundException ex)
                    {
                        // Connection failures, server faults and other errors produce no message.
                        // Each one falls through to the empty-string return below, the same result
                        // as a valid profile.
                        DebugLogger.WriteException(ex);
                    }
                    catch (FaultException<AldenoServerError> ex)
                    {
                        // A server fault's typed detail goes to the shared server error handler
                        // instead of the debug log.
                        AldenoUtil.RunServerErrorHandler(ex.Detail);
                    }
                    catch (Exception ex)
                    {
                        DebugLogger.WriteException(ex);
                    }
                    finally
                    {
                        if (tasks != null)
                        {
                            tasks.Close();
                        }
                    }

                }
            }
            // Reached on success, when no usable profile id exists, and after any caught
            // exception.
            return String.Empty;
        }
    }
}
