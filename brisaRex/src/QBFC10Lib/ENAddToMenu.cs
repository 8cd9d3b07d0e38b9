/*
 * Numbers six host menus, File at 0 through Banking at 5, for menu placement.
 */
using System.Runtime.InteropServices;

namespace QBFC10Lib
{
    public enum ENAddToMenu
    {
        atmFile = 0,
        atmCompany = 1,
        atmCustomers = 2,
        atmVendors = 3,
        atmEmployees = 4,
        atmBanking = 5,
    }
}
