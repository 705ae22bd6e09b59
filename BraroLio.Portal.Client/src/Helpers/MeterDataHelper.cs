/*
 * Turns DataFrame rows, read as object arrays with a date string in column 0, into per-day
 * figures. Each method casts Data to List<object[]>, parses each row into a record, sorts by date,
 * groups rows sharing the same DateTime and folds each group into one value or record. The two
 * total methods return bare rounded numbers, while the grouped methods keep the day inside each
 * record. No method touches shared state, so calls can come in any order.
 */
using System.Diagnostics.CodeAnalysis;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Helpers
{
    /// <summary>
    /// One parsed row for the consumption total, holding column 0 as the day and column 1 as the
    /// amount before rows are summed per day.
    /// </summary>
    public record DayConsumption(DateTime day, double consumption);

    /// <summary>
    /// Parsed row for the generation total, with the same layout as DayConsumption.
    /// </summary>
    public record DayGeneration(DateTime day, double generation);

    /// <summary>
    /// Per-day split by tariff period, first built once per row with only that row's period filled
    /// and then merged per day.
    /// </summary>
    public record GroupedMeterData(DateTime day, double peakConsumption, double offPeakConsumption, double shoulderConsumption, double peakDemand, double offPeakDemand, double? peakGeneration, double? offPeakGeneration);
    /// <summary>
    /// Per-day consumption and generation sums with no split by period.
    /// </summary>
    public record GroupedMeterDataSummary (DateTime day, double consumption, double generation);
    
    /// <summary>
    /// Data must be a List&lt;object[]&gt; or the cast throws, and column 0 must parse as a date,
    /// since a null cell becomes an empty string that DateTime.Parse rejects. Grouping uses the
    /// whole DateTime, so rows for one date at different times stay apart. Sorting before GroupBy
    /// yields ascending output because groups come out in order of first appearance.
    /// </summary>
    public static class MeterDataHelper
    {
        
        /// <summary>
        /// Returns one rounded sum per distinct day in ascending date order, without the date
        /// itself, so callers must pair it with the days by position. Example: 1.2344 + 2.0001
        /// gives 3.235 after rounding to 3 places.
        /// </summary>
        public static List<object> GetTotalConsumption(DataFrame dataframe)
        {   return ((List<object[]>)dataframe.Data)
                .Select(x => new DayConsumption(DateTime.Parse(x[0]?.ToString() ?? string.Empty), Convert.ToDouble(x[1]?.ToString())))
                .OrderBy(x => x.day)
                .ToList()
                .GroupBy(d => d.day)
                .Select(d => Math.Round(d.Sum(x => x.consumption), 3) as object)
                .ToList();
        }

        /// <summary>
        /// Same as the consumption total but for column 1 read as generation.
        /// </summary>
        public static List<object> GetTotalGeneration(DataFrame dataframe)
        {   return ((List<object[]>)dataframe.Data)
                .Select(x => new DayGeneration(DateTime.Parse(x[0]?.ToString() ?? string.Empty), Convert.ToDouble(x[1]?.ToString())))
                .OrderBy(x => x.day)
                .ToList()
                .GroupBy(d => d.day)
                .Select(d => Math.Round(d.Sum(x => x.generation), 3) as object)
                .ToList();
        }
        

        /// <summary>
        /// Max merges a day's rows because each row leaves other periods at 0, so codes "0" with
        /// consumption 5 and "1" with 3 give peakConsumption 5 and offPeakConsumption 3, provided
        /// values are not negative. Only consumption has a shoulder field, so code "2" rows add no
        /// demand or generation, and a null or unknown code yields zeros.
        /// </summary>
        public static List<GroupedMeterData> GetGroupedMeterData(DataFrame dataframe)
        {
            // Columns read are 0 day, 1 consumption, 2 tariff period code, 3 demand, 5 generation.
            // Each row fills only the fields of its own period code and leaves the others 0.
            return ((List<object[]>)dataframe.Data)
                .Select(x => new GroupedMeterData(
                    DateTime.Parse(x[0]?.ToString() ?? string.Empty),
                    peakConsumption: x[2] != null
                        ? x[2]?.ToString() == "0" && x[1] != null ? Convert.ToDouble(x[1]?.ToString()) : 0
                        : 0,
                    offPeakConsumption: x[2] != null
                        ? x[2]?.ToString() == "1" && x[1] != null ? Convert.ToDouble(x[1]?.ToString()) : 0
                        : 0,
                    shoulderConsumption: x[2] != null
                        ? x[2]?.ToString() == "2" && x[1] != null ? Convert.ToDouble(x[1]?.ToString()) : 0
                        : 0,
                    peakDemand: x[2] != null
                        ? x[2]?.ToString() == "0" && x[3] != null ? Convert.ToDouble(x[3]?.ToString()) : 0
                        : 0,
                    offPeakDemand: x[2] != null
                        ? x[2]?.ToString() == "1" && x[3] != null ? Convert.ToDouble(x[3]?.ToString()) : 0
                        : 0,
                    peakGeneration: x[2] != null
                        ? x[2]?.ToString() == "0" && x[5] != null ? Convert.ToDouble(x[5]?.ToString()) : 0
                        : 0,
                    offPeakGeneration: x[2] != null
                        ? x[2]?.ToString() == "1" && x[5] != null ? Convert.ToDouble(x[5]?.ToString()) : 0
                        : 0
                ))
                .OrderBy(x => x.day)
                .ToList()
                .GroupBy(d => d.day)
                .Select(g => new GroupedMeterData(
                    g.Max(x => x.day),
                    g.Max(x => x.peakConsumption),
                    g.Max(x => x.offPeakConsumption),
                    g.Max(x => x.shoulderConsumption),
                    g.Max(x => x.peakDemand),
                    g.Max(x => x.offPeakDemand),
                    g.Min(x => x.peakGeneration),
                    g.Min(x => x.offPeakGeneration)
                ))
                .ToList();


        }
        
        /// <summary>
        /// Unlike GetGroupedMeterData, this sums every row of the day whatever its tariff code, so
        /// consumptions 1.5 and 2.25 give 3.75. Each row needs at least six cells, since column 5
        /// is indexed directly.
        /// </summary>
        public static List<GroupedMeterDataSummary> GetGroupedMeterDataSummary(DataFrame dataframe)
        {
            // Sums both consumption (column 1) and generation (column 5) per day, rounded to 3
            // places. A null cell counts as 0.
            return ((List<object[]>)dataframe.Data)
                .Select(x => new GroupedMeterDataSummary(
                                DateTime.Parse(x[0]?.ToString() ?? string.Empty),
                                Convert.ToDouble(x[1]?.ToString()),
                                Convert.ToDouble(x[5]?.ToString())
                
                    )
                )
                .OrderBy(x => x.day)
                .ToList()

                .GroupBy(d => d.day)
                .Select(g => new GroupedMeterDataSummary(
                    g.Max(x => x.day),
                    Math.Round(g.Sum(x => x.consumption), 3),
                    Math.Round(g.Sum(x => x.generation), 3)
                ))
                .ToList();


        }

        
        
    }
}
