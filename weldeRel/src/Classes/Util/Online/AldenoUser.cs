namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// A user of the Online service (ported from gardeNix.Models).
    /// </summary>
    public class AldenoUser
    {
        public long AldenoUserId { get; set; }
        public string UserName { get; set; }
    }
}
