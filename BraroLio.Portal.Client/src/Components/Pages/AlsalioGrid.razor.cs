/*
 * A generic, authorization-protected Blazor grid that loads its rows through a server callback
 * supplied in GridPageParameters and passes a shared list of filter items to that callback on
 * every load. Search text, filter chips and outside callers change the list and then ask the
 * MudTable reference to reload, which leads back into GetTableData. After each non-empty load the
 * first returned row becomes the selected item. The action buttons hand that selected row, or for
 * export the filter list, to callbacks in the parameters, and button permissions are worked out
 * each time parameters are set.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.General;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public partial class AlsalioGrid<T>
    {
        [Parameter] public AlsalioGridPageParameters<T> GridPageParameters { get; set; }
        [Parameter] public bool NoSearch { get; set; } = false;
        [Parameter] public bool MultiSelection { get; set; } = false;
        [Parameter] public bool DisableButton { get; set; } = false;

        [Parameter] public RenderFragment? AlsalioGridHeaderContentTemplate { get; set; }

        [Parameter] public RenderFragment? AlsalioGridFilterContentTemplate { get; set; }

        [Parameter] public RenderFragment<T>? AlsalioGridRowContentTemplate { get; set; }

        [Parameter] public bool ShowButton { get; set; } = false;

        [Parameter] public string ButtonTitle { get; set; }

        [Parameter] public EventCallback OnButtonClick { get; set; }

        /// <summary>
        /// Set when a load returns null or empty items, and reset at the start of every load.
        /// </summary>
        private bool _noResults = false;

        /// <summary>
        /// Shared filter state: AddFilterItem and OnSearch keep one entry per Type, and the entry
        /// whose Type is "search" holds the search box text.
        /// </summary>
        private List<AlsalioGridPageFilterItemViewModel> _filterItems = new List<AlsalioGridPageFilterItemViewModel>();
        private string _searchString = string.Empty;
        protected bool _tableLoading = true;
        private MudTable<T> _tableRef = new MudTable<T>()!;

        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Applies the initial search string only on first render and only while no search
                // text is set, so it adds the search filter and reloads once.
                if (!string.IsNullOrWhiteSpace(GridPageParameters?.InitialSearchString) && string.IsNullOrWhiteSpace(_searchString))
                {
                    _searchString = GridPageParameters?.InitialSearchString;
                    Task.Delay(200);
                    OnSearch(_searchString);
                }
            }
            return base.OnAfterRenderAsync(firstRender);
        }
        protected override async Task OnParametersSetAsync()
        {
            if (GridPageParameters?.ButtonParameters != null)
            {
                foreach (var item in GridPageParameters.ButtonParameters)
                {
                    // Items without a Permission are always enabled; each other item awaits
                    // HasPermission in turn, in list order.
                    item.HasPermission = item.Permission == null ? true : await HasPermission(item.Permission);
                }
            }
            await base.OnParametersSetAsync();
        }

        protected async Task<TableData<T>> GetTableData(TableState state, List<AlsalioGridPageFilterItemViewModel>? filterItems = null)
        {
            _tableLoading = true;
            _noResults = false;

            // A null argument keeps the existing filters, so the table's own reloads reuse the
            // list built by the search and chip handlers; a passed list replaces it by reference.
            if (filterItems != null)
            {
                _filterItems = filterItems;
            }

            // Both the parameters object and its data callback must be set before the first load.
            var result = await GridPageParameters!.ServerDataApiAsync!(state, _filterItems);

            if (result.Items != null && result.Items.Any())
            {
                // The first row becomes the selected item, so the detail, delete and custom
                // buttons act on it until another row is picked.
                _tableRef.SetSelectedItem(result.Items.First());
            }

            else
            {
                _noResults = true;
            }
            _tableLoading = false;

            // Re-renders so the loading and no-results state shows without waiting for the table's
            // own refresh.
            StateHasChanged();

            return result;
        }

        public void Reload()
        {
            _tableRef.ReloadServerData();
        }

        public void AddFilterItem(AlsalioGridPageFilterItemViewModel filter)
        {
            // Keeps one filter per Type: adding a second "status" filter first removes the old
            // one. The new filter only takes effect on the next reload.
            if (_filterItems.FirstOrDefault(f => f.Type == filter.Type) != null)
            {
                RemoveFilterItem(filter.Type);
            }
            _filterItems.Add(filter);
        }

        public void RemoveFilterItem(string filterType)
        {
            _filterItems.RemoveAll(f => f.Type == filterType);
        }

        private void RowClickEvent(TableRowClickEventArgs<T> rowClickEvent)
        {
            if (rowClickEvent.Item != null)
            {
                GridPageParameters?.OnRowClick?.Invoke(rowClickEvent.Item);
            }
        }

        private void OnClearButtonClick()
        {
            _searchString = string.Empty;
            _filterItems.RemoveAll(i => i.Type == "search");
            _tableRef!.ReloadServerData();
        }

        /// <summary>
        /// Matching uses Equals, so if T overrides equality, a separate instance with equal values
        /// is highlighted too.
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
            var searchFilter = _filterItems.FirstOrDefault(i => i.Type == "search");

            // A blank or whitespace term removes the search filter. Any other term replaces the
            // existing entry's values with a one-item list, so only the latest term is sent.
            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                if (searchFilter != null)
                {
                    _filterItems.RemoveAll(i => i.Type == "search");
                }
            }
            else
            {
                if (searchFilter == null)
                {
                    _filterItems.Add(new AlsalioGridPageFilterItemViewModel()
                    {
                        Type = "search",
                        Values = new List<string> { searchTerm }
                    });
                }
                else
                {
                    searchFilter.Values = new List<string> { searchTerm };
                }
            }

            _tableRef!.ReloadServerData();
        }

        protected void OnFilterItemClosed(MudChip<string> chip)
        {
            // The chip's value is matched against filter Type; when nothing matches, the table
            // only reloads.
            var chipValue = chip.Value as string;

            var filterItem = _filterItems.FirstOrDefault(f => f.Type == chipValue);

            if (filterItem == null)
            {
                _tableRef.ReloadServerData();
                return;
            }

            // The search chip clears the text field, while any other filter is reset through its
            // own ClearFilterItem callback before it is removed.
            if (filterItem.Type == "search")
            {
                _searchString = string.Empty;
            }
            else
            {
                filterItem.ClearFilterItem?.Invoke();
            }

            _filterItems.RemoveAll(i => i.Type == chipValue);
            _tableRef.ReloadServerData();
        }

        private void OnClickDetails()
        {
            GridPageParameters?.DetailAsync?.Invoke(_tableRef.SelectedItem);
        }

        private void OnClickDelete()
        {
            GridPageParameters?.DeleteAsync?.Invoke(_tableRef.SelectedItem);
        }

        private void OnClickExport()
        {
            // Export receives the current filter list rather than the selected row.
            GridPageParameters?.ExportAsync?.Invoke(_filterItems);
        }

        private void OnClickCustomButton01()
        {
            GridPageParameters?.CustomButton01Async.Invoke(_tableRef.SelectedItem);
        }

        private void OnClickCustomButton02()
        {
            GridPageParameters?.CustomButton02Async.Invoke(_tableRef.SelectedItem);
        }

        private async Task OnClickAsync(AlsalioButtonParameter<T> item)
        {
            // A button without a callback does nothing when clicked.
            if (item.OnClickAsync != null)
            {
                await item.OnClickAsync(_tableRef.SelectedItem);
            }
        }
    }
}
