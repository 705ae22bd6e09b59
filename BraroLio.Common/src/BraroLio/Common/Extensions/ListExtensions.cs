/*
 * Returns a new list of distinct items, or an empty list for null or empty input.
 */
using System.Collections.Generic;
using System.Linq;

namespace BraroLio.Common.Extensions
{
    public static class ListExtensions
    {
        public static List<T> GetDistinctList<T>(this List<T>? items)
        {
            return items is { Count: > 0 } ? items.Distinct().ToList() : new List<T>();
        }
    }
}
