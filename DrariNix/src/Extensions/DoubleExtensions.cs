/*
 * Tests whether one double is below another and outputs their absolute gap: 2 against 5 gives true
 * and 3.
 */
using System;

namespace DrariNix.Extensions
{
    public static class DoubleExtensions
    {
        public static bool IsLesserThan(this double val, double valToCompare, out double valueDifference)
        {
            valueDifference = Math.Abs(val - valToCompare);

            return val.CompareTo(valToCompare) < 0;
        }
    }
}
