/*
 * Extends a generic server-paged grid so that parent rows can be grouped and can expand into a
 * child table. Parent rows come from GridPageParameters.ServerDataApiAsync together with the
 * current filter list. The search box keeps one "search" entry in that list and reloads the group
 * table. Child rows come from the delegate in GridChildPageParameters. Grouping and child
 * visibility use property names passed in as strings and looked up on T by reflection, and both
 * loaders set the shared _tableLoading flag.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System.Linq;
using System.Reflection;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Components.Pages
{
    [Authorize]
    public partial class AlsalioGridGroup<T, TChild>:AlsalioGrid<T>
    {
        /// <summary>
        /// A template provided by the parent component to be rendered as the content of each row in the table.
        /// </summary>
        [Parameter]
        public RenderFragment<T> AlsalioGridGroupRowContentTemplate { get; set; }
        [Parameter]
        public RenderFragment AlsalioGridGroupPageHeaderContentTemplate { get; set; }
        [Parameter]
        public RenderFragment AlsalioGridGroupChildHeaderContentTemplate { get; set; }

        /// <summary>
        /// Names a property of T; a row shows its child content only when that property holds the
        /// bool true.
        /// </summary>
        [Parameter]
        public string ChildContentShowParam { get; set; } = string.Empty;
        [Parameter]
        public string ValueGroupParams { get; set; } = string.Empty;
        /// <summary>
        /// Property name used by the group selector to pick each row's group key.
        /// </summary>
        [Parameter]
        public string SelectorValue { get; set; } = string.Empty;

        [Parameter]
        public AlsalioGridPageChildParameters<TChild> GridChildPageParameters { get; set; }

        /// <summary>
        /// 动态渲染单个子行的模板
        /// </summary>
        [Parameter]
        public RenderFragment<TChild> AlsalioGridChildRowContentTemplate { get; set; }

        /// <summary>
        /// 动态传入的列数，主要用于子行的 MudTd 设置 colspan。
        /// </summary>
        [Parameter]
        public int ColumnCount { get; set; }

        private bool _noResults;
        private readonly bool _childTableNoResults;

        private async Task<TableData<TChild>> GetChildData(TableState state, CancellationToken cancellationToken)
        {
            _tableLoading = true;
            var data = await GridChildPageParameters?.ServerChildDataApiAsync?.Invoke(state);
            _tableLoading = false;
            // Re-renders so the cleared loading flag takes effect in the UI.
            StateHasChanged();
            return data;
        }

        private readonly TableGroupDefinition<T> _groupDefinition;

        public AlsalioGridGroup()
        {
            // The constructor runs before Blazor assigns parameters, so GroupName is copied while
            // SelectorValue still holds its empty initializer. The Selector lambda instead reads
            // SelectorValue each time it runs, so it uses the value assigned later.
            _groupDefinition = new TableGroupDefinition<T>
            {
                GroupName = SelectorValue,
                Indentation = false,
                Expandable = true,
                IsInitiallyExpanded = false,
                Selector = (T item) => typeof(T).GetProperty(SelectorValue)?.GetValue(item, null)
            };
        }

        public List<AlsalioGridPageFilterItemViewModel> _filterItems = new();
        private MudTable<T> _groupTableRef = new();
        private MudTable<TChild> _childTableRef = new();
        private string _searchString = string.Empty;

        private bool IsChildContentVisible(T item)
        {
            Console.WriteLine("IsChildContentVisible");
            // Falling back to an empty name avoids passing null to GetProperty; no property
            // matches an empty name, so the method returns false.
            var property = typeof(T).GetProperty(ChildContentShowParam ?? string.Empty);
            if (property != null )
            {
                var value = property.GetValue(item, null);
                // Only a boxed true counts; a null, false or non-bool value gives false.
                if (value is bool && (bool)value)
                {
                    return true;
                }
            }
            return false; // Default to false if the property does not exist
        }

        private void OnClearButtonClick()
        {
            _searchString = string.Empty;

            // Dropping the search entry makes the reload return rows filtered only by the
            // remaining items.
            _filterItems.RemoveAll(i => i.Type == "search");

            _groupTableRef.ReloadServerData();
        }

        private void OnSearch(string searchTerm)
        {
            // At most one "search" entry is kept. Searching "abc" and then "xy" replaces its
            // Values with ["xy"] instead of adding a second entry, and a blank term removes the
            // entry.
            var searchTermItem = _filterItems.FirstOrDefault(i => i.Type == "search");

            if (string.IsNullOrWhiteSpace(searchTerm))
            {
                if (searchTermItem != null)
                {
                    _filterItems.RemoveAll(i => i.Type == "search");
                }
            }
            else
            {
                if (searchTermItem == null)
                {
                    _filterItems.Add(new AlsalioGridPageFilterItemViewModel()
                    {
                        Type = "search",
                        Values = new List<string>() { searchTerm }
                    });
                }
                else
                {
                    searchTermItem.Values = new List<string>() { searchTerm };
                }
            }

            _groupTableRef.ReloadServerData();
        }

        private async Task<TableData<T>> GetChildTableRecords(TableState state)
        {
            _tableLoading = true;
            _noResults = false;

            // The whole filter list is sent, so the search term and any other filter items are
            // applied by the server together.
            var result = await GridPageParameters.ServerDataApiAsync(state, _filterItems);
            if (result.Items.Any())
            {
                // The first row of a non-empty page is selected; an empty page sets _noResults
                // instead.
                _groupTableRef.SetSelectedItem(result.Items.First());
            }
            else
            {
                _noResults = true;
            }

            _tableLoading = false;
            StateHasChanged();

            return result;
        }
    }
}
