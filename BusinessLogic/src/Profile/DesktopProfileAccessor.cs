/*
 * Loads profiles, profile attributes and document profiles from the filing server, and saves
 * profiles back to it. Each method builds a fresh ServerTasksClient from the shared
 * ServerConnection address and port and uses it for a single request. Most failures are logged and
 * then rethrown, some wrapped in CommunicationException; GetProfileByName passes its errors
 * straight through. GetDocProfileBatch calls GetDocProfile once per ID, and GetNoProfile tries
 * GetProfileByName before falling back to GetProfileById.
 */
using weldeRel.Data.Profiling;
using System.Collections.Generic;
using System;
using DataAccess.EntityModel;
using weldeRel.Data;
using System.ServiceModel.Description;
using weldeRel.Commands;
using weldeRel.Ext;
using System.Linq;
using ZonalOcrLogger;
using System.ServiceModel;

namespace BusinessLogic.Profile
{
    /// <summary>
    /// Reads and saves profiles through the filing server client, opening a new connection for each
    /// call.
    /// </summary>
    public class DesktopProfileAccessor : ProfileAccessor
    {
        /// <summary>
        /// This profile ID is left out of GetAllProfiles when skipDefault is true.
        /// </summary>
        private const int DefaultProfileId = 2;
        public override weldeRel.Data.Profiling.AldenoProfile GetProfileById(long profileId)
        {
            // The using block disposes the client whether the call returns or throws.
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    return client.GetProfile(profileId);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    // The original exception is logged but not attached to the one thrown.
                    throw new CommunicationException(string.Format("Can not connect to sybeLixClient."));
                }
            }
        }

        public override weldeRel.Data.Profiling.AldenoProfile GetDocProfile(long docId)
        {
            // The method returns null only if the server's reply itself is null, because any
            // failure throws instead.
            weldeRel.Data.Profiling.AldenoProfile profile = null;
            using(ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // Every other error is logged and rethrown as a CommunicationException
                    // carrying the server address and port.
                    profile = client.DocGetProfileData(docId, -1);
                }
                catch (EndpointNotFoundException e)
                {
                    Logger.Error(e);
                    // This catch must come before the general Exception catch; it keeps the inner
                    // exception and adds the address and port to the message.
                    throw new CommunicationException(string.Format("Could not find server {0}:{1}", ServerConnection.Address, ServerConnection.Port), e);
                }
                catch (FaultException<AldenoServerError> fe)
                {
                    Logger.Error(fe);
                    // A server fault carries an AldenoServerError detail, and its Error text
                    // becomes the message of a plain Exception, so callers that catch only
                    // CommunicationException will not catch this one.
                    throw new Exception(string.Format("Exception returned from server: {0}", fe.Detail.Error.ToString()));
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    throw new CommunicationException(string.Format("Error communicating with server {0}:{1}", ServerConnection.Address, ServerConnection.Port), e);
                }
                finally
                {
                    // The finally block runs after the assignment or after any of the throws
                    // above, and then the using block disposes the client.
                    client.CloseOrAbortQuietly();
                }
            }
           
            return profile;
        }

        /// <summary>
        /// Makes one server round trip per ID, and the results keep the order of docIds.
        /// </summary>
        public override List<weldeRel.Data.Profiling.AldenoProfile> GetDocProfileBatch(List<long> docIds)
        {
            List<weldeRel.Data.Profiling.AldenoProfile> profiles = new List<weldeRel.Data.Profiling.AldenoProfile>();
            foreach(var id in docIds)
            {
                // A failure on any ID throws out of the loop and the partial list is lost; a null
                // profile is still added, so positions stay aligned with docIds.
                profiles.Add(GetDocProfile(id));
            }
            return profiles;
        }

        public override weldeRel.Data.Profiling.AldenoProfile GetProfileByName(string name)
        {
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                // There is no try/catch here, so errors reach the caller unlogged and unwrapped; a
                // null result is what lets GetNoProfile fall back.
                return client.GetProfileByName(name);
            }
        }

        public override IEnumerable<weldeRel.Data.Profiling.AldenoProfile> GetAllProfiles(bool skipDefault = true)
        {
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    var result = client.DocGetAllProfiles();

                    if (skipDefault)
                    {
                        // For example, profiles with IDs 1, 2 and 5 come back as 1 and 5; ToList
                        // runs the filter at once and returns a concrete list.
                        result = result.Where(p => p.ProfileID != DefaultProfileId).ToList();
                    }

                    return result;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw ex;
                }
            }
        }

        public override IEnumerable<weldeRel.Data.Profiling.AldenoAttribute> GetAllAttributes()
        {
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    var aldenoAttributes = client.DocGetAllAttributes();

                    // A null reply is turned into an empty list, so callers can enumerate the
                    // result without a null check.
                    return aldenoAttributes != null ? aldenoAttributes.ToList() : new List<weldeRel.Data.Profiling.AldenoAttribute>();
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw ex;
                }
            }
        }

        public override void SaveProfile(weldeRel.Data.Profiling.AldenoProfile profile)
        {
            // The check runs before any connection is opened, so an empty or null name never
            // reaches the server; a null profile throws a NullReferenceException here.
            if (string.IsNullOrEmpty(profile.DisplayName))
            {
                throw new Exception("DisplayName of the Profile is empty");
            }
            using (ServerTasksClient client = ServerTasksClient.CreateClient(ServerConnection.Address, ServerConnection.Port))
            {
                try
                {
                    // The connection is tested before saving, so a broken link fails before the
                    // save call.
                    client.ServerTestConnection();

                    var newProfile = client.DocSaveProfile(profile);
                    // The server's ID is written back into the profile the caller passed in, so an
                    // unsaved profile gets its new ID.
                    profile.ProfileID = newProfile.ProfileID;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    throw ex;
                }
            }
        }

        public override weldeRel.Data.Profiling.AldenoProfile GetNoProfile()
        {
            // The exact name is tried first; if no profile has that name, the fixed
            // DefaultProfileId is used, and a failure there surfaces as a CommunicationException.
            var profile = GetProfileByName("No profile");
            if (profile == null)
            {
                profile = GetProfileById(DefaultProfileId);
            }

            return profile;
        }
    }
}
