/*
 * Sorts strings that parse as integers before all other strings. Integers compare by numeric value
 * and other strings by ordinary string comparison, so "2" comes before "10", which comes before
 * "abc".
 */
using System.Collections.Generic;

namespace melvaLia.GUI.Client
{
    internal class MyComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            int xNumber, yNumber;
            bool xIsNumber = int.TryParse(x, out xNumber);
            bool yIsNumber = int.TryParse(y, out yNumber);
            if (xIsNumber && yIsNumber)
            {
                return xNumber.CompareTo(yNumber);
            }
            if (!xIsNumber && !yIsNumber)
            {
                return x.CompareTo(y);
            }
            // Mixed case: the numeric side always sorts first, so Compare("5", "a") returns -1 and
            // Compare("a", "5") returns 1.
            if (xIsNumber)
            {
                return -1;
            }
            return 1;
        }
    }
}
