/*
 * Links a document to its parent profile and fills that profile's values from a form, through the
 * given profile accessor.
 */
using BusinessLogic.Profile;
using DataAccess.EntityModel;
using weldeRel.Data;

namespace BusinessLogic.Helpers
{
    internal static class AldenoDocHelper
    {
        public static void SaveProfileFieldsInAldenoDoc(ProfileAccessor profileAccessor, long? parentProfileId, Form form, AldenoDoc aldenoDoc)
        {
            // Without a profile id or a form, the document is left untouched, not cleared.
            if (parentProfileId == null || form == null)
            {
                return;
            }
            aldenoDoc.ProfileID = parentProfileId.Value;
            aldenoDoc.Profile = profileAccessor.GetProfileById(parentProfileId.Value);
            profileAccessor.PopulateProfileValues(form, aldenoDoc.Profile);
        }
    }
}
