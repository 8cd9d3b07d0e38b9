/*
 * Plain data holder pairing an account holder with one user's id, name and AldenoUserRoleType
 * role.
 */
using gardeNix.Models;
using System.Net.Http;
using System.Net.Http.Headers;

namespace gardeNix.Models
{
    public class AldenoAccount
    {
        public string AccountHolder { get; set; }
        public long AldenoUserId { get; set; }
        public string UserName { get; set; }
        public AldenoUserRoleType Role { get; set; }
    }
}
