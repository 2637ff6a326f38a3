/*
 * Compares two tables by walking both names together. A run of digits in both names is read as one
 * number, any other character is compared on its own without regard to case, and the first
 * difference decides the order.
 */
using System;
using System.Collections.Generic;
using SolroNia.Models;

namespace SolroNia.Utility.Common
{
    /// <summary>
    /// Natural ("alphanumeric") order of tables by name: runs of digits compare by their value,
    /// so table 2 comes before table 10.
    /// </summary>
    public class AlphanumComparatorFast : IComparer<TableModel>
    {
        public enum sortBy
        {
            TableModel
        }

        public sortBy compareByFields { get; set; }

        public int Compare(TableModel x, TableModel y)
        {
            string a = x?.TableName ?? string.Empty;
            string b = y?.TableName ?? string.Empty;
            int i = 0, j = 0;
            while (i < a.Length && j < b.Length)
            {
                if (char.IsDigit(a[i]) && char.IsDigit(b[j]))
                {
                    int startA = i, startB = j;
                    while (i < a.Length && char.IsDigit(a[i])) i++;
                    while (j < b.Length && char.IsDigit(b[j])) j++;
                    string numberA = a.Substring(startA, i - startA).TrimStart('0');
                    string numberB = b.Substring(startB, j - startB).TrimStart('0');
                    // Leading zeros are stripped first. A longer digit string is then the larger
                    // number, and equal lengths compare char by char, so numbers of any length
                    // work without parsing: 007 equals 7, and 2 sorts before 10.
                    int result = numberA.Length != numberB.Length ? numberA.Length.CompareTo(numberB.Length) : string.CompareOrdinal(numberA, numberB);
                    if (result != 0)
                    {
                        return result;
                    }
                }
                else
                {
                    int result = char.ToUpperInvariant(a[i]).CompareTo(char.ToUpperInvariant(b[j]));
                    if (result != 0)
                    {
                        return result;
                    }
                    i++;
                    j++;
                }
            }
            // When one name runs out, the one with fewer characters left sorts first, so T1 comes
            // before T1A.
            return (a.Length - i).CompareTo(b.Length - j);
        }
    }
}
