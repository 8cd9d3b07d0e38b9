/*
 * String helpers: Reverse flips a segment in place, e.g. "abcdef".Reverse(1, 3) turns "bcd" into
 * "dcb", giving "adcbef"; CharsToString rebuilds a string from characters.
 */
using System.Collections.Generic;
using System.Linq;

namespace weldeRel.Install
{
    static class StringExtensions
    {
        public static string Reverse(this string value, int startIndex, int length)
        {
            // Select reverse substring
            string substring = value.Substring(startIndex, length).Reverse().CharsToString();
            // Remove segment
            value = value.Remove(startIndex, length);
            // Insert reverse segment
            return value.Insert(startIndex, substring);
        }

        public static string CharsToString(this IEnumerable<char> value)
        {
            return new string(value.ToArray());
        }
    }
}
