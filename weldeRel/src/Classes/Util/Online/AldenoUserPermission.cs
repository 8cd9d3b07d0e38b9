namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// A user's permission on an object of the Online service (ported from gardeNix.Models).
    /// </summary>
    public class AldenoUserPermission
    {
        public long AldenoUserId { get; set; }
        public long AldenoObjectId { get; set; }
        public bool PushDown { get; set; }
        public AldenoPermissionType PermissionType { get; set; }
        public AldenoAction Action { get; set; }
    }
}
