/*
 * Permission levels in order: View 0, Edit 1, Delete 2, Admin 3.
 */
namespace weldeRel.Classes.Util.Online {
    public enum AldenoPermissionType { View = 0, Edit, Delete, Admin }
}
