using weldeRel.Data;

namespace BusinessLogic
{
    /// <summary>
    /// Copies document metadata into fresh instances of the same type; each extension sets the
    /// type-specific fields first, then shares ToAldenoDoc for the common ones.
    /// </summary>
    internal static class AldenoDocConverter
    {
        /// <summary>
        /// Map <see cref="AldenoDrawer"/> to new <see cref="AldenoDrawer"/>
        /// </summary>
        /// <param name="drawer"><see cref="AldenoDrawer"/> to be copied</param>
        /// <returns>New <see cref="AldenoDrawer"/> instance</returns>
        public static AldenoDrawer ToAldenoDrawer(this AldenoDrawer drawer)
        {
            // The cast cannot fail because the instance passed in is always a new AldenoDrawer, which
            // ToAldenoDoc returns unchanged.
            return ToAldenoDoc(new AldenoDrawer() { HasChildren = drawer.HasChildren }, drawer) as AldenoDrawer;
        }

        /// <summary>
        /// Map <see cref="AldenoFile"/> to new <see cref="AldenoFile"/>
        /// </summary>
        /// <param name="doc"><see cref="AldenoFile"/> to be copied</param>
        /// <returns>New <see cref="AldenoFile"/> instance</returns>
        public static AldenoFile ToAldenoFile(this AldenoFile doc)
        {
            return ToAldenoDoc(new AldenoFile()
            {
                CheckedOutOnServer = doc.CheckedOutOnServer,
                CheckedOutByUserName = doc.CheckedOutByUserName,
                Command = doc.Command
            }, doc) as AldenoFile;
        }

        /// <summary>
        /// Copy all fields from <paramref name="doc"/> to <paramref name="dataDoc"/>
        /// </summary>
        /// <param name="dataDoc"><see cref="AldenoDoc"/> where to copy to</param>
        /// <param name="doc"><see cref="AldenoDoc"/> that copy from</param>
        /// <returns><paramref name="dataDoc"/></returns>
        public static AldenoDoc ToAldenoDoc(AldenoDoc dataDoc, AldenoDoc doc)
        {
            // A null target is returned as null, while a null source throws on the first read.
            if (dataDoc != null)
            {
                dataDoc.DocID = doc.DocID;
                dataDoc.DisplayName = doc.DisplayName;
                dataDoc.DateCreated = doc.DateCreated;
                dataDoc.DateModified = doc.DateModified;
                dataDoc.DateDeleted = doc.DateDeleted;
                dataDoc.DatePurged = doc.DatePurged;
                dataDoc.CreatedByUserID = doc.CreatedByUserID;
                dataDoc.ModifiedByUserID = doc.ModifiedByUserID;
                dataDoc.DeletedByUserID = doc.DeletedByUserID;
                dataDoc.PurgedByUserID = doc.PurgedByUserID;
                dataDoc.SizeInBytes = doc.SizeInBytes;
                dataDoc.CabinetID = doc.CabinetID;
                dataDoc.ProfileID = doc.ProfileID;
                dataDoc.ParentID = doc.ParentID;
                // Profile is assigned by reference, so the copy and the source share one profile
                // object.
                dataDoc.Profile = doc.Profile;
            }

            return dataDoc;
        }

        /// <summary>
        /// Map <see cref="AldenoDirectory"/> to new <see cref="AldenoDirectory"/>
        /// </summary>
        /// <param name="dir"><see cref="AldenoDirectory"/> to be copied</param>
        /// <returns>New <see cref="AldenoDirectory"/> instance</returns>
        public static AldenoDirectory ToAldenoDirectory(this AldenoDirectory dir)
        {
            // HasChildren is set here because ToAldenoDoc copies only the fields common to every
            // AldenoDoc.
            return ToAldenoDoc(new AldenoDirectory() { HasChildren = dir.HasChildren }, dir) as AldenoDirectory;
        }
    }
}
