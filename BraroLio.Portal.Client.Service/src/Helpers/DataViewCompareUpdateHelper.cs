/*
 * Builds the settings changes that place one query's chart on its own subplot for account or
 * period comparison, and builds the subplot grid that names those axes. Both sides use the same
 * axis numbering. Chart n (1-based) gets x axis n. With a second y axis it gets y axes 2n-1 and
 * 2n, otherwise y axis n. Each UpdateItem is tagged with the query id. It is either Query-typed,
 * for query settings, or Display-typed, for render settings.
 */
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model.Models.DataServices;
using System.Collections.Generic;


namespace BraroLio.Portal.Client.Service.Helpers
{
    public class DataViewCompareUpdateHelper
    {
        /// <summary>
        /// index is zero-based. Example: index 2 with haveSecondYAxis gives x axis 3 and primary y
        /// axis 5, and the secondary series goes on y6, overlaying y5.
        /// </summary>
        public static List<UpdateItem> CreateAccountCompareUpdate(string queryId, int index, bool haveSecondYAxis, bool isSecondYAxis, string accountNumber, string name)
        {
            // 创建Account Compare更新操作
            var onXAxisNumber = index + 1;
            var yAxisStep = haveSecondYAxis ? 2 : 1;
            // Step 2 reserves two y axes per chart, so chart n's primary axis is 2n-1. Step 1
            // makes it n.
            var onYAxisNumber = onXAxisNumber * yAxisStep - (yAxisStep - 1);

            var updates = new List<UpdateItem>();
            updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "Name", Value = name, Id = queryId });
            // The secondary series sits on the axis directly after the chart's primary y axis.
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "OnYAxis", Value = isSecondYAxis ? (onYAxisNumber + 1).ToString() : onYAxisNumber.ToString(), Id = queryId });
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "OnXAxis", Value = isSecondYAxis ? (index + 1).ToString() : onXAxisNumber.ToString(), Id = queryId });
            // The account number makes each compared chart's x axis title distinct.
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "XAxisTitle", Value = $"Meter Read Date - " + accountNumber, Id = queryId });
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "ShowSeriesId", Value = true, Id = queryId });
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "SeriesId", Value = accountNumber, Id = queryId });
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisSide", Value = isSecondYAxis ? "right" : "left", Id = queryId });
            // Anchors the y axis to this chart's x axis, for example "x3" for index 2.
            updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisAnchor", Value = "x" + onXAxisNumber, Id = queryId });
            updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "Account", Value = accountNumber, Id = queryId });

            // Only the secondary series overlays the chart's primary y axis, so the two share one
            // plot area.
            if (isSecondYAxis)
            {
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisOverlaying", Value = "y" + onYAxisNumber, Id = queryId });
            }


            return updates;
        }
        /// <summary>
        /// Lays charts out row-major, chartPerRow to a row, and returns each cell's subplot name
        /// for the grid. The y numbering must match the numbering used by the update builders.
        /// </summary>
        public static DataViewConfiguration.MainDisplay CreateMainDisplay(int chartCount, int chartPerRow, bool haveSecondYAxis, string title)
        {
            // 计算总行数
            var rowCount = (int)Math.Ceiling((double)chartCount / chartPerRow);
            var gridSubplot = new List<object>();
            for (int i = 0; i < rowCount; i++)
            {
                var row = new List<object>();
                for (int j = 0; j < chartPerRow; j++)
                {
                    var chartIndex = i * chartPerRow + j;
                    // Cells past the last chart are skipped, so the last row can hold fewer
                    // entries than ColumnNumber.
                    if (chartIndex >= chartCount) continue;
                    var chartNumber = chartIndex + 1;
                    var s = haveSecondYAxis ? 2 : 1;
                    var y = chartNumber * s - (s - 1);
                    // Axis 1 is named without its number. Chart 1 gives "xy", and chart 3 with a
                    // second y axis gives "x3y5".
                    var xAxisRef = "x" + (chartNumber != 1 ? (object)chartNumber : string.Empty);
                    var yAxisRef = "y" + (y != 1 ? (object)y : string.Empty);
                    var subplot = xAxisRef + yAxisRef;
                    row.Add(subplot);
                    
                }
                gridSubplot.Add(row);
            }
            return new DataViewConfiguration.MainDisplay
                {
                Title = title,
                RowNumber = rowCount,
                ColumnNumber = chartPerRow,
                GridSubplot = gridSubplot
            };
        }

        /// <summary>
        /// chartOrdinalNumber is 1-based. A compare query also gets its own date range and stops
        /// following the parent range. Otherwise only the display settings change. Name is updated
        /// only when one is given.
        /// </summary>
        public static List<UpdateItem> CreatePeriodCompareUpdate(string queryId, int chartOrdinalNumber,bool isCompareQuery, bool haveSecondYAxis, bool isSecondYAxis, DateTime compareFromDate, DateTime compareToDate, string? name = null)
        {

            var updates = new List<UpdateItem>();

            if (isCompareQuery)
            {
                if (name != null)
                {
                    updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "Name", Value = name, Id = queryId });
                }
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "XAxisTitle", Value = $"Meter Read Date - Period {chartOrdinalNumber}", Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "ShowSeriesId", Value = true, Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "SeriesId", Value = $"Period {chartOrdinalNumber}", Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisAnchor", Value = "x" + chartOrdinalNumber, Id = queryId });
                // Turns off the parent date range so the SelfFromDate and SelfToDate set below
                // take effect for this period.
                updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "UseParentDateRange", Value = false, Id = queryId });

                updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "SelfToDate", Value = compareToDate, Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "SelfFromDate", Value = compareFromDate, Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "OnXAxis", Value = chartOrdinalNumber.ToString(), Id = queryId });
                // Only a secondary series on a two-axis chart overlays the primary axis, y(2n-1).
                if (haveSecondYAxis & isSecondYAxis)
                {
                    updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisOverlaying", Value = "y" + (2 * chartOrdinalNumber - 1), Id = queryId });
                }
                // Example for n = 3: no second axis gives "3", the primary of two gives "5", and
                // the secondary gives "6".
                updates.Add(
                    new UpdateItem
                    {
                        Type = PropertyType.Display,
                        Name = "OnYAxis",
                        Value = !haveSecondYAxis ? chartOrdinalNumber.ToString() : (isSecondYAxis ? (2 * chartOrdinalNumber).ToString() : (2 * chartOrdinalNumber - 1).ToString()),
                        Id = queryId
                    }
                );
            }
            else
            {
                // This branch leaves the query's date settings as they were.
                if (name != null)
                {
                    updates.Add(new UpdateItem { Type = PropertyType.Query, Name = "Name", Value = name, Id = queryId });
                }
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "XAxisTitle", Value = $"Meter Read Date - Period {chartOrdinalNumber}", Id = queryId });
                
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "ShowSeriesId", Value = true, Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "SeriesId", Value = $"Period {chartOrdinalNumber}", Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisAnchor", Value = "x" + chartOrdinalNumber, Id = queryId });
                updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "OnXAxis", Value = chartOrdinalNumber.ToString(), Id = queryId });
                if (haveSecondYAxis & isSecondYAxis)
                {
                    updates.Add(new UpdateItem { Type = PropertyType.Display, Name = "YAxisOverlaying", Value = "y" + (2 * chartOrdinalNumber - 1), Id = queryId });
                }
                updates.Add(
                    new UpdateItem
                    {
                        Type = PropertyType.Display,
                        Name = "OnYAxis",
                        Value = !haveSecondYAxis ? chartOrdinalNumber.ToString() : (isSecondYAxis ? (2 * chartOrdinalNumber).ToString() : (2 * chartOrdinalNumber - 1).ToString()),
                        Id = queryId
                    }
                );

            }

            return updates;
        }
    }
}
