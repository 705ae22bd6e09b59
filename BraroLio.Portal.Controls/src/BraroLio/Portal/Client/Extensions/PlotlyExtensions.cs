/*
 * Turns a DataResult into Plotly.Blazor traces for line, stacked area, bar, heat map, surface,
 * tree map and daily profile charts. In that DataResult, column 0 holds timestamps, column 1 may
 * name series, and columns from index 2 on hold values. Each chart builder creates column analysis
 * when it is missing, rejects shapes it cannot draw with ArgumentException, then reads columns
 * through DataResult helpers. The line, area and bar builders share one x list and hand trace
 * creation to the Get*Trace helpers. The heat map, surface and profile builders bucket values into
 * fixed time cells and average them, and the private enums steer the heat map's cell lookup.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Client.Extensions;

/// <summary>
/// Holds no state of its own; each builder recomputes everything from the DataResult it is given,
/// apart from creating column analysis on it when that is missing.
/// </summary>
public static class PlotlyExtensions
{
    /// <summary>
    /// Returns one line trace per numeric value column, or one per pivot value and numeric column,
    /// all sharing the timestamps of column 0 as x.
    /// </summary>
    public static IList<ITrace> GetLineGraph(this DataResult dataResult)
    {
        List<ITrace> traces = [];
        
        var hasPivot = false;
        var hasRepeat = false;
        var hasColName = false;
        // Analysis is created only when column 0 lacks it, so a DataResult analysed earlier is
        // reused; every check below reads these Analysis objects, so this step must come first.
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        // Three columns are needed: timestamps, a series column that may be all null, and at least
        // one value column.
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        // A second column with any non-null value becomes the series key, and each distinct value
        // gets its own group of traces; an all-null second column means the data is plotted
        // unsplit.
        if (dataResult.Columns[1].Analysis!.HasNonNulls)
        {
            hasPivot = true;
            // More than 50 distinct series values is rejected before any trace is built.
            if (dataResult.Columns[1].Analysis!.UniqueCount > 50)
            {
                throw new ArgumentException("Second column is pivot nut contains too many series");
            }
            // hasRepeat is set only here, from column 0's HasUniqueValues, and is passed on as the
            // third argument of GetColForSeriesAsNumericArray.
            if (dataResult.Columns[0].Analysis!.HasUniqueValues)
            {
                hasRepeat = true;
            }
        }
        // With more than three columns there are several value columns, so each pivot trace name
        // gets the column name appended, e.g. pivot North and column Sales give "North - Sales";
        // with exactly three columns the name is just "North".
        if (dataResult.Columns.Count > 3)
        {
            hasColName = true;
        }
        // Only column 2 must be numeric; later value columns that are not numeric are skipped in
        // the loops below rather than rejected.
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }

        //Calculate x-axis
        var x = dataResult.GetX_Axis(0);

        // One x list built from column 0 is shared by every trace. The pivoted trace count is
        // distinct pivot values times numeric value columns, e.g. 3 regions and 2 numeric columns
        // give 6 traces, grouped by pivot value.
        if (hasPivot)
        {
            foreach (var pivot in dataResult.GetColAsUniqueValues(1))
            {
                for (int i = 2; i < dataResult.Columns.Count; i++)
                {
                    if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                        var valueName = hasColName ? pivot +" - " + dataResult.Columns[i].Name : pivot;
                        // The pivot branch asks for only this series' values from column i, while
                        // the unpivoted branch below takes the whole column.
                        var y = dataResult.GetColForSeriesAsNumericArray(i, pivot, hasRepeat).GetY_Axis();
                        var trace = dataResult.GetScatterTrace(i,valueName,x,y);
                        traces.Add(trace);
                    }
                }
            }
        }
        else
        {
            for (int i = 2; i < dataResult.Columns.Count; i++)
            {
                 if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                    var valueName = dataResult.Columns[i].Name;
                    var y = dataResult.GetColAsNumericArray(i).GetY_Axis();
                    var trace = dataResult.GetScatterTrace(i, valueName,x,y);
                    traces.Add(trace);
                }
            }
        }
        
        return traces;
    }

    /// <summary>
    /// Same validation and naming as GetLineGraph, but each series is turned into running totals
    /// and drawn as stacked filled areas.
    /// </summary>
    public static IList<ITrace> GetAccumulatedAreaGraph(this DataResult dataResult)
    {
        List<ITrace> traces = [];
        
        var hasPivot = false;
        var hasRepeat = false;
        var hasColName = false;
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        if (dataResult.Columns[1].Analysis!.HasNonNulls)
        {
            hasPivot = true;
            if (dataResult.Columns[1].Analysis!.UniqueCount > 50)
            {
                throw new ArgumentException("Second column is pivot nut contains too many series");
            }
            if (dataResult.Columns[0].Analysis!.HasUniqueValues)
            {
                hasRepeat = true;
            }
        }
        if (dataResult.Columns.Count > 3)
        {
            hasColName = true;
        }
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }

        //Calculate x-axis
        var x = dataResult.GetX_Axis(0);

        if (hasPivot)
        {
            foreach (var pivot in dataResult.GetColAsUniqueValues(1))
            {
                for (int i = 2; i < dataResult.Columns.Count; i++)
                {
                    if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                        var valueName = hasColName ? pivot +" - " + dataResult.Columns[i].Name : pivot;
                        // For pivoted series the running total comes from the static
                        // DataResult.Accumulate applied to the series values; the unpivoted branch
                        // asks GetColAsAccumulatedNumericArray for it instead.
                        var y = DataResult.Accumulate(dataResult.GetColForSeriesAsNumericArray(i, pivot, hasRepeat)).GetY_Axis();
                        // traces.Count == 0 is true only for the very first trace across all
                        // pivots and columns, so only that trace fills to zero and every later one
                        // fills to the trace added before it.
                        var trace = dataResult.GetAccumulatedScatterTrace(i,valueName,x,y, traces.Count == 0);
                        traces.Add(trace);
                    }
                }
            }
        }
        else
        {
            for (int i = 2; i < dataResult.Columns.Count; i++)
            {
                 if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                    var valueName = dataResult.Columns[i].Name;
                    var y = dataResult.GetColAsAccumulatedNumericArray(i).GetY_Axis();
                    var trace = dataResult.GetAccumulatedScatterTrace(i, valueName,x,y, traces.Count == 0);
                    traces.Add(trace);
                }
            }
        }
        
        return traces;
    }

    /// <summary>
    /// Builds one bar trace per series with the same checks and naming as GetLineGraph, except that
    /// no repeat flag is computed.
    /// </summary>
    public static IList<ITrace> GetStackedBarGraph(this DataResult dataResult)
    {
        List<ITrace> traces = [];
        
        var hasPivot = false;
        var hasColName = false;
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        if (dataResult.Columns[1].Analysis!.HasNonNulls)
        {
            hasPivot = true;
            if (dataResult.Columns[1].Analysis!.UniqueCount > 50)
            {
                throw new ArgumentException("Second column is pivot nut contains too many series");
            }
        }
        if (dataResult.Columns.Count > 3)
        {
            hasColName = true;
        }
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }

        //Calculate x-axis
        var x = dataResult.GetX_Axis(0);

        if (hasPivot)
        {
            foreach (var pivot in dataResult.GetColAsUniqueValues(1))
            {
                for (int i = 2; i < dataResult.Columns.Count; i++)
                {
                    if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                        var valueName = hasColName ? pivot +" - " + dataResult.Columns[i].Name : pivot;
                        // The series lookup gets false as its third argument here in every case.
                        var y = dataResult.GetColForSeriesAsNumericArray(i, pivot, false).GetY_Axis();
                        var trace = dataResult.GetBarTrace(i,valueName,x,y);
                        traces.Add(trace);
                    }
                }
            }
        }
        else
        {
            for (int i = 2; i < dataResult.Columns.Count; i++)
            {
                 if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                    var valueName = dataResult.Columns[i].Name;
                    var y = dataResult.GetColAsNumericArray(i).GetY_Axis();
                    var trace = dataResult.GetBarTrace(i, valueName,x,y);
                    traces.Add(trace);
                }
            }
        }
        
        return traces;
    }

    /// <summary>
    /// Averages each numeric series into a grid of hour-of-day or day-of-week cells and returns one
    /// HeatMap per series, plus a layout grid with a cell for each trace.
    /// </summary>
    public static (IList<ITrace> traces,Plotly.Blazor.LayoutLib.Grid) GetHeatMap(this DataResult dataResult)
    {
        List<HeatMap> traces =[];
        
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }

        // Column 0 is read as dates and sorted ascending; the non-null assertion relies on the
        // HasNulls check above. Both the period detection and the cell positions below use this
        // sorted copy.
        var xArray = dataResult.GetColAsDateArray(0).Select(x=>x!.Value).OrderBy(x=>x).ToArray();

        // GetDateTimePeriods classifies the sampling step of the sorted times, and the period it
        // returns decides the axes below.
        var (period, min) = xArray.GetDateTimePeriods();
        string[] xNames = [];
        string[] yNames = [];
        decimal[,] zSum = new decimal[0,0];
        int[,] zCount = new int[0,0];
        var xAxis = xAxisBy.unknown;
        var yAxis = yAxisBy.unknown;
        
        // distinctDates holds each calendar day once, in ascending order; its length chooses the
        // row layout, and its index gives the row position when rows are dates.
        var distinctDates = xArray.Select(x=>x.Date).Distinct().OrderBy(x=>x).ToArray();
        var firstDate = distinctDates[0];
        var lastDate = distinctDates[^1];
        
        var pivot = false;
        // Pivoting needs more than one distinct second-column value and fewer sorted timestamps
        // than data rows; otherwise all numeric columns are plotted unsplit. The 50-series limit
        // applies only once pivoting is chosen.
        if (dataResult.Columns[1].Analysis!.HasNonNulls && dataResult.Columns[1].Analysis!.UniqueCount > 1)
        {
            if (xArray.Length < dataResult.Data!.Count)
            {
                pivot = true;
                if (dataResult.Columns[1].Analysis!.UniqueCount > 50)
                {
                    throw new ArgumentException("Second column is pivot nut contains too many series");
                }
            }
        }
        
        //SetupAxes;
        if ( period == DateTimePeriods.minutes || period == DateTimePeriods.hours)
        {
            //Day of hour day of time so size to 24 hours
            xAxis = xAxisBy.Hour;
            // Minute or hour data get 24 columns, one per hour of the day. Labels use a 12-hour
            // clock with the current culture's AM/PM designator, e.g. hour 13 gives "01:00 PM".
            xNames = new string[24];
            for (int i = 0; i < 24; i++)
            {
                var time = TimeSpan.FromHours(i);
                xNames[i] = new DateTime().Add(time).ToString("hh:mm tt");
            }
        }
        else
        {
            // Other periods get 7 day-of-week columns. The DayOfWeek cast numbers them from Sunday
            // at 0 to Saturday at 6, matching the (int)DayOfWeek positions used when filling
            // cells.
            xAxis = xAxisBy.Dow;
            xNames = new string[7];
            for (int i = 0; i < 7; i++)
            {
                xNames[i] = ((DayOfWeek)i).ToString();
            }
        }

        // Hourly columns with at most 31 days give one row per date, e.g. 10 days of hourly data
        // give a 24 by 10 grid. Longer hourly spans fold into 7 weekday rows, and day-of-week
        // columns always get 12 month rows.
        if (xAxis == xAxisBy.Hour && distinctDates.Length <= 31)
        {
            yAxis = yAxisBy.Date;
            yNames = new string[distinctDates.Length];
            for (int i = 0; i < distinctDates.Length; i++)
            {
                yNames[i] = $"{distinctDates[i]:yyyy-MM-dd}";
            }
        }
        else if (xAxis == xAxisBy.Hour)
        {
            yAxis = yAxisBy.Dow;
            yNames = new string[7];
            for (int i = 0; i < 7; i++)
            {
                yNames[i] = ((DayOfWeek)i).ToString();
            }
        }
        else
        {
            yAxis = yAxisBy.MonthName;
            yNames = new string[12];
            for (int i = 0; i < 12; i++)
            {
                // The fixed year only builds a date for each month so that "MMMM" yields the
                // culture's full month name; row i holds month i + 1.
                yNames[i] = new DateTime(2021, i + 1, 1).ToString("MMMM");
            }
        }
        
        if (pivot)
        {
            foreach (var pivotValue in dataResult.GetColAsUniqueValues(1))
            {
                for (int i = 2; i < dataResult.Columns.Count; i++)
                {
                    if (dataResult.Columns[i].Analysis!.IsNumeric)
                    {
                         var traceName = pivotValue +" - "+ (dataResult.Columns[i].Name);
                        // The accumulators are recreated for every series so sums and counts never
                        // carry over between traces; they are indexed [x column, y row].
                        zSum = new decimal[xNames.Length,yNames.Length];
                        zCount = new int[xNames.Length,yNames.Length];
                        //Work through the data and add it to the heat map
                        var valueArray = dataResult.GetColForSeriesAsNumericArray(i,pivotValue,false);
                        // Iterates by position in the sorted timestamps: xArray[row] picks the
                        // cell and valueArray[row] supplies the value. Null values are skipped, so
                        // they neither add to the sum nor raise the count.
                        for (int row = 0; row < xArray.Length; row++)
                        {
                            if (valueArray[row] == null)
                            {
                                continue;
                            }

                            var value = (decimal)valueArray[row]!;
                            int xPos=0;
                            int yPos = 0;
                            switch (xAxis)
                            {
                                case xAxisBy.Hour:
                                    // The unknown case and any other value throw; the axis setup
                                    // above assigns a known value before this loop runs.
                                    xPos = xArray[row].Hour;
                                    break;
                                case xAxisBy.Dow:
                                    xPos = (int)xArray[row].DayOfWeek;
                                    break;
                                case xAxisBy.unknown:
                                default:
                                    throw new ArgumentException("Invalid xAxisBy");
                            }
                            switch (yAxis)
                            {
                                case yAxisBy.Date:
                                    // With date rows the row index is the day's position in
                                    // distinctDates, e.g. the third distinct day goes to row 2;
                                    // month rows use Month - 1, so January is 0.
                                    yPos= Array.IndexOf(distinctDates,xArray[row].Date);
                                    break;
                                case yAxisBy.Dow:
                                    yPos = (int)xArray[row].DayOfWeek;
                                    break;
                                case yAxisBy.MonthName:
                                    yPos = xArray[row].Month - 1;
                                    break;
                                case yAxisBy.unknown:
                                default:
                                    throw new ArgumentException("Invalid yAxisBy");
                            }
                            // Sum and count are kept apart so each cell can be averaged later,
                            // e.g. values 4 and 6 in the same cell give 5.
                            zCount[xPos,yPos]++;
                            zSum[xPos,yPos] = zSum[xPos,yPos] + value;
                        }
                        //Transpose and roll to 3 decimals
                        var z= new List<object>();
                        // Rows are emitted in y name order, while X and Y keep
                        // their original order.
                        for (int y = 0; y < yNames.Length; y++)
                        {
                            var zLine = new List<object>();
                            for (int x = 0; x < xNames.Length; x++)
                            {
                                // Plotly takes Z as a list of rows, each holding one value per x
                                // label, so the [x,y] arrays are read with y outer. Cells with no
                                // values become null, not 0, so they are left as gaps; averages
                                // are rounded to 3 decimals, e.g. 10/3 gives 3.333.
                                if (zCount[x,y]>0)
                                {
                                    zLine.Add(Math.Round(zSum[x,y]/zCount[x,y],3));
                                }
                                else
                                {
                                    zLine.Add(null);
                                }
                            }
                            z.Add(zLine);
                        }
                        
                        // Every trace shares the same xNames and yNames arrays. A pivot trace is
                        // named pivot value, a dash and the column name, even when there is only
                        // one value column.
                        var trace = new HeatMap
                        {
                            Name = traceName,
                            X = xNames,
                            Y = yNames,
                            Z = z
                        };
                        traces.Add(trace);
                    }
                }
            }
        
        }
        else
        {
            // Without a pivot, every numeric column from index 2 on becomes one heat map over all
            // rows, named after the column or an empty string when it has no name.
            for (int i = 2; i < dataResult.Columns.Count; i++)
            {
                if (dataResult.Columns[i].Analysis!.IsNumeric)
                {
                    var traceName = dataResult.Columns[i].Name ?? "";
                    zSum = new decimal[xNames.Length,yNames.Length];
                    zCount = new int[xNames.Length,yNames.Length];
                    //Work through the data and add it to the heat map
                    var valueArray = dataResult.GetColAsNumericArray(i);
                    for (int row = 0; row < xArray.Length; row++)
                    {
                        if (valueArray[row] == null)
                        {
                            continue;
                        }

                        var value = (decimal)valueArray[row]!;
                        int xPos=0;
                        int yPos = 0;
                        switch (xAxis)
                        {
                            case xAxisBy.Hour:
                                xPos = xArray[row].Hour;
                                break;
                            case xAxisBy.Dow:
                                xPos = (int)xArray[row].DayOfWeek;
                                break;
                            case xAxisBy.unknown:
                            default:
                                throw new ArgumentException("Invalid xAxisBy");
                        }
                        switch (yAxis)
                        {
                            case yAxisBy.Date:
                                yPos= Array.IndexOf(distinctDates,xArray[row].Date);
                                break;
                            case yAxisBy.Dow:
                                yPos = (int)xArray[row].DayOfWeek;
                                break;
                            case yAxisBy.MonthName:
                                yPos = xArray[row].Month - 1;
                                break;
                            case yAxisBy.unknown:
                            default:
                                throw new ArgumentException("Invalid yAxisBy");
                        }
                        zCount[xPos,yPos]++;
                        zSum[xPos,yPos] = zSum[xPos,yPos] + value;
                    }
                    //Transpose and roll to 3 decimals
                    var z= new List<object>();
                    for (int y = 0; y < yNames.Length; y++)
                    {
                        var zLine = new List<object>();
                        for (int x = 0; x < xNames.Length; x++)
                        {
                            if (zCount[x,y]==0)
                            {
                                zLine.Add(null);
                            }
                            else
                            {
                                zLine.Add(Math.Round(zSum[x,y]/zCount[x,y],3));
                            }
                        }
                        z.Add(zLine);
                    }
                    
                        var trace = new HeatMap
                        {
                            Name = traceName,
                            X = xNames,
                            Y = yNames,
                            Z = z
                        };
                        traces.Add(trace);
                }
            }
        }

        // Zero or one trace gets a 1 by 1 grid. For more, the column count is the square root
        // rounded up and the rows take the rest, e.g. 5 traces give 3 columns and 2 rows, and 4
        // give 2 by 2. The Independent pattern gives each subplot its own axes.
        if (traces.Count <= 1)
        {
            var grid1 = new Plotly.Blazor.LayoutLib.Grid()
            {
                Rows= 1,
                Columns = 1,
                Pattern = Plotly.Blazor.LayoutLib.GridLib.PatternEnum.Independent
            };
            return (traces.ToList<ITrace>(),grid1);
        }
        else
        {
            int columns = (int)Math.Ceiling(Math.Sqrt(traces.Count));
            if (columns < 1)
                columns = 1;
            int rows = (int)Math.Ceiling(traces.Count / (decimal)columns);
            var grid2 = new Plotly.Blazor.LayoutLib.Grid()
            {
                Rows= rows,
                Columns = columns,
                Pattern = Plotly.Blazor.LayoutLib.GridLib.PatternEnum.Independent
            };
            return (traces.ToList<ITrace>(),grid2);
        }
        
        
        
    }
    
    /// <summary>
    /// Builds a single surface from column 2 alone, averaged per time of day and date, or per
    /// weekday and month for coarser data; column 1 and any later columns play no part.
    /// </summary>
    public static IList<ITrace> Get3D_Chart(this DataResult dataResult)
    {
        var trace = new Plotly.Blazor.Traces.Surface();
        
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }

        // Column 0 is sorted, as in GetHeatMap, so that the period detection and the distinct
        // dates come out in time order.
        var xArray = dataResult.GetColAsDateArray(0).Select(x=>x!.Value).OrderBy(x=>x).ToArray();

        var (period, min) = xArray.GetDateTimePeriods();
        string[] xNames = [];
        string[] yNames = [];
        decimal[,] zSum = new decimal[0,0];
        int[,] zCount = new int[0,0];
        
        var distinctDates = xArray.Select(x=>x.Date).Distinct().OrderBy(x=>x).ToArray();
        var firstDate = distinctDates[0];
        var lastDate = distinctDates[^1];

        // For minute or hour data each distinct clock label becomes a column, in the order it
        // first appears in the sorted timestamps, and each day becomes a row. The labels use
        // "hh:mm tt", so seconds are dropped and equal times on different days share a column.
        if (period == DateTimePeriods.minutes || period == DateTimePeriods.hours)
        {
            //Day of hour day of time so size to 24 hours
            xNames = xArray.Select(x=>x.ToString("hh:mm tt")).Distinct().ToArray();
            yNames = distinctDates.Select(x=>x.ToString("yyyy-MM-dd")).ToArray();
            zSum = new decimal[xNames.Length,yNames.Length];
            zCount = new int[xNames.Length,yNames.Length];
            //Work through the data and add it to the heat map
            foreach (var row in dataResult.Data!)
            {
                // Rows are read straight from Data, not from the sorted array. The timestamp and
                // the column 2 value are parsed from their string forms, and a row is skipped when
                // either parse yields no value.
                var xString = dataResult.DataObj2String(row[0]);
                var date = dataResult.DataString2DateTime(xString);
                var value = dataResult.DataString2Decimal(dataResult.DataObj2String(row[2]));
                if (date.HasValue && value.HasValue)
                {
                    // The cell is found by formatting the parsed time and date the same way as the
                    // axis labels and looking up those strings, e.g. a "02:30 PM" reading on the
                    // fourth distinct day lands in that label's column and row 3.
                    var xPos = Array.IndexOf( xNames,date.Value.ToString("hh:mm tt"));
                    var yPos = Array.IndexOf(yNames,date.Value.ToString("yyyy-MM-dd"));
                    zSum[xPos,yPos] = zSum[xPos,yPos] + value.Value;
                    zCount[xPos,yPos]++;
                }
            }
        }
        else
        {
            //Day of week by month so size to 7 days and 12 months
            xNames = new string[7];
            // Coarser data use a fixed 7 by 12 grid: weekday columns starting at Sunday and month
            // rows starting at January, so readings from different years share cells.
            for (int i = 0; i < 7; i++)
            {
                xNames[i] = ((DayOfWeek)i).ToString();
            }
            yNames = new string[12];
            for (int i = 0; i < 12; i++)
            {
                yNames[i] = new DateTime(2021, i + 1, 1).ToString("MMMM");
            }
            zSum = new decimal[xNames.Length,yNames.Length];
            zCount = new int[xNames.Length,yNames.Length];
            //Work through the data and add it to the heat map
            foreach (var row in dataResult.Data!)
            {
                var xString = dataResult.DataObj2String(row[0]);
                var date = dataResult.DataString2DateTime(xString);
                var value = dataResult.DataString2Decimal(dataResult.DataObj2String(row[2]));
                if (date.HasValue && value.HasValue)
                {
                    var xPos = (int)date.Value.DayOfWeek;
                    var yPos = date.Value.Month-1;
                    zSum[xPos,yPos] = zSum[xPos,yPos] + value.Value;
                    zCount[xPos,yPos]++;
                }
            }
        }
        // The surface is named after column 2, since only that column's values are plotted.
        var traceName = dataResult.Columns[2].Name ?? "";
        //Transpose and roll to 3 decimals
        var z= new List<object>();
        // Rows are built in y name order, and empty cells are null.
        for (int y = 0; y < yNames.Length; y++)
        {
            var zLine = new List<object>();
            for (int x = 0; x < xNames.Length; x++)
            {
                if (zCount[x,y]==0)
                {
                    zLine.Add(null);
                }
                else
                {
                    zLine.Add(Math.Round(zSum[x,y]/zCount[x,y],3));
                }
            }
            z.Add(zLine);
        }
        
        trace = new Plotly.Blazor.Traces.Surface
        {
            Name = traceName,
            X = xNames,
            Y = yNames,
            Z = z
        };
        // Returns exactly one trace, even when no row parses and every cell is null.
        return new List<ITrace>() { trace };
    }

    /// <summary>
    /// Builds one tree map with a tile per distinct second-column value, each sized by the sum of
    /// its column 2 values; the timestamp checks still apply, although the tiles do not use the
    /// timestamps.
    /// </summary>
    public static IList<ITrace> GetTreeChart(this DataResult dataResult)
    {
        // Outline width for every tile, applied through Marker.Line below.
        var borderWidth = 2;
        
        var trace = new Plotly.Blazor.Traces.TreeMap();
        
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        // The second column supplies the tile labels, so nulls in it are rejected here.
        if (dataResult.Columns[1].Analysis!.HasNulls)
        {
            throw new ArgumentException("Second     column must not contain nulls");
        }
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }
        
        
        // names fixes the order of labels, values and parents, which must stay aligned index by
        // index because Plotly pairs them by position.
        var names = dataResult.GetColAsUniqueValues(1);
        //Add labels
        trace.Labels = names.Select(x => (object)x).ToList();
        trace.Values = new List<object?>();
        trace.Parents = new List<object?>();
        for (var i = 0; i < names.Count; i++)
        {
            // Each tile's value is the sum of column 2 over the rows whose second column equals
            // that name.
            var sum = dataResult.GetColForSeriesAsNumericArray(2, names[i], false).Sum();
            trace.Values.Add(sum);
            // An empty parent places every tile at the top level, so the chart is one flat layer
            // with no nesting.
            trace.Parents.Add("");
        }
        trace.PathBar = new Plotly.Blazor.Traces.TreeMapLib.PathBar()
        {
            Visible = true
        };
        trace.BranchValues =   Plotly.Blazor.Traces.TreeMapLib.BranchValuesEnum.Total;
        
        trace.Marker = new Plotly.Blazor.Traces.TreeMapLib.Marker()
        {
            Line = new  Plotly.Blazor.Traces.TreeMapLib.MarkerLib.Line()
            {
                Width = borderWidth
            }
        };
        return new List<ITrace>() { trace };
    }
   /// <summary>
   /// Draws one line per weekday showing the average column 2 value in each time slot of the day,
   /// for data sampled in minutes or hours.
   /// </summary>
   public static IList<ITrace> GetProfileChart(this DataResult dataResult)
    {
        var traces = new List<Scatter>();
        
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }

        // Sorting gives GetDateTimePeriods the timestamps in time order; the rows themselves are
        // read from Data further down.
        var xArray = dataResult.GetColAsDateArray(0).Select(x=>x!.Value).OrderBy(x=>x).ToArray();

        var (period, min) = xArray.GetDateTimePeriods();

        // Hourly steps are converted to minutes, e.g. a 2-hour step becomes 120, so both cases
        // share the slot arithmetic below.
        if (period == DateTimePeriods.hours)
        {
            period = DateTimePeriods.minutes;
            min = min * 60;
        }

        // Any other period, such as days, is rejected here.
        if (period != DateTimePeriods.minutes)
        {
            throw new ArgumentException("First column must be a DateTime with a period of 1 minute");
        }

        // A step of a whole day or more would leave less than one slot per day, so it is rejected.
        if (min >= 60 * 24)
        {
            throw new ArgumentException("First column must be a DateTime with a period in minutes");
        }

        // The slot count is the 1440 minutes of a day divided by the step in integer division,
        // e.g. 15 minutes give 96 slots and 60 give 24.
        var intervals = 60 * 24 / min;
        var intervalNames = new string[intervals];
        for (int i = 0; i < intervals; i++)
        {
            // The fixed date only supplies a midnight to add minutes to. Labels use "hh:mm tt",
            // e.g. slot 54 with a 15-minute step reads "01:30 PM".
            var time = new DateTime(2021,1,1,0,0,0).AddMinutes(i * min);
            intervalNames[i] = time.ToString("hh:mm tt");
        }
        var dowNames = new string[7];
        for (int i = 0; i < 7; i++)
        {
            dowNames[i] = ((DayOfWeek)i).ToString();
        }
        
        // Sums and counts are indexed [slot, weekday], with weekday 0 as Sunday, matching
        // dowNames.
        var values = new decimal[intervals,7];
        var counts = new int[intervals,7];

        
        // Each row's timestamp and column 2 value are parsed from strings, and a row is skipped
        // when either parse yields no value.
        foreach (var row in dataResult.Data!)
        {
            var xString = dataResult.DataObj2String(row[0]);
            var date = dataResult.DataString2DateTime(xString);
            var value = dataResult.DataString2Decimal(dataResult.DataObj2String(row[2]));
            if (date.HasValue && value.HasValue)
            {
                // The slot is the minute of the day divided by the step and rounded down, e.g.
                // 13:40 is minute 820, which falls in slot 54 with 15-minute steps.
                var xPos = (date.Value.Minute + date.Value.Hour * 60) / min;
                var yPos = (int)date.Value.DayOfWeek;
                values[xPos,yPos] = values[xPos,yPos] + value.Value;
                counts[xPos,yPos]++;
            }
        }
        //Transpose and roll to 3 decimals
        for (int dow = 0; dow < 7; dow ++)
        {
            // Each weekday's line holds one average per slot, rounded to 3 decimals, with null
            // where that slot had no data, so the line shows a gap there.
            var zLine = new List<object>();
            for (int interval = 0; interval < intervals; interval++)
            {
                if (counts[interval,dow]==0)
                {
                    zLine.Add(null);
                }
                else
                {
                    zLine.Add(Math.Round(values[interval,dow]/counts[interval,dow],3));
                }
            }
            // All seven traces share the slot labels as X and are drawn as straight-segment lines
            // without markers.
            var trace = new Scatter
            {
                Name = dowNames[dow],
                X = intervalNames,
                Y = zLine,
                Mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines,
                 Line = new Plotly.Blazor.Traces.ScatterLib.Line()
                        {
                            Shape = Plotly.Blazor.Traces.ScatterLib.LineLib.ShapeEnum.Linear
                        }
            };
            traces.Add(trace);
        }
        return traces.ToList<ITrace>();
    }
   /// <summary>
   /// Builds a weekday percentile band chart: for each time slot it gathers all Monday-to-Friday
   /// values and draws nine lines, from the 10th to the 90th percentile, with shaded bands between
   /// them.
   /// </summary>
   public static IList<ITrace> GetProfileDistChart(this DataResult dataResult)
    {
        var traces = new List<Scatter>();
        
        if (dataResult.Columns[0].Analysis == null)
        {
            dataResult.CreateColumnAnalysis();
        }
        if (dataResult.Columns.Count < 3)
        {
            throw new ArgumentException("DataResult must have at least 3 columns");
        }
        if (!dataResult.Columns[0].Analysis!.IsDateTime)
        {
            throw new ArgumentException("First column must be a DateTime");
        }
        if (dataResult.Columns[0].Analysis!.HasNulls)
        {
            throw new ArgumentException("First column must not contain nulls");
        }
        if (!dataResult.Columns[2].Analysis!.IsNumeric)
        {
            throw new ArgumentException("Third column must be numeric");
        }

        var xArray = dataResult.GetColAsDateArray(0).Select(x=>x!.Value).OrderBy(x=>x).ToArray();

        var (period, min) = xArray.GetDateTimePeriods();

        if (period == DateTimePeriods.hours)
        {
            period = DateTimePeriods.minutes;
            min = min * 60;
        }

        if (period != DateTimePeriods.minutes)
        {
            throw new ArgumentException("First column must be a DateTime with a period of 1 minute");
        }

        if (min >= 60 * 24)
        {
            throw new ArgumentException("First column must be a DateTime with a period in minutes");
        }

        var intervals = 60 * 24 / min;
        var intervalNames = new string[intervals];
        for (int i = 0; i < intervals; i++)
        {
            var time = new DateTime(2021,1,1,0,0,0).AddMinutes(i * min);
            intervalNames[i] = time.ToString("hh:mm tt");
        }
        
        // Each slot keeps its raw values rather than a sum, since percentiles need the whole
        // distribution.
        var values = new List<decimal>[intervals];
        for (int i = 0; i < intervals; i++)
        {
            values[i] = new List<decimal>();
        }
        
        foreach (var row in dataResult.Data!)
        {
            var xString = dataResult.DataObj2String(row[0]);
            var date = dataResult.DataString2DateTime(xString);
            var value = dataResult.DataString2Decimal(dataResult.DataObj2String(row[2]));
            if (date.HasValue && value.HasValue)
            {
                // Saturday and Sunday rows are dropped, so only weekday readings shape the bands.
                if (date.Value.DayOfWeek != DayOfWeek.Sunday && date.Value.DayOfWeek != DayOfWeek.Saturday)
                {
                    var xPos = (date.Value.Minute + date.Value.Hour * 60) / min;
                    values[xPos].Add(value.Value);
                }
            }
        }
        //Transpose and roll to 3 decimals
       
       
       var lines = new decimal[intervals, 9];
       
       // Takes a sorted list and returns its middle value, or the mean of the two middle values
       // when the count is even, e.g. 1, 2, 3, 4 gives 2.5. It is only called for non-empty lists.
       decimal GetMedian(List<decimal> sortedList)
       {
           int count = sortedList.Count;
           int middle = count / 2;

           if (count % 2 == 0)
           {
               return (sortedList[middle - 1] + sortedList[middle]) / 2;
           }
           else
           {
               return sortedList[middle];
           }
       }
       
       // Picks the element at the count times the fraction, truncated, with no interpolation, e.g.
       // 10 values at 0.1 give index 1 (the second smallest), and 5 values at 0.9 give index 4.
       decimal GetPercentile(List<decimal> sortedList, double percentile)
       {
           int index = (int)(sortedList.Count * percentile);
           return sortedList[index]; 
       }
       
       // Slots with no weekday values keep the array default of 0 in all nine lines.
       for (int i = 0; i < intervals; i++)
        {
            if (values[i].Count > 0)
            {
                // Sorting in place must come before the lookups, since both helpers read positions
                // from a sorted list.
                values[i].Sort();
                lines[i, 0] = GetPercentile(values[i], 0.1);
                lines[i, 1] = GetPercentile(values[i], 0.2);
                lines[i, 2] = GetPercentile(values[i], 0.3);
                lines[i, 3] = GetPercentile(values[i], 0.4);
                lines[i, 4] = GetMedian(values[i]); // Median
                lines[i, 5] = GetPercentile(values[i], 0.6);
                lines[i, 6] = GetPercentile(values[i], 0.7);
                lines[i, 7] = GetPercentile(values[i], 0.8);
                lines[i, 8] = GetPercentile(values[i], 0.9);
            }
        }
        // Nine traces are emitted from the lowest percentile to the highest; this order matters
        // because each fill reaches down to the trace before it.
        for (int p =0; p < 9; p++)
        {
            var lineValues = new List<object?>();
            
            for (int interval = 0; interval < intervals; interval++)
            {
                lineValues.Add(lines[interval,p]);
            }
            // The labels give the share of values at or above each line, so the 10th-percentile
            // line is named "90% >=".
            var areaTrace = new Scatter
            {
                Name = p switch
                {
                    0 => "90% >=",
                    1 => "80% >=",
                    2 => "70% >=",
                    3 => "60% >=",
                    4 => "Median",
                    5 => "40% >=",
                    6 => "30% >=",
                    7 => "20% >=",
                    8 => "10% >=",
                    _ => "Unknown"
                },
                X = intervalNames.ToList<object>(),
                Y = lineValues,
            };
            // Five shades run from light to dark: the outer bands use the lightest shade, and the
            // darkest shade is the median line's colour.
            var colors = new[] { "#f2f0f7","#cbc9e2","#9e9ac8","#756bb1","#54278f" };
            var fillColor = "";
            var lineColor = "";
            
            var width = 1m;
            var mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
            var fill = Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY;
            // The lowest line is a thin black line with no fill, forming the bottom edge of the
            // first band.
            if (p < 1)
            {
                fillColor = "";
                lineColor = "rgb(0, 0, 0)";
                mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
                fill = Plotly.Blazor.Traces.ScatterLib.FillEnum.None;
                width = 1;
            } else if (p < 4 && p>0)
            {
                fillColor = colors[p-1];
                lineColor = colors[p];
                mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.None;
                fill =  Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY;
                
            } else if (p == 4)
            {
                    // The median is a line of width 3 in the darkest shade, and it fills the band
                    // below it with colors[3].
                    fillColor = colors[p-1];
                    lineColor = colors[p];
                    mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
                    fill = Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY;
                    width = 3;
            }  else if (p > 4 && p < 8)
            {
                fillColor = colors[8-p];
                lineColor = colors[8-p];
                mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.None;
                fill = Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY;
            }   else if (p == 8)
            {
                // The top line is thin and black and fills the outermost band with the lightest
                // shade, matching the bottom band.
                fillColor = colors[0];
                lineColor = "rgb(0, 0, 0)";
                width = 1;
                mode = Plotly.Blazor.Traces.ScatterLib.ModeFlag.Lines;
                fill = Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY;
            }   
            // Every trace gets its fill colour and line settings here; the bottom line keeps an
            // empty fill colour, since it has no fill.
            areaTrace.FillColor = fillColor;
            areaTrace.Line = new Plotly.Blazor.Traces.ScatterLib.Line()
            {
                Color = lineColor,
                Width = width
            };
            areaTrace.Mode = mode;
            areaTrace.Fill = fill;
            traces.Add(areaTrace);
        }
        return traces.ToList<ITrace>();
    }
     /// <summary>
     /// Reads the column as dates and boxes each one as an object, keeping null entries as null so
     /// the list stays one-to-one with the date array.
     /// </summary>
     public static IList<object> GetX_Axis(this DataResult dataResult, int colIndex)
    {
        return dataResult.GetColAsDateArray(colIndex).Select<DateTime?, object>(item => !item.HasValue ? null : item.Value).ToList();
    }
    /// <summary>
    /// Boxes nullable values and turns missing ones into null, so Plotly leaves a gap for them.
    /// </summary>
    public static IList<object> GetY_Axis(this decimal?[] y)
    {
        return y.Select<decimal?, object>(item =>
            !item.HasValue ? null : item.Value).ToList();
    }
    /// <summary>
    /// Overload for arrays without nulls, where every entry is boxed as it is.
    /// </summary>
    public static IList<object> GetY_Axis(this decimal[] y)
    {
        return y.Select(item => (object)item).ToList();
    }
    /// <summary>
    /// Creates a scatter trace. The chart builders above pass x and y in every case, so the
    /// fallbacks apply only when an argument is left null.
    /// </summary>
    public static Scatter GetScatterTrace(
        this DataResult dataResult,
        int colIndex,
        string? name = null,
        IList<object>? x = null,
        IList<object>? y = null)
    {
        // When x is omitted it is read as dates from the column at colIndex, the same index used
        // for y.
        if (x == null)
        {
            x = dataResult.GetX_Axis(colIndex);
        }
        if (y == null)
        {
            var data = dataResult.GetColAsNumericArray(colIndex);
            y= data.Select<decimal?, object>(item => !item.HasValue ? null : item.Value).ToList();
        }
        name = name ?? dataResult.Columns[colIndex].Name;

        return new Scatter()
        {
            Name = name,
            X = x,
            Y = y,
            
        };
    }
    /// <summary>
    /// Like GetScatterTrace, but the trace joins stack group "one", so Plotly adds its y values
    /// onto the earlier traces in that group; first picks a fill to zero instead of a fill to the
    /// previous trace.
    /// </summary>
    public static Scatter GetAccumulatedScatterTrace(
        this DataResult dataResult,
        int colIndex,
        string? name = null,
        IList<object>? x = null,
        IList<object>? y = null, bool first = false)
    {
        if (x == null)
        {
            x = dataResult.GetX_Axis(colIndex);
        }
        if (y == null)
        {
            var data = dataResult.GetColAsAccumulatedNumericArray(colIndex);
            y= data.Select(item => (object)item).ToList();
        }
        name = name ?? dataResult.Columns[colIndex].Name;

        return new Scatter()
        {
            Name = name,
            X = x,
            Y = y,
            Fill =  first ? Plotly.Blazor.Traces.ScatterLib.FillEnum.ToZeroY : Plotly.Blazor.Traces.ScatterLib.FillEnum.ToNextY,
            StackGroup = "one"
        };
    }
    /// <summary>
    /// Creates a bar trace with the same fallbacks as GetScatterTrace.
    /// </summary>
    public static Bar GetBarTrace(
        this DataResult dataResult,
        int colIndex,
        string? name = null,
        IList<object>? x = null,
        IList<object>? y = null)
    {
        if (x == null)
        {
            x = dataResult.GetX_Axis(colIndex);
        }
        if (y == null)
        {
            var data = dataResult.GetColAsNumericArray(colIndex);
            y= data.Select<decimal?, object>(item => !item.HasValue ? null : item.Value).ToList();
        }
        name = name ?? dataResult.Columns[colIndex].Name;

        return new Bar()
        {
            Name = name,
            X = x,
            Y = y,
        };
    }
    /// <summary>
    /// Chooses the date part that gives a heat-map cell's column: Hour uses the hour of day and Dow
    /// the day of week. unknown is the starting value and makes the cell lookup throw.
    /// </summary>
    private enum xAxisBy
    {
        unknown,
        Minute,
        Hour,
        Dow,
        Dom
    }

    /// <summary>
    /// Chooses the date part that gives a heat-map cell's row: Date uses the day's index in the
    /// distinct dates, Dow the day of week and MonthName the month. unknown makes the lookup throw.
    /// </summary>
    private enum yAxisBy
    {
        unknown,
        Dow,
        DoM,
        Date,
        MonthName
    }
}
