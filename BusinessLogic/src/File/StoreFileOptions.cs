/*
 * Carries the store flags; each starts false, and OnlineFileAccessor treats null options as false
 * for the two flags it reads.
 */
namespace BusinessLogic.File
{
    public class StoreFileOptions
    {
        public bool ApplyParentProfile { get; set; }
        public bool StoreAsNewVersion{get;set;}
        public bool UpdateProfile {get;set;}

        public StoreFileOptions()
        {
            ApplyParentProfile = false;
            StoreAsNewVersion = false;
            UpdateProfile = false;
        }
    }
}
