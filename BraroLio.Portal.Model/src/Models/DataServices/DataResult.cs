/*
 * Holds a tabular result as a list of DataColumn headers and rows of object arrays indexed in step
 * with them, plus timing, notes and chart titles. The CSV loaders parse each field into a decimal,
 * a DateTime or a trimmed string and tag column formats; any exception is turned into the Error
 * flag and a note rather than thrown. CreateColumnAnalysis stores per-column type and range
 * statistics on DataColumn.Analysis. The column accessors run it when it is missing and use it to
 * reject columns of the wrong type. Cell reads go through a string round trip: dates are written
 * day-first, and DataString2DateTime tries that format first.
 */
using CsvHelper;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraroLio.Portal.Model.Models.DataServices;

/// <summary>
/// Thrown for a missing CSV header and for JSON that deserialises to null. Only the CSV loaders
/// catch it.
/// </summary>
public class DataServiceException(string message) : Exception(message);

public class DataResult
{
    public bool Error { get; set; }

    public int Rows { get; set; }

    [JsonIgnore]
    public int ExecutionTimeMs => (int)EndedUtc.Subtract(StartedUtc).TotalMilliseconds;

    public DateTime StartedUtc { get; set; } = DateTime.UtcNow;

    public DateTime EndedUtc { get; set; } = DateTime.UtcNow;

    public string Url { get; set; } = string.Empty;

    public List<DataNote> Notes { get; set; } = new();

    public string TimeZone { get; set; } = string.Empty;

    public string SeriesName { get; set; } = string.Empty;

    public List<DataColumn> Columns { get; set; } = new();

    /// <summary>
    /// ProcessBody sizes each row to the header count. DataGetString returns empty for a column
    /// past the end of a shorter row.
    /// </summary>
    public List<object?[]> Data { get; set; } = new();

    public bool Pivoted { get; set; } = false;

    public bool Normalised { get; private set; } = false;

    public bool AnalysisComplete { get; private set; } = false;

    public string Title { get; set; } = "To do - title";

    public string YAxisTitle { get; set; } = "To do - YAxisTitle";

    /// <summary>
    /// For each column, all three type flags start true, and each flag is cleared by the first
    /// non-null value that fails its parse. After that the parse is not tried again for that
    /// column. Null, empty and "NULL" in any case count as nulls.
    /// </summary>
    public void CreateColumnAnalysis()
    {
        for (var colIndex = 0; colIndex < Columns.Count; colIndex++)
        {
            var col = Columns[colIndex];

            var a = new ColumnAnalysis(
                                NonNullCount: 0,
                                NullCount: 0,
                                MaxStringLength: 0,
                                IsInt: true,
                                IsNumeric: true,
                                IsDateTime: true,
                                MinNumber: null,
                                MaxNumber: null,
                                MinDate: null,
                                MaxDate: null,
                                UniqueCount: 0
                            );

            var ints = new List<int>();
            var decimals = new List<decimal>();
            var dateTimes = new List<DateTime>();
            var values = new List<string>();

            for (var rowIndex = 0; rowIndex < Data.Count; rowIndex++)
            {
                var value = Data[rowIndex][colIndex];
                if (value == null)
                {
                    a.NullCount++;
                    continue;
                }

                // DateTime cells become invariant month-first text here, which the invariant
                // DateTime.TryParse below reads back.
                var valueString = Convert.ToString(value, CultureInfo.InvariantCulture);
                if (string.IsNullOrEmpty(valueString) || valueString.ToUpper() == "NULL")
                {
                    a.NullCount++;
                    continue;
                }

                a.NonNullCount++;
                values.Add(valueString);

                if (a.IsInt)
                {
                    if (int.TryParse(valueString, out var i))
                    {
                        ints.Add(i);
                    }
                    else
                    {
                        a.IsInt = false;
                    }
                }

                if (a.IsNumeric)
                {
                    if (decimal.TryParse(valueString, out var d))
                    {
                        // Rounded to six places, so values that differ only beyond that count as
                        // one value for the unique count and for min and max.
                        var rd = Math.Round(d, 6);
                        decimals.Add(rd);
                    }
                    else
                    {
                        a.IsNumeric = false;
                    }
                }

                if (a.IsDateTime)
                {
                    if (DateTime.TryParse(valueString, CultureInfo.InvariantCulture, out var dt))
                    {
                        dateTimes.Add(dt);
                    }
                    else
                    {
                        a.IsDateTime = false;
                    }
                }
            }

            // The int branch runs last and overwrites MinNumber, MaxNumber and UniqueCount.
            // Otherwise UniqueCount ends as the count of distinct strings. For example, "1",
            // "2.5", "2.50" give min 1 and max 2.5, and UniqueCount is 3, not the 2 that the equal
            // decimals would give.
            if (a.HasNonNulls)
            {
                a.MaxStringLength = values.Max(x => x.Length);

                if (a.IsNumeric && !a.IsInt)
                {
                    a.MinNumber = decimals.Min();
                    a.MaxNumber = decimals.Max();
                    a.UniqueCount = decimals.Distinct().Count();
                }

                if (a.IsDateTime)
                {
                    a.MinDate = dateTimes.Min();
                    a.MaxDate = dateTimes.Max();
                    a.UniqueCount = dateTimes.Distinct().Count();
                }

                if (a.IsInt)
                {
                    a.UniqueCount = ints.Distinct().Count();
                    a.MinNumber = ints.Min();
                    a.MaxNumber = ints.Max();
                }
                else
                {
                    a.UniqueCount = values.Distinct().Count();
                }
            }
            else
            {
                // An all-null column is left with no type at all.
                a.IsInt = false;
                a.IsNumeric = false;
                a.IsDateTime = false;
            }

            // Replaces any earlier analysis, so calling this again after Data changes refreshes
            // every column.
            Columns[colIndex].Analysis = a;
        }
    }

    /// <summary>
    /// Analyses all columns if this one has no analysis, and rejects columns whose values do not
    /// all parse as dates.
    /// </summary>
    public DateTime?[] GetColAsDateArray(int col)
    {
        if (col < 0 || col >= Columns.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(col));
        }

        if (Columns[col].Analysis == null)
        {
            CreateColumnAnalysis();
        }

        if (Columns[col].Analysis?.IsDateTime != true)
        {
            throw new InvalidOperationException("Column is not a date column");
        }

        // Nulls and values that do not parse as dates are dropped, so the array can be
        // shorter than Data and holds each date once, ascending.
        return Data
                .Select(x => DataString2DateTime(DataObj2String(x[col])))
                .Where(x => x != null)
                .Distinct()
                .OrderBy(x => x)
                .ToArray();
    }

    /// <summary>
    /// Returns distinct non-empty display strings, ordered as text, so dates sort day-first:
    /// "01/02/2024" comes before "31/01/2024". The zero-count shortcut only applies once an
    /// analysis exists.
    /// </summary>
    public IList<string> GetColAsUniqueValues(int col)
    {
        if (Columns[col].Analysis?.UniqueCount == 0)
        {
            return new List<string>();
        }

        var values = new List<string>();

        for (var row = 0; row < Data.Count; row++)
        {
            var value = DataGetString(row, col);
            if (value != string.Empty)
            {
                values.Add(value);
            }
        }

        return values.Distinct().OrderBy(x => x).ToList();
    }

    /// <summary>
    /// Checks row and column against Data and Columns, then returns empty for a short row or a null
    /// cell. Dates are written as dd/MM/yyyy HH:mm:ss, the first format DataString2DateTime tries.
    /// </summary>
    public string DataGetString(int row, int col)
    {
        ValidateRowCol(row, col);

        if (col >= Data[row].Length)
        {
            return string.Empty;
        }

        var obj = Data[row][col];
        if (obj == null)
        {
            return string.Empty;
        }

        if (obj is DateTime)
        {
            return ((DateTime)obj).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        return Convert.ToString(obj, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>
    /// Same conversion as DataGetString, for a loose value with no bounds checks.
    /// </summary>
    public string DataObj2String(object? obj)
    {
        if (obj == null)
        {
            return string.Empty;
        }

        if (obj is DateTime)
        {
            return ((DateTime)obj).ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        return Convert.ToString(obj, CultureInfo.InvariantCulture) ?? string.Empty;
    }

    /// <summary>
    /// Uses invariant culture, so '.' is the decimal point. Empty or unparsable text gives null
    /// instead of an exception.
    /// </summary>
    public decimal? DataString2Decimal(string? value)
    {
        if (value == string.Empty)
        {
            return default(decimal?);
        }

        try
        {
            return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }
        catch
        {
            return default(decimal?);
        }
    }

    /// <summary>
    /// The order of attempts matters. "03/04/2024 00:00:00" matches the first exact format as 3
    /// April, whereas the general invariant parse would read it month-first as 4 March. Anything
    /// unparsable gives null.
    /// </summary>
    public DateTime? DataString2DateTime(string? value)
    {
        if (value == string.Empty)
        {
            return default(DateTime?);
        }

        try
        {
            var formats = new string[] { "dd/MM/yyyy HH:mm:ss", "yyyy-MM-ddTHH:mm:ss" };
            foreach (var format in formats)
            {
                if (DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
                {
                    return dt;
                }
            }

            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, out var parsed))
            {
                return parsed;
            }

            return default(DateTime?);
        }
        catch
        {
            return default(DateTime?);
        }
    }

    public decimal? DataGetDecimal(int row, int col) => DataString2Decimal(DataGetString(row, col));

    private void ValidateRowCol(int row, int col)
    {
        if (row < 0 || row >= Data.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(row));
        }

        if (col < 0 || col >= Columns.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(col));
        }
    }

    public DateTime? DataGetDate(int row, int col) => DataString2DateTime(DataGetString(row, col));

    /// <summary>
    /// Assumes column 0 holds dates and column 1 holds series names. The result is indexed by
    /// position in the distinct, sorted date array. For dates [d1, d2, d3] and series rows at d1
    /// and d3, the result is [v1, null, v3].
    /// </summary>
    public decimal?[] GetColForSeriesAsNumericArray(int col, string series, bool fillGaps = false)
    {
        if (col < 0 || col >= Columns.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(col));
        }

        if (Columns[col].Analysis == null)
        {
            CreateColumnAnalysis();
        }

        if (Columns[col].Analysis?.IsInt != true &&
            Columns[col].Analysis?.IsNumeric != true)
        {
            throw new InvalidOperationException("Column is not a numeric or int column");
        }

        // Throws unless column 0 analyses as dates.
        var dates = GetColAsDateArray(0);

        var values = new decimal?[dates.Length];

        var dateIndex = 0;
        var started = false;
        // True only when every row has its own distinct, parseable date, so a row index can serve
        // directly as a date index.
        var all = dates.Length == Data.Count;

        for (var row = 0; row < Data.Count; row++)
        {
            if (DataGetString(row, 1) == series)
            {
                if (all)
                {
                    values[row] = DataGetDecimal(row, col);
                    started = true;
                    continue;
                }

                // dateIndex only moves forward, so this series' rows must appear in ascending date
                // order. A row whose date comes earlier, or does not parse, runs off the end and
                // throws.
                while (dates[dateIndex] != DataGetDate(row, 0))
                {
                    dateIndex++;

                    if (dateIndex >= dates.Length)
                    {
                        throw new InvalidDataException("Date not found in date array");
                    }
                }

                values[dateIndex] = DataGetDecimal(row, col);
            }
            else
            {
                // When gaps are filled, the first other-series row after a matching row copies its
                // own value into that row's slot. Later non-matching rows stay null until the
                // series matches again.
                if (fillGaps && started && all)
                {
                    values[row] = DataGetDecimal(row, col);
                    started = false;
                }
            }
        }

        return values;
    }

    /// <summary>
    /// Builds a running total with nulls counted as zero: [1, null, 2] gives [1, 1, 3].
    /// </summary>
    public static decimal[] Accumulate(decimal?[] values)
    {
        decimal accumulator = 0;
        var accDecimal = new decimal[values.Length];

        for (var i = 0; i < values.Length; i++)
        {
            accumulator += values[i].GetValueOrDefault();
            accDecimal[i] = accumulator;
        }

        return accDecimal;
    }

    /// <summary>
    /// Returns one entry per row, with null where a cell is empty or does not parse.
    /// </summary>
    public decimal?[] GetColAsNumericArray(int col)
    {
        if (col < 0 || col >= Columns.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(col));
        }

        if (Columns[col].Analysis == null)
        {
            CreateColumnAnalysis();
        }

        if (Columns[col].Analysis?.IsInt != true && Columns[col].Analysis?.IsNumeric != true)
        {
            throw new InvalidOperationException("Column is not a numeric or int column");
        }

        var values = new decimal?[Data.Count];

        for (var i = 0; i < Data.Count; i++)
        {
            values[i] = DataGetDecimal(i, col);
        }

        return values;
    }

    /// <summary>
    /// Running total over the column, as Accumulate, with empty or unparsable cells adding zero.
    /// </summary>
    public decimal[] GetColAsAccumulatedNumericArray(int col)
    {
        if (col < 0 || col >= Columns.Count)
        {
            throw new ArgumentOutOfRangeException(nameof(col));
        }

        if (Columns[col].Analysis == null)
        {
            CreateColumnAnalysis();
        }

        if (Columns[col].Analysis?.IsInt != true && Columns[col].Analysis?.IsNumeric != true)
        {
            throw new InvalidOperationException("Column is not a numeric or int column");
        }

        var values = new decimal[Data.Count];

        decimal v = 0;
        for (var i = 0; i < Data.Count; i++)
        {
            v += DataGetDecimal(i, col).GetValueOrDefault();
            values[i] = v;
        }

        return values;
    }

    /// <summary>
    /// Steps compareFromDate back one day at a time, at most six, until its weekday matches
    /// fromDate. It then rebuilds compareToDate as the same whole-day span after it; the incoming
    /// compareToDate is ignored. For example, fromDate Monday and toDate Wednesday give a span of 2
    /// days; a Thursday compare start moves back to Monday and ends on Wednesday.
    /// </summary>
    public (DateTime, DateTime) AlignDatesOnDayOfTheWeek(DateTime compareFromDate, DateTime compareToDate, DateTime fromDate, DateTime toDate)
    {
        while (fromDate.DayOfWeek != compareFromDate.DayOfWeek)
        {
            compareFromDate = compareFromDate.AddDays(-1);
        }

        var days = (int)toDate.Subtract(fromDate).TotalDays;
        compareToDate = compareFromDate.AddDays(days);
        return (compareFromDate, compareToDate);
    }

    /// <summary>
    /// Header names get units when they match case-insensitively: kWh for consumption and
    /// generation, Tonnes for co2. Cells go through DataGetString, so dates come out day-first.
    /// </summary>
    public string ExportToCsvString()
    {
        var sb = new StringBuilder();
        var csv = new CsvWriter(new StringWriter(sb), CultureInfo.InvariantCulture, leaveOpen: false);

        foreach (var item in Columns)
        {
            var colName = item.Name.ToLowerInvariant() switch
            {
                "consumption" or "generation" => item.Name + " (kWh)",
                "co2" => item.Name + " (Tonnes)",
                _ => item.Name
            };
            csv.WriteField(colName);
        }

        csv.NextRecord();

        for (var r = 0; r < Data.Count; r++)
        {
            for (var c = 0; c < Columns.Count; c++)
            {
                csv.WriteField(DataGetString(r, c));
            }
            csv.NextRecord();
        }

        return sb.ToString();
    }

    /// <summary>
    /// Does not throw on bad input. A failure sets Error, adds the exception message as a note and
    /// keeps whatever columns and rows were read before it.
    /// </summary>
    public static DataResult LoadFromCsvStream(Stream stream)
    {
        var result = new DataResult();

        try
        {
            result.StartedUtc = DateTime.UtcNow;
            ProcessBody(stream, result);
            result.EndedUtc = DateTime.UtcNow;
        }
        catch (Exception ex)
        {
            result.EndedUtc = DateTime.UtcNow;
            result.Error = true;
            result.Notes.Add(new DataNote("Error", ex.Message));
        }

        return result;
    }

    /// <summary>
    /// Same error handling as the stream loader, reading from a string.
    /// </summary>
    public static DataResult LoadFromCsvString(string csv)
    {
        var result = new DataResult();

        try
        {
            result.StartedUtc = DateTime.UtcNow;
            ProcessBody(csv, result);
            result.EndedUtc = DateTime.UtcNow;
        }
        catch (Exception ex)
        {
            result.EndedUtc = DateTime.UtcNow;
            result.Error = true;
            result.Notes.Add(new DataNote("Error", ex.Message));
        }

        return result;
    }

    /// <summary>
    /// Property names match case-insensitively. Unlike the CSV loaders, this throws instead of
    /// reporting errors in Notes.
    /// </summary>
    public static DataResult LoadFromJsonString(string json)
    {
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
        };

        return JsonSerializer.Deserialize<DataResult>(json, options) ?? throw new DataServiceException("Invalid Json");
    }

    /// <summary>
    /// Rebuilds Data so each cell holds a typed value, chosen from the column analysis in the order
    /// int, decimal, DateTime, then string. Each value is converted through its display string, so
    /// a cell that fails to parse becomes null. Analysis is computed only when column 0 has none.
    /// </summary>
    public void NormaliseDataTypes()
    {
        if (Columns.Count == 0)
        {
            return;
        }

        if (Data.Count == 0)
        {
            return;
        }

        if (Columns[0].Analysis == null)
        {
            CreateColumnAnalysis();
        }

        var newData = new List<object?[]>();

        for (var row = 0; row < Data.Count; row++)
        {
            var rowData = new object?[Data[row].Length];
            for (var col = 0; col < Columns.Count; col++)
            {
                // Cells beyond Columns.Count in a longer row are left null.
                if (Data[row][col] == null)
                {
                    rowData[col] = null;
                }
                else if (Columns[col].Analysis?.IsInt == true)
                {
                    rowData[col] = (int?)DataGetDecimal(row, col);
                }
                else if (Columns[col].Analysis?.IsNumeric == true)
                {
                    rowData[col] = DataGetDecimal(row, col);
                }
                else if (Columns[col].Analysis?.IsDateTime == true)
                {
                    rowData[col] = DataGetDate(row, col);
                }
                else
                {
                    rowData[col] = DataGetString(row, col);
                }
            }

            newData.Add(rowData);
        }

        Data = newData;
    }

    private static void ProcessBody(string body, DataResult result) => ProcessBody(new StringReader(body), result);

    private static void ProcessBody(Stream stream, DataResult result) => ProcessBody(new StreamReader(stream), result);

    /// <summary>
    /// The first record is the header, and each header name becomes a column. Extra fields in later
    /// rows are ignored, and missing ones stay null. Rows counts the data rows only.
    /// </summary>
    private static void ProcessBody(TextReader reader, DataResult result)
    {
        var csv = new CsvReader(reader, CultureInfo.InvariantCulture, leaveOpen: false);

        if (!csv.Read())
        {
            throw new DataServiceException("No header row found");
        }

        csv.ReadHeader();

        foreach (var header in csv.HeaderRecord!)
        {
            result.Columns.Add(new DataColumn(header));
        }

        var rowIndex = 0;

        while (csv.Read())
        {
            result.Data.Add(new object[result.Columns.Count]);

            for (var colIndex = 0; colIndex < csv.ColumnCount && colIndex < result.Columns.Count; colIndex++)
            {
                var str = csv.GetField(colIndex);
                if (string.IsNullOrEmpty(str))
                {
                    result.Data[rowIndex][colIndex] = null;
                    continue;
                }

                str = str.Trim();

                // Numbers are tried before dates, so a field that parses as both is stored as a
                // decimal.
                if (decimal.TryParse(str, out var d))
                {
                    // The format is only set while still empty, so the first typed value decides
                    // it. A column starting "12" and later holding "abc" stays tagged decimal.
                    if (string.IsNullOrEmpty(result.Columns[colIndex].Format))
                    {
                        result.Columns[colIndex].Format = "decimal";
                    }

                    result.Data[rowIndex][colIndex] = d;
                    continue;
                }

                if (DateTime.TryParse(str, CultureInfo.InvariantCulture, out var dt))
                {
                    if (string.IsNullOrEmpty(result.Columns[colIndex].Format))
                    {
                        result.Columns[colIndex].Format = "DateTime";
                    }

                    result.Data[rowIndex][colIndex] = dt;
                    continue;
                }

                result.Data[rowIndex][colIndex] = str;
            }

            rowIndex++;
        }

        result.Rows = rowIndex;
    }

    /// <summary>
    /// Case-insensitive search that returns the first matching column, or null.
    /// </summary>
    public DataColumn? GetDataColumn(string name)
    {
        return Columns.Find(x => x.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
    }

    public int GetDataColumnIndex(string name)
    {
        var col = GetDataColumn(name);

        if (col == null)
        {
            return -1;
        }

        return Columns.IndexOf(col);
    }

    /// <summary>
    /// Overwrites every column's Format by testing all non-null values. Numeric wins over DateTime,
    /// and scanning stops once both fail. A column with only nulls gets "decimal", because neither
    /// flag is ever cleared.
    /// </summary>
    public void AssignColumnFormats()
    {
        var colIndex = 0;

        while (colIndex < Columns.Count)
        {
            var col = Columns[colIndex];
            var isNumeric = true;
            var isDateTime = true;

            var values = Data.Select(t => t[colIndex]).OfType<object>().Select(value => Convert.ToString(value, CultureInfo.InvariantCulture));
            foreach (var value in values)
            {
                if (isNumeric)
                {
                    isNumeric = decimal.TryParse(value, out _);
                }

                if (isDateTime)
                {
                    isDateTime = DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out _);
                }

                if (!isNumeric && !isDateTime)
                {
                    break;
                }
            }

            if (isNumeric)
            {
                col.Format = "decimal";
            }
            else if (isDateTime)
            {
                col.Format = "DateTime";
            }
            else
            {
                col.Format = "string";
            }

            colIndex++;
        }
    }

    /// <summary>
    /// If any single column lacks a format, every column is reassigned, including formats set while
    /// loading.
    /// </summary>
    public void EnsureColumnFormats()
    {
        if (Columns.Any(column => string.IsNullOrEmpty(column.Format)))
        {
            AssignColumnFormats();
        }
    }
}
