/*
 * Builds a chart-ready DataFrame from one meter's readings at one site. ListAsync fills in a
 * default date range and aggregation level, fetches the meter data from the site named by the
 * source, and turns each read into a row whose first cell is its time bucket. Rows are keyed by
 * bucket and by any time-of-use or channel value. Filler rows are added for the buckets GetBuckets
 * expects but no read reached, and each key's rows are then folded into one by the column's
 * aggregation. BucketTime and GetBuckets must round times the same way, because a read's bucket
 * has to match an expected bucket for the gap check to see it.
 */
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models;
using static System.String;

namespace BraroLio.Portal.Service.OrgServices;

/// <summary>
/// An instance is tied to one site source and one meter, both fixed at construction; each ListAsync
/// call otherwise works only on its query and locals.
/// </summary>
public class DataPoints : IDataPoint
{
    /// <summary>
    /// The context gives access to the org service's site instances; _sourceName picks the site and
    /// _meterName picks the meter whose data is read.
    /// </summary>
    private readonly InternalContext _internalContext;
    private readonly MeterDataSource _meterDataSource;
    private readonly string _sourceName;
    private readonly string _meterName;

    internal DataPoints(InternalContext internalContext, MeterDataSource meterDataSource, string sourceName,
        string meterName)
    {
        _internalContext = internalContext;
        _meterDataSource = meterDataSource;
        _sourceName = sourceName;
        _meterName = meterName;
    }

    /// <summary>
    /// Defaults are written back into the given query, so a caller that passes its own query object
    /// finds FromDate, ToDate and AggregationLevel set afterwards. A null query becomes an empty
    /// one, and a missing level becomes Daily.
    /// </summary>
    async Task<DataFrame> IDataPoint.ListAsync(DataPointQueryDto dataPointQueryDto)
    {
        dataPointQueryDto ??= new DataPointQueryDto();
        dataPointQueryDto.AggregationLevel ??= AggregationLevel.Daily;

        // With no FromDate, both switch branches start at the first of the current month twelve
        // months back. For example, any day in the middle of a month gives the first of that same
        // month a year earlier.
        if (dataPointQueryDto.FromDate is null)
        {
            switch (dataPointQueryDto.AggregationLevel)
            {
                case AggregationLevel.Monthly:
                case AggregationLevel.Quarterly:
                case AggregationLevel.Daily:
                case AggregationLevel.Weekly:
                    DateTime date = new(DateTime.Today.Year, DateTime.Today.Month, 1);
                    DateTime lastDate = date.AddMonths(-12);

                    dataPointQueryDto.FromDate = lastDate;
                    break;
                default:
                    DateTime date1 = new(DateTime.Today.Year, DateTime.Today.Month, 1);
                    DateTime lastDate1 = date1.AddMonths(-12);

                    dataPointQueryDto.FromDate = lastDate1;
                    break;
            }
        }

        // For Monthly, Quarterly, Daily and Weekly, an open end is thirteen months after the
        // start, which is the first of next month. BucketTime and GetBuckets both include the
        // whole ToDate day, so a default Monthly query spans fourteen month buckets. Every other
        // level, such as Hourly or M15, ends on FromDate itself and so covers that single day.
        if (dataPointQueryDto.ToDate is null)
        {
            switch (dataPointQueryDto.AggregationLevel)
            {
                case AggregationLevel.Monthly:
                case AggregationLevel.Quarterly:
                case AggregationLevel.Daily:
                case AggregationLevel.Weekly:
                    dataPointQueryDto.ToDate = dataPointQueryDto.FromDate.Value.AddMonths(13);
                    break;
                default:
                    dataPointQueryDto.ToDate = dataPointQueryDto.FromDate;
                    break;
            }
        }

        // The reads' times carry no zone: the range is taken as plain times too, so the buckets made
        // from it print as the reads' buckets do.
        dataPointQueryDto.FromDate = DateTime.SpecifyKind(dataPointQueryDto.FromDate.Value, DateTimeKind.Unspecified);
        dataPointQueryDto.ToDate = DateTime.SpecifyKind(dataPointQueryDto.ToDate.Value, DateTimeKind.Unspecified);

        // The site is looked up by source name. The range passed on is the one set above, so
        // GetValueOrDefault never falls back to the default here.
        IExternalSiteInstance extInstance = _internalContext.OrgService.Site[_sourceName];

        MeterData meterData = await extInstance.GetMeterDataAsync(_meterName, dataPointQueryDto.FromDate.GetValueOrDefault(), dataPointQueryDto.ToDate.GetValueOrDefault());

        // Without a title in the query, the frame is titled with the source name.
        DataFrame dataFrame = new()
        {
            Title = dataPointQueryDto.Title ?? "Site:" + _sourceName,
        };
        // The time column is always added first, so index 0 holds each row's bucket. The row
        // filter, dateCol and the filler keys below all rely on that position.
        dataFrame.DataColumns.Add(new DataFrame.DataColumn
        {
            Name = "ReadingDateTime",
            Aggregation = AggregationType.RecentValue,
            DataColumnType = DataColumnType.ReadingDateTime
        });

        // The site and usage pages ask by their channels' names (KwhAll, ImportActiveEnergy ...) and read
        // the frame by position and by these columns' types: 0 time, 1 consumption, 2 time of use,
        // 3 demand, 4 quality, 5 generation (negative). Such a request is answered in that layout.
        if (dataPointQueryDto.Columns.Any(x => x.ColumnType is DataColumnType.KwhAll or DataColumnType.ImportActiveEnergy
                or DataColumnType.ExportActiveEnergy or DataColumnType.TotalActivePowerCalc or DataColumnType.PeakKwDailyAll
                or DataColumnType.LoadProfileStatus or DataColumnType.EstimationReason))
            dataPointQueryDto.Columns = [.. new[] { DataColumnType.Consumption, DataColumnType.Tou, DataColumnType.DemandKva, DataColumnType.Quality, DataColumnType.Generation }
                .Select(x => new RequestedDataColumn { ColumnType = x })];

        // Each requested type adds one column, and a blank name takes the enum name of the type.
        // ReadingDateTime is skipped because it is already column 0, and any type not handled here
        // throws NotImplementedException.
        foreach (RequestedDataColumn requestedColumn in dataPointQueryDto.Columns)
        {
            switch (requestedColumn.ColumnType)
            {
                case DataColumnType.Consumption:
                    dataFrame.DataColumns.Add(new DataFrame.DataColumn()
                    {
                        Name = IsNullOrWhiteSpace(requestedColumn.Name)
                            ? Enum.GetName(requestedColumn.ColumnType) : requestedColumn.Name ?? "Consumption",
                        Aggregation = requestedColumn.Aggregation ?? AggregationType.Sum,
                        DataColumnType = requestedColumn.ColumnType,
                        AxisName = "Energy"
                    });
                    break;
                case DataColumnType.Generation:
                    dataFrame.DataColumns.Add(new DataFrame.DataColumn()
                    {
                        Name = IsNullOrWhiteSpace(requestedColumn.Name)
                            ? Enum.GetName(requestedColumn.ColumnType) : requestedColumn.Name ?? "Generation",
                        Aggregation = requestedColumn.Aggregation ?? AggregationType.Sum,
                        DataColumnType = requestedColumn.ColumnType,
                        AxisName = "Energy"
                    });
                    break;
                // Its value is set per read below rather than computed: Custom aggregation keeps
                // the first non-null value in each group.
                case DataColumnType.Tou:
                    dataFrame.DataColumns.Add(new DataFrame.DataColumn()
                    {
                        Name = IsNullOrWhiteSpace(requestedColumn.Name)
                            ? Enum.GetName(requestedColumn.ColumnType) : requestedColumn.Name ?? "Tou",
                        Aggregation = AggregationType.Custom,
                        DataColumnType = requestedColumn.ColumnType,
                        ValueNames = ["Peak", "OffPeak", "Shoulder"],
                        ValueLookup = [0, 1, 2]
                    });
                    break;
                case DataColumnType.Channel:
                    dataFrame.DataColumns.Add(new DataFrame.DataColumn()
                    {
                        Name = IsNullOrWhiteSpace(requestedColumn.Name)
                            ? Enum.GetName(requestedColumn.ColumnType) : requestedColumn.Name ?? "Channel",
                        Aggregation = AggregationType.Custom,
                        DataColumnType = requestedColumn.ColumnType
                    });
                    break;
                // The value names and the lookup both come from ReadQuality in the same enum
                // order, so the name at position k pairs with the integer code at position k.
                case DataColumnType.Quality:
                    dataFrame.DataColumns.Add(new DataFrame.DataColumn()
                    {
                        Name = IsNullOrWhiteSpace(requestedColumn.Name)
                            ? Enum.GetName(requestedColumn.ColumnType) : requestedColumn.Name ?? "Quality",
                        Aggregation = AggregationType.Custom,
                        DataColumnType = requestedColumn.ColumnType,
                        ValueNames = Enum.GetValues<ReadQuality>()
                            .Select(x => Enum.GetName(x) ?? Empty).ToArray(),
                        ValueLookup = Enum.GetValues<ReadQuality>().Select(x => (int)x).ToArray()
                    });
                    break;
                // DemandKva defaults to Max and so keeps the largest read in a bucket, while
                // Consumption and Generation default to Sum.
                case DataColumnType.DemandKva:
                    dataFrame.DataColumns.Add(new DataFrame.DataColumn()
                    {
                        Name = IsNullOrWhiteSpace(requestedColumn.Name)
                            ? Enum.GetName(requestedColumn.ColumnType) : requestedColumn.Name ?? "DemandKva",
                        Aggregation = requestedColumn.Aggregation ?? AggregationType.Max,
                        DataColumnType = requestedColumn.ColumnType,
                        AxisName = "Energy"
                    });
                    break;
                case DataColumnType.ReadingDateTime:
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        int cols = dataFrame.DataColumns.Count;
        if (cols <= 0)
        {
            throw new Exception("No Columns Specified");
        }

        // Pairs each column with its position. Ordering by position keeps column order, so an
        // entry's index in this list equals its column index; touCol below relies on this.
        List<(DataFrame.DataColumn col, int i)> colWithIndexs = [.. ((IEnumerable<DataFrame.DataColumn>)dataFrame.DataColumns).Select((col, i) => (col, i)).OrderBy(x => x.i)];
        List<(object[] row, string key)> rows = [];

        // Every read becomes one row, and its key is built from the columns in order: the bucket,
        // then any time-of-use and channel values. Reads that share all of these fold together
        // later. A read outside the range gets no bucket and is dropped.
        foreach (MeterDataDeviceRead res in meterData.MeterDataDeviceReads())
        {
            object[] row = new object[cols];
            string key = Empty;
            bool include = true;

            foreach ((DataFrame.DataColumn col, int i) in colWithIndexs)
            {
                switch (col.DataColumnType)
                {
                    case DataColumnType.ReadingDateTime:
                        DateTime d = res.MeterDataRead.ReadDateTime;
                        var bucket = BucketTime(d, dataPointQueryDto.FromDate.Value, dataPointQueryDto.ToDate.Value, dataPointQueryDto.AggregationLevel.Value);
                        if (bucket.HasValue)
                        {
                            row[i] = bucket;
                            key += $"[{bucket.Value:yyyyMMddHHmmss}]";
                        }
                        else
                        {
                            include = false;
                        }
                        break;

                    // Consumption and DemandKva take the same value: a non-negative read on an
                    // active-energy import or export channel. Other channels and negative reads
                    // leave the cell null.
                    case DataColumnType.Consumption:
                    case DataColumnType.DemandKva:
                        decimal? val = null;
                        if (res.MeterDataDevice.ChannelType == MeterChannelType.ActiveEnergyImport || res.MeterDataDevice.ChannelType == MeterChannelType.ActiveEnergyExport)
                        {
                            if ((res.MeterDataRead).Value >= 0)
                                val = (res.MeterDataRead).Value;
                        }
                        row[i] = val;
                        break;

                    // Generation is the mirror case: it takes only negative reads on those
                    // channels and keeps their sign, so a read lands in either the consumption
                    // cell or the generation cell, never both.
                    case DataColumnType.Generation:
                        decimal? generation = null;
                        if (res.MeterDataDevice.ChannelType == MeterChannelType.ActiveEnergyImport || res.MeterDataDevice.ChannelType == MeterChannelType.ActiveEnergyExport)
                        {
                            if ((res.MeterDataRead).Value < 0)
                                generation = (res.MeterDataRead).Value;
                        }
                        row[i] = generation;
                        break;

                    case DataColumnType.Quality:
                        row[i] = (int)res.MeterDataRead.QualityCode;
                        break;

                    // Peak (0) is a weekday read from 07:00 up to 21:59; everything else, weekends
                    // included, is off-peak (1). The raw read time is used, not the bucket, so one
                    // daily bucket can hold rows of both kinds.
                    case DataColumnType.Tou:
                        DateTime dateTime = res.MeterDataRead.ReadDateTime;
                        row[i] = dateTime is { Hour: >= 7, Hour: < 22 } && dateTime.DayOfWeek != DayOfWeek.Saturday && dateTime.DayOfWeek != DayOfWeek.Sunday ?
                            0 :
                            1;

                        key += $"[{row[i]}]";
                        break;

                    // The channel is upper-cased, so names that differ only in case share a key.
                    case DataColumnType.Channel:
                        row[i] = res.MeterDataDevice.Channel.ToUpper();

                        key += $"[{row[i]}]";
                        break;

                    default:
                        throw new NotImplementedException();
                }
            }

            if (include)
                rows.Add((row, key));
        }

        // A row survives only if it has a bucket and at least one non-null cell in a column for
        // which IsValueType holds. If no column qualifies, Any is false for every row and all read
        // rows are dropped.
        List<int> filterCols = [.. colWithIndexs.Where(x => x.col.IsValueType()).Select(x => x.i)];

        rows = [.. rows.Where(x => x.row[0] != null && filterCols.Any(i => x.row[i] != null))];

        // This is 0, because the time column was added first.
        int dateCol = colWithIndexs[0].i;

        List<DateTime> buckets = GetBuckets(dataPointQueryDto.FromDate.Value, dataPointQueryDto.ToDate.Value,
            dataPointQueryDto.AggregationLevel.Value);

        // With a Tou column the pages read each bucket's peak (0) and off-peak (1) rows by position, so
        // a bucket gets a filler for each of the two it lacks.
        int touCol = colWithIndexs.FindIndex(x => x.col.DataColumnType == DataColumnType.Tou);
        int?[] tous = touCol < 0 ? [null] : [0, 1];
        // A key is the bucket printed as yyyyMMddHHmmss in brackets, followed by the tou in
        // brackets when there is a Tou column; a weekday peak bucket at 10:30 ends in 103000][0].
        // The fixed-width digits make these keys sort in time order.
        string Key(object date, object? tou) => tou is null ? $"[{date:yyyyMMddHHmmss}]" : $"[{date:yyyyMMddHHmmss}][{tou}]";
        // Read rows are reduced to their date and tou parts, so a read on any channel marks its
        // bucket as present.
        HashSet<string> current = [.. rows.Select(r => Key(r.row[0], touCol < 0 ? null : r.row[touCol]))];

        // Add one empty row for each expected bucket (and time of use) that no reading fell into, so
        // the series has no gaps. The key holds only the date and time-of-use parts, so a filler never
        // joins a group that also carries a Channel suffix.
        foreach ((DateTime b, int? tou) in buckets.SelectMany(b => tous, (b, tou) => (b, tou)).Where(x => !current.Contains(Key(x.b, x.tou))).ToList())
        {
            // A filler row has only the date and tou cells set, and it is added after the filter,
            // so the filter does not remove it.
            object[] row = new object[cols];
            row[dateCol] = b;
            if (tou is not null)
                row[touCol] = tou;
            rows.Add((row, Key(b, tou)));
        }


        // Grouping uses the full key, so rows differing in channel stay separate while each filler
        // forms its own group.
        var grouped = rows.GroupBy(x => x.key).ToList();

        List<(object[] row, string key)> filled = [];


        foreach (IGrouping<string, (object[] row, string key)> group in grouped)
        {

            object[] newRow = new object[cols];
            string key = group.Key;

            foreach ((DataFrame.DataColumn col, int i) in colWithIndexs)
            {
                switch (col.Aggregation)
                {
                    // Average and Sum skip nulls. On a filler's all-null cells, Average yields
                    // null but Sum yields 0, so a gap shows as zero in summed columns.
                    case AggregationType.Average:
                        newRow[i] = group.Select(x => x.row[i]).Cast<decimal?>().Where(x => x.HasValue).Average();
                        break;

                    case AggregationType.Sum:
                        newRow[i] = group.Select(x => x.row[i]).Cast<decimal?>().Where(x => x.HasValue).Sum();
                        break;

                    // Max and Min compare the boxed values with the default comparer and yield
                    // null when the group has no value.
                    case AggregationType.Max:
                        newRow[i] = (group.Select(x => x.row[i])).Where(x => x != null).Max();
                        break;

                    case AggregationType.Min:
                        newRow[i] = (group.Select(x => x.row[i])).Where(x => x != null).Min();
                        break;

                    // These three take the first non-null value in group order, which follows the
                    // order rows were added: reads first, fillers after them.
                    case AggregationType.OldestValue:
                    case AggregationType.RecentValue:
                    case AggregationType.Custom:
                        newRow[i] = group.Select(x => x.row[i]).Where(x => x != null).FirstOrDefault();
                        break;

                    // Takes the last non-null value in group order instead of the first.
                    case AggregationType.RecentNonNullValue:
                        newRow[i] = group.Select(x => x.row[i]).Where(x => x != null).LastOrDefault();
                        break;

                    case AggregationType.Count:
                        newRow[i] = group.Select(x => x.row[i]).Where(x => x != null).Count();
                        break;

                    case AggregationType.DistinctCount:
                        // This counts the distinct non-null values in the group.
                        newRow[i] = group.Select(x => x.row[i]).Where(x => x != null).Distinct().Count();
                        break;

                    // Any other aggregation falls back to the first non-null value.
                    default:
                        newRow[i] = group.FirstOrDefault(x => x.row[i] != null).row?[i];
                        break;

                }
            }

            filled.Add((newRow, key));
        }

        // Rows are sorted by key, which orders them by bucket and then by the tou or channel
        // parts; the keys are then dropped.
        dataFrame.Data = [.. ((IEnumerable<(object[] row, string key)>)filled.OrderBy(x => x.key)).Select(x => x.row)];


        // Ranges are taken over the final rows, so the zeros that Sum gives filler buckets count
        // toward MinValue.
        foreach ((DataFrame.DataColumn col, int i) in colWithIndexs.Where(x => x.col.IsValueType()))
        {
            col.MinValue = dataFrame.Data.Select(x => x[i]).Min();
            col.MaxValue = dataFrame.Data.Select(x => x[i]).Max();
        }

        // The distinct count is always stored, but the list of values is filled only when there
        // are 30 or fewer.
        foreach ((DataFrame.DataColumn col, int i) in colWithIndexs.Where(x => x.col.IsDiscreteValue()))
        {
            int discreteValues = dataFrame.Data.Select(x => x[i]).Where(x => x != null).Distinct().Count();
            col.DiscreteValues = discreteValues;

            if (discreteValues <= 30)
            {
                col.DiscreteValueList = [.. dataFrame.Data.Select(x => x[i]).Where(x => x != null).Distinct().Cast<object>()];
            }
        }

        return dataFrame;
    }

    /// <summary>
    /// Rounds a read time down to the start of its bucket, or returns null when the read is before
    /// FromDate or after the end of the ToDate day. Quarterly: month 8 gives (8-1)/3*3+1 = 7.
    /// Weekly goes back to Sunday, since DayOfWeek counts Sunday as 0, so a Wednesday moves back
    /// three days. M15: 10:37 is minute 637, 637/15 = 42, and 42*15 = 630, which is 10:30. Raw
    /// keeps the exact time, and an unknown level drops the read.
    /// </summary>
    private static DateTime? BucketTime(DateTime d, DateTime fromDate, DateTime toDate, AggregationLevel aggregationLevel)
    {
        if (d < fromDate || d >= toDate.Date.AddDays(1))
            return null;

        switch (aggregationLevel)
        {
            case AggregationLevel.Daily:
                return d.Date;
            case AggregationLevel.Hourly:
                return d.Date.AddHours(d.Hour);
            case AggregationLevel.Monthly:
                return new DateTime(d.Year, d.Month, 1);
            case AggregationLevel.Quarterly:
                return new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1);
            case AggregationLevel.Weekly:
                return d.Date.AddDays(-(int)d.DayOfWeek);
            case AggregationLevel.Yearly:
                return new DateTime(d.Year, 1, 1);
            case AggregationLevel.M5:
                return d.Date.AddMinutes(5 * ((d.Hour * 60 + d.Minute) / 5));
            case AggregationLevel.M15:
                return d.Date.AddMinutes(15 * ((d.Hour * 60 + d.Minute) / 15));
            case AggregationLevel.M30:
                return d.Date.AddMinutes(30 * ((d.Hour * 60 + d.Minute) / 30));
            case AggregationLevel.Raw:
                return d;
            default:
                return null;
        }
    }

    /// <summary>
    /// Lists the bucket starts that BucketTime can yield for the range. First it takes every day
    /// from FromDate's date through ToDate's date inclusive, then each level maps or expands those
    /// days. The days start at FromDate's date, so a FromDate after midnight still lists that day's
    /// earlier buckets, even though BucketTime drops reads before FromDate.
    /// </summary>
    private static List<DateTime> GetBuckets(DateTime fromDate, DateTime toDate, AggregationLevel aggregationLevel)
    {
        List<DateTime> all = [];
        DateTime current = fromDate.Date;
        for (; current < toDate.Date.AddDays(1); current = current.AddDays(1))
        {
            all.Add(current);
        }

        switch (aggregationLevel)
        {
            case AggregationLevel.Daily:
                return all;
            // Hourly expands each day into 24 hour starts; the sorting keeps the list in time
            // order.
            case AggregationLevel.Hourly:
                {
                    IEnumerable<int> hours = Enumerable.Range(0, 24);
                    List<DateTime> formatted = [];
                    formatted.AddRange(all.SelectMany(days => hours, (x, y) => x.AddHours(y)).OrderBy(x => x));
                    return formatted;
                }
            // Coarser levels map every day to the start of its period and remove duplicates, so a
            // 31-day month yields a single Monthly bucket.
            case AggregationLevel.Monthly:
                List<DateTime> formattedMonthly = [];
                formattedMonthly.AddRange(all.Select(d => new DateTime(d.Year, d.Month, 1)).Distinct().OrderBy(x => x));
                return formattedMonthly;
            case AggregationLevel.Quarterly:
                List<DateTime> formattedQtrly = [];
                formattedQtrly.AddRange(all.Select(d => new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1)).Distinct().OrderBy(x => x));
                return formattedQtrly;
            case AggregationLevel.Weekly:
                List<DateTime> formattedWeekly = [];
                formattedWeekly.AddRange(all.Select(d => d.Date.AddDays(-(int)d.DayOfWeek)).Distinct().OrderBy(x => x));
                return formattedWeekly;
            case AggregationLevel.Yearly:
                List<DateTime> formattedYearly = [];
                formattedYearly.AddRange(all.Select(d => new DateTime(d.Year, 1, 1)).Distinct().OrderBy(x => x));
                return formattedYearly;
            // Sub-day levels expand each day by 1440 minutes divided by the step: 288 buckets for
            // 5 minutes, 96 for 15 and 48 for 30.
            case AggregationLevel.M5:
                {
                    IEnumerable<int> mins5 = Enumerable.Range(0, 288);
                    List<DateTime> formatted5 = [];
                    formatted5.AddRange(all.SelectMany(days => mins5, (x, y) => x.AddMinutes(y * 5)).OrderBy(x => x));
                    return formatted5;
                }
            case AggregationLevel.M15:
                {
                    IEnumerable<int> mins15 = Enumerable.Range(0, 96);
                    List<DateTime> formatted15 = [];
                    formatted15.AddRange(all.SelectMany(days => mins15, (x, y) => x.AddMinutes(y * 15)).OrderBy(x => x));
                    return formatted15;
                }
            case AggregationLevel.M30:
                {
                    IEnumerable<int> mins30 = Enumerable.Range(0, 48);
                    List<DateTime> formatted30 = [];
                    formatted30.AddRange(all.SelectMany(days => mins30, (x, y) => x.AddMinutes(y * 30)).OrderBy(x => x));
                    return formatted30;
                }
            // Raw has no fixed grid, so an empty list means no filler rows are added; unknown
            // levels are treated the same way.
            case AggregationLevel.Raw:
                return [];
            default:
                return [];
        }
    }
}
