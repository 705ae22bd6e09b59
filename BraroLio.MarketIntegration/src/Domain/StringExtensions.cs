/*
 * Normalises unit and floor text through the LookUps tables and falls back to the trimmed input
 * when no entry matches.
 */
using BraroLio.Common.Extensions;

namespace BraroLio.MarketIntegration.Domain
{
    public static class StringExtensions
    {
        public static string LookupUnit(this string s)
        {
            if (!s.HasValue())
            {
                return "";
            }

            // Upper-casing and trimming lets " lvl " and "LVL" hit the same entry. With no match,
            // the input keeps its casing but loses surrounding spaces.
            var key = s.ToUpper().Trim();

            if (LookUps.UnitTypes.ContainsKey(key))
            {
                return LookUps.UnitTypes[key];
            }

            return s.Trim();
        }

        public static string LookupFloor(this string s)
        {
            if (!s.HasValue())
            {
                return "";
            }

            var key = s.ToUpper().Trim();

            if (LookUps.FloorType.ContainsKey(key))
            {
                return LookUps.FloorType[key];
            }

            return s.Trim();
        }
    }
}
