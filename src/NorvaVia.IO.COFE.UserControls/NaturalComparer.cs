using System;
using System.Collections.Generic;

namespace NaturalSorting
{
    /// <summary>
    /// Compares names as people read them: runs of digits by their number ("a2" before "a10"),
    /// other characters one by one without regard to case.
    /// </summary>
    public class NaturalComparer : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            if (x == null || y == null)
                return string.Compare(x, y);
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                int c;
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    // Compared as digit strings (leading zeros dropped), so long runs do not overflow.
                    string nx = x.Substring(si, i - si).TrimStart('0'), ny = y.Substring(sj, j - sj).TrimStart('0');
                    c = nx.Length != ny.Length ? nx.Length.CompareTo(ny.Length) : string.CompareOrdinal(nx, ny);
                }
                else
                {
                    c = string.Compare(x, i, y, j, 1, StringComparison.CurrentCultureIgnoreCase);
                    i++; j++;
                }
                if (c != 0) return c;
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }
}
