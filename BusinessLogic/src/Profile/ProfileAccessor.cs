/*
 * Defines the profile operations each backend provides and builds form-related logic on top of
 * them. Form fields are tied to profile attributes by display name. Changes are collected on the
 * in-memory profile and written back through the backend's SaveProfile. Restored profiles get a
 * name made unique against the existing profile list.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using weldeRel.Data.Profiling;

using BusinessLogic.Converters;
using DataAccess.EntityModel;

namespace BusinessLogic.Profile
{
    public abstract class ProfileAccessor
    {
        /// <summary>
        /// With skipDefault a backend may leave out its default profile, as the Online accessor
        /// does.
        /// </summary>
        public abstract IEnumerable<AldenoProfile> GetAllProfiles(bool skipDefault = true);

        public abstract IEnumerable<AldenoAttribute> GetAllAttributes();

        public abstract AldenoProfile GetProfileById(long profileId);

        public abstract AldenoProfile GetDocProfile(long docId);

        /// <summary>
        /// Implementations differ: the Express one drops documents without a profile and can
        /// reorder the results, while the Online one keeps nulls in docIds order.
        /// </summary>
        public abstract List<AldenoProfile> GetDocProfileBatch(List<long> docIds);

        public abstract AldenoProfile GetProfileByName(string name);

        public abstract AldenoProfile GetNoProfile();

        public abstract void SaveProfile(AldenoProfile profile);


        /// <summary>
        /// Copies each form field's OCR text into the attribute with the same name, ignoring case;
        /// null or empty text becomes an empty string, and fields with no matching attribute are
        /// skipped. Only the in-memory profile changes; nothing is saved.
        /// </summary>
        public void PopulateProfileValues(Form form, AldenoProfile profile)
        {
            foreach (var field in form.Fields)
            {
                var attr = profile.Attributes.FirstOrDefault(a => a.DisplayName.Equals(field.Name, System.StringComparison.OrdinalIgnoreCase));
                if (attr != null) attr.Value = string.IsNullOrEmpty(field.OcrText) ? string.Empty : field.OcrText;
            }
        }

        /// <summary>
        /// Creates or updates form profile.
        /// </summary>
        /// <returns>Sves form profile to remote server only if any changes are made.</returns>
        public AldenoProfile SyncFormProfile(Form form)
        {
            var needSave = false;

            List<AldenoAttribute> allAttributes = null;
            // A form without a ProfileId cannot be synced, and the method throws before any server
            // call.
            if (!form.ProfileId.HasValue) throw new System.Exception("Null ProfileId");
            var profile = GetProfileById(form.ProfileId.Value);

            if (profile == null)
            {
                // An id the backend cannot find starts a new profile named after the form, which
                // is saved at the end.
                profile = new AldenoProfile() { DisplayName = form.Name };
                needSave = true;
            }

            // Special fields must not appear as attributes, so any attribute matching one by name
            // is removed.
            foreach (var field in form.Fields.Where(f => f.IsSpecialField))
            {
                var attr = profile.Attributes.FirstOrDefault(a => a.DisplayName.Equals(field.Name, System.StringComparison.OrdinalIgnoreCase));
                if (attr != null)
                {
                    profile.Attributes.Remove(attr);
                    needSave = true;
                }
            }

            foreach (var field in form.TextFields)
            {

                var attr = profile.Attributes.FirstOrDefault(a => a.DisplayName.Equals(field.Name, System.StringComparison.OrdinalIgnoreCase));
                // Set from the profile ID as it stands here, before SaveProfile below runs.
                field.ProfileItemId = (int)profile.ProfileID;

                if (attr == null)
                {

                    //if field doesn't have linked attribute, then try to search attribute with the same name
                    if (allAttributes == null) allAttributes = GetAllAttributes().ToList();
                    // The account-wide attribute list is fetched once, only when the first
                    // unlinked field needs it, and then reused.
                    attr = allAttributes.FirstOrDefault(a => a.DisplayName.Equals(field.Name, System.StringComparison.OrdinalIgnoreCase));

                    // if attribute not found create new one
                    if (attr == null)
                    {

                        // A field with no attribute anywhere becomes a new Text attribute named
                        // after the field.
                        attr = new AldenoAttribute() { DisplayName = field.Name, Type = AldenoAttributeType.Text };
                        profile.Attributes.Add(attr);
                        needSave = true;
                    }
                    else
                    {
                        profile.Attributes.Add(attr);
                        needSave = true;
                    }
                }
            }

            // The backend is called only if an attribute was added or removed or the profile is
            // new.
            if (needSave) SaveProfile(profile);
            return profile;
        }

        /// <summary>
        /// True only if every key names an attribute with that AttributeID whose Value equals the
        /// given string exactly (ordinal, case-sensitive); an empty dictionary gives true. Example:
        /// {3: "A"} against attribute 3 with value "A" is true, and with value "a" it is false.
        /// </summary>
        public bool CheckDocProfileValues(AldenoProfile profile, Dictionary<long, string> profileValues)
        {
            foreach (var fieldId in profileValues.Keys)
            {
                var matches = profile.Attributes.FirstOrDefault(item => item.AttributeID == fieldId &&
                                                                        item.Value == profileValues[fieldId]);
                if (matches == null) return false;
            }
            return true;
        }

        /// <summary>
        /// Appends 1, 2, … to the template until no listed profile has that name. Example: with
        /// "Form" and "Form1" taken, it tries "Form", then "Form1", and returns "Form2". The list
        /// comes from GetAllProfiles with skipDefault on, so a backend's default profile may not be
        /// checked.
        /// </summary>
        private string GenerateRestoredProfileName(string nameTemplate)
        {
            var profiles = GetAllProfiles();

            string name = nameTemplate;
            int counter = 1;

            while (profiles.Any(profile => profile.DisplayName == name))
            {
                name = string.Format("{0}{1}", nameTemplate, counter);
                counter++;
            }

            return name;
        }

        /// <summary>
        /// Builds a new profile from the form's text fields under a unique name. It reuses existing
        /// attributes matched by exact-case name, adds new Text attributes for the rest, and saves
        /// the profile right away.
        /// </summary>
        public AldenoProfile RestoreProfile(Form form, string profileNameTemplate)
        {
            var profile = new AldenoProfile()
            {
                DisplayName = GenerateRestoredProfileName(profileNameTemplate)
            };

            var attributes = GetAllAttributes();

            foreach (var field in form.TextFields)
            {
                var attribute = attributes.FirstOrDefault(item => item.DisplayName == field.Name);
                if (attribute == null)
                {
                    attribute = new AldenoAttribute()
                    {
                        DisplayName = field.Name,
                        Type = AldenoAttributeType.Text
                    };
                }
                profile.Attributes.Add(attribute);
            }

            SaveProfile(profile);

            return profile;
        }
    }
}
