/*
 * Code-behind for a generic MudBlazor table that loads rows through a delegate in TableParameters,
 * passing it MudBlazor's table state and the QueryDto parameter. After each load the first
 * returned row becomes the selected item, which the row-class callback then highlights. Searches
 * and tool-button clicks go to the parent through event callbacks and then trigger a reload;
 * parents can also reload or pick a row by index.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI.AlsalioTable.TableHeader;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.UI.AlsalioTable
{
    [Authorize()]
    public partial class AlsalioTable<TRow, TQuery>  
    {
        /// <summary>
        /// Bound to the rendered MudTable and null until then, so the reload calls use the
        /// null-conditional form.
        /// </summary>
        private MudBlazor.MudTable<TRow> _tableRef;
        private bool _noResults;
        private string _searchString = string.Empty;
        [Parameter] public AlsalioTableHeaderparams TableHeaderParams { get; set; } = new AlsalioTableHeaderparams();
        [Parameter] public AlsalioTableParameters<TRow, TQuery> TableParameters { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public TQuery QueryDto { get; set; }
        [Parameter] public EventCallback<string> SearchStringChanged { get; set; }
        [Parameter] public EventCallback<string> ToolButtonClick { get; set; }
        [Parameter] public RenderFragment QueryItems { get; set; }
        [Parameter] public bool ShowButton { get; set; }
        [Parameter] public string ButtonTitle { get; set; }
        [Parameter] public EventCallback OnButtonClick { get; set; }
        [Parameter, Category("Header")] public RenderFragment AlsalioTableHeaderContentTemplate { get; set; }
        [Parameter, Category("Rows")] public RenderFragment<TRow> AlsalioTableRowTemplate { get; set; }
        [Parameter, Category("Rows")] public RenderFragment<TRow> AlsalioTableRowEditingTemplate { get; set; }
        [Parameter] public TableEditTrigger TableEditTrigger { get; set; }
        private bool _tableLoading = true;
        private bool _noSearch = true;
        /// <summary>
        /// Stays -1 until SelectedRowClassFunc meets the selected item while rendering rows; after
        /// that it holds the last matching row number.
        /// </summary>
        private int _selectedRowNumber = -1;


        /// <summary>
        /// With no loader delegate, or a result that is null or empty, or one that arrives before
        /// _tableRef is bound, _noResults becomes true and the data is returned as it is. For
        /// example, three returned rows with the table bound select the first row and leave
        /// _noResults false.
        /// </summary>
        private async Task<TableData<TRow>> GetTableData(MudBlazor.TableState state, CancellationToken cancellationToken)
        {
            StateHasChanged();
            var tableData = new TableData<TRow>();
            _tableLoading = true;
            _noResults = false;

            if (TableParameters?.Data.ServerDataApiAsync != null)
            {
                tableData = await TableParameters.Data.ServerDataApiAsync.Invoke(state, QueryDto);
                if (tableData.Items != null && tableData.Items.Any() && _tableRef != null)
                {
                    _tableRef.SetSelectedItem(tableData.Items.First());
                }
                else
                {
                    _noResults = true;
                }
            }
            else
            {
                _noResults = true;
            }

            _tableLoading = false;

            return tableData;
        }

        /// <summary>
        /// Returns "row-selected" only when rows are selectable and the row Equals the table's
        /// selected item, so TRow's equality decides the match. A null TableParameters counts as
        /// not selectable.
        /// </summary>
        private string SelectedRowClassFunc(TRow element, int rowNumber)
        {
            if (TableParameters?.IsRowSelectable ?? false)
            {

                if (_tableRef.SelectedItem != null)
                {
                    if (_tableRef.SelectedItem.Equals(element))
                    {
                        _selectedRowNumber = rowNumber;
                        return "row-selected";
                    }
                    else
                    {
                        return string.Empty;
                    }

                }
                else
                {
                    return string.Empty;
                }

            }
            else
            {
                return string.Empty;
            }



        }

        /// <summary>
        /// The parent is notified before the reload. _noSearch ends true for null or empty text.
        /// </summary>
        private void OnSearch(string text)
        {
            SearchStringChanged.InvokeAsync(text);
            _tableRef?.ReloadServerData();
            _noSearch = string.IsNullOrEmpty(text);
        }
        private void OnToolButtonClick(string toolButtonName)
        {
            ToolButtonClick.InvokeAsync(toolButtonName);
            _tableRef?.ReloadServerData();
        }

        public void UpdateSearchString(string text)
        {
            _searchString = text;
        }
        public void ReloadServerData()
        {
            _tableRef?.ReloadServerData();
        }
        public void SetSelectedRow(int rowIndex)
        {
            // rowIndex counts over the currently loaded Items, and a value outside 0..Count-1
            // makes ElementAt throw ArgumentOutOfRangeException.
            _tableRef.SetSelectedItem(_tableRef.Items.ElementAt(rowIndex));
        }
    }
}
