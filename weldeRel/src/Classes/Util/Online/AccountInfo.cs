namespace weldeRel.Classes.Util.Online
{
    /// <summary>
    /// The Online account of the signed-in user (AldenoAccount/GetAccountInfo).
    /// </summary>
    public class AccountInfo
    {
        public long AccountId { get; set; }
        public string AccountHolder { get; set; }
        public AccountStatusType Status { get; set; }
        public int UserLicenseCount { get; set; }
    }

    /// <summary>
    /// One login an Online user name and password give access to (AldenoPartner/GetAvailableLogins).
    /// </summary>
    public class AldenoLogin
    {
        public long AldenoUserId { get; set; }
        public string AccountHolder { get; set; }
        public string UserName { get; set; }
    }
}
