/*
 * Holds one process-wide manager that picks a profile accessor for the login mode (desktop, Utopia
 * or online) and forwards every profile query and save to it. GetInstance with a mode must run
 * before the parameterless GetInstance, which throws while no instance exists. The mode given
 * first fixes the accessor for the rest of the process; later calls with another mode get the
 * existing manager unchanged.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using BusinessLogic.Enums;
using DataAccess.EntityModel;
using weldeRel.Classes;
using weldeRel.Commands;
using weldeRel.Data.Profiling;
using ZonalOcrLogger;

namespace BusinessLogic.Profile
{
    public class ProfileAccessorManager
    {
        /// <summary>
        /// Shared instance; stays null until GetInstance(LoginMode) is first called.
        /// </summary>
        private static ProfileAccessorManager profileAccessorManager;

        private ProfileAccessor profileAccessor { get; set; } 

        /// <summary>
        /// Only the Express accessor takes a caching setting; for other accessors the call does
        /// nothing.
        /// </summary>
        public void SetShouldCache(bool shouldCache)
        {
            if (profileAccessor is ExpressProfileAccessor)
            {
                (profileAccessor as ExpressProfileAccessor).SetShouldCache(shouldCache);
            }
        }

        /// <summary>
        /// Each mode maps to one accessor type; a mode matching none leaves the accessor null.
        /// </summary>
        private ProfileAccessorManager(LoginMode loginMode)
        {
            if (loginMode == LoginMode.Desktop)
            {
                profileAccessor = new DesktopProfileAccessor();
            }

            if (loginMode == LoginMode.Utopia)
            {
                profileAccessor = new ExpressProfileAccessor();
            }

            if (loginMode == LoginMode.AldenoOnline)
            {
                profileAccessor = new OnlineProfileAccessor();
            }
        }
        

        public static ProfileAccessorManager GetInstance(LoginMode loginMode)
        {
            // The mode is only read on first creation, so for example GetInstance(Desktop)
            // followed by GetInstance(Utopia) returns the desktop-backed manager.
            if (profileAccessorManager == null)
            {
                profileAccessorManager = new ProfileAccessorManager(loginMode);
            }
            return profileAccessorManager;
        }

        public static ProfileAccessorManager GetInstance()
        {
            if (profileAccessorManager == null)
            {
                throw new Exception("please initialize profileAccessorManager object before using it");
            }
            return profileAccessorManager;
        }


        public IEnumerable<AldenoProfile> GetAllProfiles(bool skipDefault = true)
        {
            return profileAccessor.GetAllProfiles(skipDefault);
        }

        public IEnumerable<AldenoAttribute> GetAllAttributes()
        {
            return profileAccessor.GetAllAttributes();
        }

        public AldenoProfile GetProfileById(long profileId)
        {
            return profileAccessor.GetProfileById(profileId);
        }

        public AldenoProfile GetDocProfile(long docId)
        {
            return profileAccessor.GetDocProfile(docId);
        }

        public AldenoProfile GetProfileByName(string name)
        {
            return profileAccessor.GetProfileByName(name);
        }

        public void PopulateProfileValues(Form form, AldenoProfile profile)
        {
            profileAccessor.PopulateProfileValues(form, profile);
        }

        /// <summary>
        /// These methods forward to the accessor chosen at creation, so their behavior depends on
        /// the login mode.
        /// </summary>
        public AldenoProfile SyncFormProfile(Form form)
        {
            return profileAccessor.SyncFormProfile(form);
        }

        public void SaveProfile(AldenoProfile profile)
        {
            profileAccessor.SaveProfile(profile);
        }

        public bool CheckDocProfileValues(AldenoProfile profile, Dictionary<long, string> profileValues)
        {
            return profileAccessor.CheckDocProfileValues(profile, profileValues);
        }

        /// <summary>
        /// profileNameTemplate is passed on unchanged; how a name is built from it is up to the
        /// accessor.
        /// </summary>
        public AldenoProfile RestoreProfile(Form form, string profileNameTemplate)
        {
            return profileAccessor.RestoreProfile(form, profileNameTemplate);
        }

        public AldenoProfile GetNoProfile()
        {
            return profileAccessor.GetNoProfile();
        }
    }
}
