/*
 * Shows a tabular DataResult as a grid whose columns are generated at render time from the
 * result's column list. OnParametersSet first asks the result to fill in its column formats.
 * BuildRenderTree then reads each column's Format to pick a decimal, date-time or text column
 * type. Rows are object arrays, so each column reads its cell through an index expression built by
 * GetPropertyLambdaExpression, and date columns take a display pattern chosen from the Interval
 * text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using BraroLio.Portal.Controls.Base;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Controls.DataService
{
    public class CsvGridComponent : ComponentBase
    {

        /// <summary>
        /// The grid renders nothing while this is null.
        /// </summary>
        [Parameter]
        [EditorRequired]

        public DataResult DataResult { get; set; }

        /// <summary>
        /// Any CSS length string; it goes straight to the grid's Height parameter.
        /// </summary>
        [Parameter]
        public string Height { get; set; } = "600px";

        /// <summary>
        /// Free text that only GetDateTimeFormat reads, looking for minute, hour or month without
        /// regard to case; an empty value gives the day-level pattern.
        /// </summary>
        [Parameter]
        public string Interval { get; set; } = "";

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            if (DataResult != null)
            {
                __builder.OpenComponent<AlsalioDataGrid<object[]>>(0);
                // Data must actually hold a List<object[]>, because the explicit cast throws
                // InvalidCastException otherwise. Each row array needs at least as many entries as
                // Columns.
                __builder.AddComponentParameter(1, "Items", (List<object[]>)this.DataResult.Data);
                __builder.AddComponentParameter(2, nameof(Height), Height);
                __builder.AddComponentParameter(3, "Hover", false);
                __builder.AddComponentParameter(4, "Selection", false);
                __builder.AddComponentParameter(5, "Groupable", true);
                // The column template is a nested fragment with its own builder, so its sequence
                // numbers 7-25 are separate from the outer ones. The loop reuses the same numbers
                // for every column, so columns are matched by position when the grid rerenders.
                __builder.AddAttribute(6, "AlsalioDataGridColumnTemplate", (Microsoft.AspNetCore.Components.RenderFragment)(__builder2 =>
                {

                    for (var i = 0; i < DataResult.Columns.Count; i++)
                    {
                        var colInfo = DataResult.Columns[i];
                        // Format comparisons are exact and case-sensitive. A column named
                        // AccountNumber is never shown as a decimal even when formatted as one and
                        // falls through to the text branch.
                        if (colInfo.Format == ("decimal") && colInfo.Name != "AccountNumber")
                        {
                            __builder2.OpenComponent<PropertyColumn<object[], decimal?>>(7);
                            __builder2.AddComponentParameter(8, "Property", GetPropertyLambdaExpression<object[], decimal?>(i));
                            __builder2.AddComponentParameter(9, "Title", colInfo.Name);
                            __builder2.AddComponentParameter(10, "Resizable", true);
                            __builder2.AddComponentParameter(11, "HeaderStyle", "width:11%;padding:0px 20px 0px 10px;");
                            __builder2.AddComponentParameter(12, "CellStyle", "width:11%; padding-right:8px");
                            __builder2.CloseComponent();
                        }
                        else if (colInfo.Format == ("DateTime"))
                        {
                            __builder2.OpenComponent<PropertyColumn<object[], DateTime?>>(13);
                            __builder2.AddComponentParameter(14, "Property", GetPropertyLambdaExpression<object[], DateTime?>(i));
                            __builder2.AddComponentParameter(15, "Title", colInfo.Name);
                            __builder2.AddComponentParameter(16, "Resizable", true);
                            __builder2.AddComponentParameter(17, "HeaderStyle", "width:11%;padding:0px 20px 0px 10px;");
                            __builder2.AddComponentParameter(18, "CellStyle", "width:11%; padding-right:8px");
                            __builder2.AddComponentParameter(19, "Format", GetDateTimeFormat());
                            __builder2.CloseComponent();
                        }
                        else
                        {
                            // Text columns read the cell with a plain cast to string, so the value
                            // at that index must already be a string or null.
                            __builder2.OpenComponent<PropertyColumn<object[], string>>(20);
                            __builder2.AddComponentParameter(21, "Property", GetPropertyLambdaExpression<object[], string>(i));
                            __builder2.AddComponentParameter(22, "Title", colInfo.Name);
                            __builder2.AddComponentParameter(23, "Resizable", true);
                            __builder2.AddComponentParameter(24, "HeaderStyle", "width:11%;padding:0px 20px 0px 10px;");
                            __builder2.AddComponentParameter(25, "CellStyle", "width:11%; padding-right:8px");
                            __builder2.CloseComponent();
                        }
                    }

                }));
                __builder.CloseComponent();
            }
        }

        /// <summary>
        /// Formats are filled in before the render that follows, because BuildRenderTree branches
        /// on each column's Format value.
        /// </summary>
        protected override void OnParametersSet()
        {
            DataResult?.EnsureColumnFormats();
            base.OnParametersSet();
        }

        // Builds the selector x => (P)x[col] for a row of type T
        Expression<Func<T, P>> GetPropertyLambdaExpression<T, P>(int col)
        {
            ParameterExpression pe = Expression.Parameter(typeof(T), "x");

            PropertyInfo prop = typeof(T).GetProperty("Item");

            ConstantExpression httpHeaderName = Expression.Constant(col);
            // ArrayIndex requires T to be an array type. With col 2 and P as decimal? the finished
            // lambda is x => (decimal?)x[2], which unboxes the stored object and throws if it
            // holds a different value type.
            BinaryExpression valueExpression = Expression.ArrayIndex(pe, httpHeaderName);

            var type = typeof(P);
            return Expression.Lambda<Func<T, P>>(Expression.Convert(valueExpression, type), pe);
        }

        /// <summary>
        /// Checks from finest to coarsest. Minute or hour wins first, so an Interval of "Hourly"
        /// gives the date-and-time pattern and "Monthly" gives month and year only. Anything else,
        /// such as "Daily" or an empty value, gives day, month and year.
        /// </summary>
        private string GetDateTimeFormat()
        {
            if (!string.IsNullOrEmpty(this.Interval))
            {
                if (this.Interval.ToLowerInvariant().Contains("minute")
                || this.Interval.ToLowerInvariant().Contains("hour"))
                {
                    return "dd-MMM-yyyy HH: mm";
                }
                else if (this.Interval.ToLowerInvariant().Contains("month"))
                {
                    return "MMM-yyyy";
                }
            }

            return "dd-MMM-yyyy";
        }
    }
}
