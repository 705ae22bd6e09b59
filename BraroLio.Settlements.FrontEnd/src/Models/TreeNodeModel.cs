/*
 * Wraps one settlement comparison node for a tree view, together with the region, area, TNI, MDP
 * and meter type path that leads to it and its child wrappers. Icon and Color both come from the
 * node's volume difference rounded to a whole number, with zero, small and large differences
 * mapped to success, warning and error. The static OrderBy sorts sibling nodes before the factory
 * wraps them.
 */
using MudBlazor;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Models
{
    public class TreeNodeModel
    {
        /// <summary>
        /// Null on the root wrapper; NodeText then reads empty and Icon and Color treat it as a
        /// zero difference.
        /// </summary>
        public ISettlementComparisonNode? Data { get; set; }
        public string Area { get; set; }
        public string Tni { get; set; }
        public string Nmi { get; set; }
        public string Mdp { get; set; }
        public string MeterType { get; set; }
        public string Region { get; set; } = string.Empty;

        /// <summary>
        /// Equality is not overridden here, so the set compares wrappers by reference and keeps
        /// every one added.
        /// </summary>
        public HashSet<TreeNodeModel> Children { get; set; } = new();
        public bool IsExpanded { get; set; }

        public string NodeText => Data?.NodeText ?? string.Empty;

        public string Icon => IconFor(Data);

        public Color Color => ColorFor(Data);

        public static string IconFor(ISettlementComparisonNode node)
        {
            // Math.Round rounds halves to even by default: 10.5 becomes 10 and lands in the
            // warning band, and 0.5 becomes 0 and counts as no difference.
            var diff = (int)Math.Round(node?.VolumeDiff ?? 0);
            // Arms are tried top to bottom, so a diff of 15 matches the above-ten arm before the
            // above-zero arm; the bands are above 10, 1 to 10, -1 to -10, below -10 and exactly 0.
            return diff switch
            {
                > 10 => @"<g><rect fill=""none"" height=""24"" width=""24""/></g><g><g><polygon points=""6,17.59 7.41,19 12,14.42 16.59,19 18,17.59 12,11.59""/><polygon points=""6,11 7.41,12.41 12,7.83 16.59,12.41 18,11 12,5""/></g></g>",
                > 0 => @"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M4 12l1.41 1.41L11 7.83V20h2V7.83l5.58 5.59L20 12l-8-8-8 8z""/>",
                < -10 => @"<g><rect fill=""none"" height=""24"" width=""24""/></g><g><g><polygon points=""18,6.41 16.59,5 12,9.58 7.41,5 6,6.41 12,12.41""/><polygon points=""18,13 16.59,11.59 12,16.17 7.41,11.59 6,13 12,19""/></g></g>",
                < 0 => @"<path d=""M0 0h24v24H0V0z"" fill=""none""/><path d=""M20 12l-1.41-1.41L13 16.17V4h-2v12.17l-5.58-5.59L4 12l8 8 8-8z""/>",
                0 => @"<path d=""M0 0h24v24H0V0zm0 0h24v24H0V0z"" fill=""none""/><path d=""M16.59 7.58L10 14.17l-3.59-3.58L5 12l5 5 8-8zM12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z""/>"
            };
        }

        public static Color ColorFor(ISettlementComparisonNode node)
        {
            var diff = (int)Math.Round(node?.VolumeDiff ?? 0);
            return diff switch
            {
                > 10 => Color.Error,
                > 0 => Color.Warning,
                < -10 => Color.Error,
                < 0 => Color.Warning,
                0 => Color.Success
            };
        }

        /// <summary>
        /// Diff and Volume sort by magnitude, largest first, so a diff of -15 ranks ahead of 12;
        /// any other option sorts by NodeText. LINQ sorting is stable and deferred, so ties keep
        /// input order and nothing is sorted until the result is enumerated.
        /// </summary>
        internal static IEnumerable<ISettlementComparisonNode> OrderBy(IEnumerable<ISettlementComparisonNode> inputList, OrderByOption sortOption)
        {
            return sortOption switch
            {
                OrderByOption.Diff => inputList.OrderByDescending(x => Math.Abs(x.VolumeDiff)),
                OrderByOption.Volume => inputList.OrderByDescending(x => Math.Abs(x.Volume)),
                OrderByOption.Alphabetical => inputList.OrderBy(x => x.NodeText),
                _ => inputList.OrderBy(x => x.NodeText)
            };
        }
    }
}
