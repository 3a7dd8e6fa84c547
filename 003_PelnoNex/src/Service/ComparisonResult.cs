/*
 * Collects the outcome of a comparison, which starts as equal with an empty list of differences.
 */
using System.Collections.Generic;

namespace PelnoNex.Service
{
    public class ComparisonResult
    {
        public ComparisonResult()
        {
            AreEqual = true;
            Differences = new List<Difference>();
        }

        public bool AreEqual { get; set; }
        public List<Difference> Differences { get; set; }

        /// <summary>
        /// Changes and returns the left operand: it becomes unequal if the right one is unequal,
        /// and it gains the right one's differences. A null operand throws.
        /// </summary>
        public static ComparisonResult operator +(ComparisonResult result, ComparisonResult other)
        {
            if (!other.AreEqual)
                result.AreEqual = false;
            result.Differences.AddRange(other.Differences);
            return result;
        }
    }
}
