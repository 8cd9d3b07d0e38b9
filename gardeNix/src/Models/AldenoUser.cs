namespace gardeNix.Models
{
    /// <summary>
    /// The signed-in user as the API returns it (AldenoUser/GetByAuthToken), and the creator of
    /// objects and comments.
    /// </summary>
    public class AldenoUser
    {
        public long AldenoUserId { get; set; }
        public AldenoUserRoleType Role { get; set; }
    }
}
