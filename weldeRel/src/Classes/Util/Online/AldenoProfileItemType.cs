/*
 * Profile field kinds are numbered from 1, so the default value 0 names no member.
 */
namespace weldeRel.Classes.Util.Online {
    public enum AldenoProfileItemType { Text = 1, Number = 2, Date = 3, Currency = 4, PhoneNumber = 5, List = 6, AldenoObjectChildren = 7 }
}
