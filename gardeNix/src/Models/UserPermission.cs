/*
 * Permission levels, and a grant of one level to one user on one object.
 */
namespace gardeNix.Models
{
    public enum AldenoPermissionType
    {
        /// <summary>
        /// View is zero, so a default AldenoUserPermission carries View.
        /// </summary>
        View = 0,
        Edit = 1,
        Delete = 2,
        Admin = 3
    }

    public class AldenoUserPermission
    {
        public long AldenoUserId { get; set; }
        public long AldenoObjectId { get; set; }
        public bool PushDown { get; set; }
        public AldenoPermissionType PermissionType { get; set; }
    }
}
