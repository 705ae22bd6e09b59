/*
 * Renders a given list of export records in a dense, virtualised MudDataGrid with a fixed header,
 * resizable columns, a pager and a search box in its toolbar. The grid filters and pages the
 * in-memory ExportFiles list itself. Typing in the search box sets _searchString, which re-renders
 * this component, and the grid's QuickFilter reads that field to keep only the matching rows. Each
 * row shows report name, export date, file name and row count, plus a button that opens the row's
 * FileUrl in a new tab.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Linq.Expressions;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents
{
    [Authorize]
    public class ExportDetails: ComponentBase
    {

        private MudDataGrid<ExportDetail> _grid = null!;

        /// <summary>
        /// Supplied by the parent. The grid works only on this list and never asks for more data.
        /// </summary>
        [Parameter, EditorRequired] public List<ExportDetail> ExportFiles { get; set; } = new();
        /// <summary>
        /// Row counts the pager offers per page: 50 or 100.
        /// </summary>
        private int[] PageSizeOptions { get; set; } = new int[] { 50, 100 };
        private List<Home.HomeViewModel.WeekItem> _itemsByWeek = new();
        private string _searchString = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Each sequence number is fixed to its source position for Blazor's diffing. Gaps such
            // as the missing 28 and 32 are allowed as long as every number stays constant.
            builder.OpenComponent<MudDataGrid<ExportDetail>>(0);
            builder.AddAttribute(1, "Dense", true);
            builder.AddAttribute(2, "Items", (IEnumerable<ExportDetail>)ExportFiles);
            builder.AddAttribute(3, "Virtualize", true);
            builder.AddAttribute(4, "FixedHeader", true);
            builder.AddAttribute(5, "Height", "70vh");
            builder.AddAttribute(6, "RowStyleFunc", _rowStyleFunction);
            builder.AddAttribute(7, "ColumnResizeMode", ResizeMode.Column);
            builder.AddAttribute(8, "QuickFilter", _quickFilter);
            builder.AddAttribute(9, "ToolBarContent", (RenderFragment)(toolbar =>
            {
                toolbar.OpenElement(10, "div");
                toolbar.AddAttribute(11, "class", "d-flex");
                toolbar.AddAttribute(12, "style", "justify-content:end; width:100%");
                toolbar.OpenElement(13, "div");
                toolbar.AddAttribute(14, "style", " max-width:300px;");
                toolbar.OpenComponent<MudTextField<string>>(15);
                toolbar.AddAttribute(16, "Placeholder", "Search");
                toolbar.AddAttribute(17, "Adornment", Adornment.Start);
                // Immediate pushes the value on every keystroke instead of when the field loses
                // focus, so the rows narrow as the user types.
                toolbar.AddAttribute(18, "Immediate", true);
                toolbar.AddAttribute(19, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                toolbar.AddAttribute(20, "IconSize", Size.Medium);
                toolbar.AddAttribute(21, "Class", "mt-0");
                toolbar.AddAttribute(22, "Value", _searchString);
                // The callback is bound to this component. After _searchString is set, this
                // component re-renders and passes the grid a fresh QuickFilter delegate that reads
                // the new text.
                toolbar.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _searchString = value; }));
                toolbar.CloseComponent();
                toolbar.CloseElement();
                toolbar.CloseElement();
            }));
            builder.AddAttribute(24, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<PropertyColumn<ExportDetail, string>>(25);
                columns.AddAttribute(26, "Property", (Expression<Func<ExportDetail, string>>)(x => x.ExportName));
                columns.AddAttribute(27, "Title", "Report Name");
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<ExportDetail, DateTime>>(29);
                columns.AddAttribute(30, "Property", (Expression<Func<ExportDetail, DateTime>>)(x => x.LastExported));
                columns.AddAttribute(31, "Title", "Date");
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<ExportDetail, string>>(33);
                columns.AddAttribute(34, "Property", (Expression<Func<ExportDetail, string>>)(x => x.FileName));
                columns.AddAttribute(35, "Title", "File Name");
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<ExportDetail, int>>(37);
                columns.AddAttribute(38, "CellStyle", "max-width:60px;");
                columns.AddAttribute(39, "Property", (Expression<Func<ExportDetail, int>>)(x => x.RowCount));
                columns.AddAttribute(40, "Title", "Exported Rows");
                columns.CloseComponent();

                columns.OpenComponent<TemplateColumn<ExportDetail>>(42);
                columns.AddAttribute(43, "Title", "");
                // The template gets each row in context.Item. The button links directly to that
                // row's FileUrl, and Target _blank opens it in a new browser tab.
                columns.AddAttribute(44, "CellTemplate", (RenderFragment<CellContext<ExportDetail>>)(context => cell =>
                {
                    cell.OpenComponent<MudIconButton>(45);
                    cell.AddAttribute(46, "Size", Size.Small);
                    cell.AddAttribute(47, "Target", "_blank");
                    cell.AddAttribute(48, "Href", context.Item.FileUrl);
                    cell.AddAttribute(49, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>");
                    cell.AddAttribute(50, "Color", MudBlazor.Color.Primary);
                    cell.AddAttribute(51, "aria-label", "download");
                    cell.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            builder.AddAttribute(52, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<ExportDetail>>(53);
                pager.AddAttribute(54, "PageSizeOptions", PageSizeOptions);
                pager.CloseComponent();
            }));
            // Stores the rendered grid instance in _grid. Because it is assigned during rendering,
            // the field is null until the first render has run.
            builder.AddComponentReferenceCapture(55, value => { _grid = (MudDataGrid<ExportDetail>)value; });
            builder.CloseComponent();
        }

        Func<ExportDetail, int, string> _rowStyleFunction
        {
            get
            {
                return (x, i) =>
                {
                    return string.Empty;
                };
            }
        }

        /// <summary>
        /// A new delegate is built on each read, and it reads _searchString when the grid calls it,
        /// so it filters by the text current at that moment. Empty or whitespace-only text keeps
        /// every row. Otherwise a row stays only if FileName contains the text, ignoring case:
        /// searching "jan" keeps "Export_JAN.csv" but drops "Export_Feb.csv". Report name and the
        /// other columns are not searched.
        /// </summary>
        Func<ExportDetail, bool> _quickFilter
        {
            get
            {
                return x =>
                {
                    if(string.IsNullOrWhiteSpace(_searchString)) { return true; }
                    if (x.FileName.Contains(_searchString, StringComparison.OrdinalIgnoreCase)) { return true; }
                    return false;
                };
            }
        }
    }
}
