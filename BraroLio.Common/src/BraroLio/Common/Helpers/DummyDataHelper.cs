/*
 * Builds placeholder data: lists of random whole numbers, optionally zeroed over an index range,
 * and runs of consecutive month or day dates ending now and ordered oldest first.
 */
using System.Collections.Generic;

namespace BraroLio.Common.Helpers;

public class DummyDataHelper
{
    public static List<double> GenerateRandomNumbers(int count, int minValue, int maxValue, int? zeroRangeStart = null, int? zeroRangeEnd = null)
    {
        // Requires minValue strictly below maxValue, so a single-value range such as 5 to 5 is
        // rejected, as is a count of zero or less.
        if (count <= 0 || minValue >= maxValue)
        {
            throw new ArgumentException("Invalid input parameters");
        }

        Random random = new Random();
        List<double> results = new List<double>();

        for (int i = 0; i < count; i++)
        {
            // Zeroing applies only when both bounds are given and includes both ends; with count
            // 6, start 2 and end 4, indices 2, 3 and 4 are zero.
            if (zeroRangeStart != null && zeroRangeEnd != null && i >= zeroRangeStart && i <= zeroRangeEnd)
            {
                results.Add(0);
            }
            else
            {
                int randomNumber = random.Next(minValue, maxValue + 1); // Include maxValue in the range
                results.Add(randomNumber);
            }
        }

        return results;
    }
    
    public static List<decimal> GenerateRandomNumbersDecimal(int count, int minValue, int maxValue, int? zeroRangeStart = null, int? zeroRangeEnd = null)
    {
        if (count <= 0 || minValue >= maxValue)
        {
            throw new ArgumentException("Invalid input parameters");
        }

        Random random = new Random();
        List<decimal> results = new List<decimal>();

        for (int i = 0; i < count; i++)
        {
            if (zeroRangeStart != null && zeroRangeEnd != null && i >= zeroRangeStart && i <= zeroRangeEnd)
            {
                results.Add(0);
            }
            else
            {
                int randomNumber = random.Next(minValue, maxValue + 1); // Include maxValue in the range
                results.Add(randomNumber);
            }
        }

        return results;
    }
    

    /// <summary>
    /// Steps back from the current date and time one month at a time, so the time of day is kept;
    /// AddMonths clamps to shorter months and the clamped day carries on, so 31 May gives 30 April,
    /// then 30 March.
    /// </summary>
    public static List<DateTime> GenerateLastXMonths(int x)
    {
        DateTime currentDate = DateTime.Now;
        List<DateTime> lastXMonthsDates = new List<DateTime>();
        for (int i = 0; i < x; i++)
        {
            lastXMonthsDates.Add(currentDate);
            currentDate = currentDate.AddMonths(-1);
        }
        // Reversed so the oldest date comes first and the current one last; an x of zero or less
        // yields an empty list.
        lastXMonthsDates.Reverse();

        return lastXMonthsDates;
    }

    public static List<DateTime> GenerateLastXDays(int x)
    {
        DateTime currentDate = DateTime.Now.Date;
        List<DateTime> lastXDaysDates = new List<DateTime>();
        for (int i = 0; i < (x); i++)
        {
            lastXDaysDates.Add(currentDate);
            currentDate = currentDate.AddDays(-1);
        }
        lastXDaysDates.Reverse();

        return lastXDaysDates;
    }
}
