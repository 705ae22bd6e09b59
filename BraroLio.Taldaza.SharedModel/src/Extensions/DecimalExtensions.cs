/*
 * Checks whether a decimal is close enough to an expected value, and returns true only when both
 * the relative gap and the absolute gap stay within their limits.
 */
using System;

namespace BraroLio.Taldaza.SharedModel.Extensions;

public static class DecimalExtensions
{
    public static bool IsWithinThreshold(this decimal value, decimal expected, decimal maxDiffPercentage = 0.01M, decimal maxAbsDiff = 0.5M)
    {
        // A zero expected value skips the relative test, which avoids a division by zero. Example:
        // value 99.6 and expected 100 give a ratio of 0.004 (not above 0.01) and a gap of 0.4 (not
        // above 0.5), so the result is true.
        if (expected != 0 && Math.Abs(expected - value)/Math.Abs(expected) > maxDiffPercentage)
        {
            return false;
        }

        if (Math.Abs(expected - value) > maxAbsDiff)
        {
            return false;
        }

        return true;
    }
}
