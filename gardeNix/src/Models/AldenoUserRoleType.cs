/*
 * Role values are 0, 1, 2 and 4, so 3 is unnamed.
 */
using System.Net.Http;
using System.Net.Http.Headers;


namespace gardeNix.Models
{
    public enum AldenoUserRoleType
    {
        Standard = 0,
        Portal = 1,
        Admin = 2,
        MasterAccount = 4
    }
}
