/*
 * Compares two values by their string forms in natural order. It walks both strings in step: a
 * pair of digit runs is compared by numeric value, and any other pair of characters is compared by
 * their upper-case forms. When one string runs out, leftover length and then an ordinal comparison
 * settle the order.
 */
using System;
using System.Collections;

namespace Quarevel.Utils
{
    /// <summary>
    /// Orders file names as people read them: runs of digits by their value ("IMG_2" before
    /// "IMG_10"), the other characters without regard to case.
    /// </summary>
    public class NaturalComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            string a = Convert.ToString(x) ?? string.Empty;
            string b = Convert.ToString(y) ?? string.Empty;
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                int result;
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i, startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    // Leading zeros are trimmed, so a longer run is a larger number, and equal
                    // lengths compare digit by digit; nothing is parsed, so runs of any length
                    // never overflow. Example: "IMG_2" against "IMG_10" reaches "2" and "10", and
                    // length 1 < 2 gives a negative result.
                    string numberA = a.Substring(startA, i - startA).TrimStart('0');
                    string numberB = b.Substring(startB, j - startB).TrimStart('0');
                    result = numberA.Length != numberB.Length ?
                        numberA.Length.CompareTo(numberB.Length) : string.CompareOrdinal(numberA, numberB);
                }
                else
                {
                    result = char.ToUpperInvariant(a[i]).CompareTo(char.ToUpperInvariant(b[j]));
                    i++;
                    j++;
                }
                if (result != 0)
                    return result;
            }
            // A string with fewer characters left orders first. If both end together, as "a01" and
            // "a1" do after equal runs "1", the ordinal comparison breaks the tie ('0' < '1'), so
            // only identical strings return zero.
            int rest = (a.Length - i).CompareTo(b.Length - j);
            return rest != 0 ? rest : string.CompareOrdinal(a, b);
        }
    }
}
