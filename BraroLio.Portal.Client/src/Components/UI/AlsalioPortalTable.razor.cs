/*
 * Generic server-paged table built on MudTable, for row type T and query type Tq. The table's data
 * callback passes the table state and QueryDto to TableParameters.ServerDataApiAsync. It then
 * selects the first returned row, or flags an empty result. A search notifies the parent through
 * SearchStringChanged and then reloads server data. Row clicks go to TableParameters.OnRowClick.
 * Parents can also set the search string or force a reload through the public methods.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.UI
{
    [Authorize]
    public partial class AlsalioPortalTable<T, Tq> : ComponentBase
    {
        private MudTable<T> _tableRef = new MudTable<T>();
        private string _searchString = string.Empty;
        private bool _tableLoading = true;
        private bool _noResults;

        [Parameter]
        public PortalTableParameters<T, Tq> TableParameters { get; set; }

        [Parameter]
        public string Title { get; set; }

        [Parameter]
        public Tq QueryDto { get; set; }

        [Parameter]
        public EventCallback<string> SearchStringChanged { get; set; }

        [Parameter]
        public RenderFragment QueryItems { get; set; }

        [Parameter]
        public RenderFragment PortalTableHeaderContentTemplate { get; set; }

        [Parameter]
        public RenderFragment<T> PortalTableRowTemplate { get; set; }

        private async Task<TableData<T>> GetTableData(TableState state, CancellationToken cancellationToken)
        {
            StateHasChanged();
            // Loading starts true and is cleared only after the API result arrives.
            _tableLoading = true;
            _noResults = false;

            var result = await TableParameters?.ServerDataApiAsync?.Invoke(state, QueryDto);

            // A non-empty page selects its first row, which SelectedRowClassFunc then highlights.
            // An empty page sets _noResults instead.
            if (result.Items.Any())
                _tableRef.SetSelectedItem(result.Items.First());
            else
                _noResults = true;

            _tableLoading = false;
            return result;
        }

        /// <summary>
        /// Returns "row-selected" only for the element equal, by T.Equals, to the current
        /// selection, and an empty string for every other row or when nothing is selected.
        /// </summary>
        private string SelectedRowClassFunc(T element, int rowNumber)
        {
            if (_tableRef.SelectedItem != null)
            {
                if (_tableRef.SelectedItem.Equals(element))
                {
                    return "row-selected";
                }
            }
            return string.Empty;
        }

        private void OnSearch(string searchTerm)
        {
            Console.WriteLine("Search: " + searchTerm);
            SearchStringChanged.InvokeAsync(searchTerm);

            // Reloading runs GetTableData again with the current table state and QueryDto.
            _tableRef.ReloadServerData();

        }

        private void OnRowClick(TableRowClickEventArgs<T> p)
        {
            // Clicks are ignored when no parameters or no row-click handler are set.
            TableParameters?.OnRowClick?.Invoke(p);
        }

        public void UpdateSearchString(string text)
        {
            _searchString = text;
        }

        public void ReloadServerData()
        {
            _tableRef?.ReloadServerData();
        }
    }
}
