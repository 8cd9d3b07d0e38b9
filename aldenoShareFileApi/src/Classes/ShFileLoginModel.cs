namespace aldenoShareFileApi.Classes
{
    /// <summary>
    /// What a user types to log in to ShareFile: the account's subdomain and the user's
    /// credentials.
    /// </summary>
    public class ShFileLoginModel
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Subdomain { get; set; }
    }
}
