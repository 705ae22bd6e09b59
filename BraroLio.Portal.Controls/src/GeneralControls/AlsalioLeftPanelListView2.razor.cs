/*
 * Holds the list state behind the panel. The Items parameter is the full set, _items is what is
 * displayed, and _searchTextInternal is the current filter text. Each parameter update resets
 * _items from Items and reapplies the filter, and typing runs the same filter. Choosing an item
 * stores it in _selectedItem and forwards it through ValueChanged.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;

namespace BraroLio.Portal.Controls.GeneralControls;

public partial class AlsalioLeftPanelListView2 : ComponentBase
{
    private IList<PanelListItem> _items = new List<PanelListItem>();
    private string _searchText = string.Empty;
    [Parameter] public string Height { get; set; } = "900px";

    [Parameter] public bool ShowButton { get; set; }

    [Parameter] public EventCallback OnButtonClick { get; set; }

    [Parameter] public IList<PanelListItem>? Items { get; set; }

    [Parameter] public string Value { get; set; }

    [Parameter] public EventCallback<PanelListItem> ValueChanged { get; set; }

    private bool Loading => Items == null;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Rebuilds the view from the current Items and reapplies any active search filter whenever
        // the parent re-renders with new parameters.
        _items = Items ?? new List<PanelListItem>();
        // _searchTextInternal stays null until the first keystroke; the empty-string fallback then
        // shows all of Items.
        SearchTextChanged(_searchTextInternal ?? string.Empty);
    }

    private PanelListItem? _selectedItem;

    public class PanelListItem
    {
        public string Title { get; set; } = string.Empty;
        public string SubText { get; set; } = string.Empty;

        public string? Value { get; set; }
        public Color? ItemColor { get; set; }
        public Color AvatarColor { get; set; }
        public string? AvatarIcon { get; set; }
        public string? AvatarClass { get; set; }
        public string? ItemClass { get; set; }

        /// <summary>
        /// Key prefers Value and falls back to Title. With Value null and Title "Alpha", Key is
        /// "Alpha".
        /// </summary>
        public string Key => Value ?? Title;
    }

    private async Task SelectedValueChanged(object item)
    {
        if (item is PanelListItem panelListItem)
        {
            // This reference check stops a second ValueChanged when the list reports the item
            // already held, so the parent hears each change once.
            if (ReferenceEquals(panelListItem, _selectedItem)) return;
            _selectedItem = panelListItem;
            await ValueChanged.InvokeAsync(_selectedItem);
        }
    }

    private string? _searchTextInternal;

    private void SearchTextChanged(string searchText)
    {
        if (searchText == null) searchText = string.Empty;

        _searchTextInternal = searchText;

        // While Items is null, _items keeps the empty list set in OnParametersSetAsync and only
        // the text is remembered.
        if (Items != null)
        {
            // Whitespace-only text such as "  " shows Items itself, not a copy.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                _items = Items;
            }
            else
            {
                // This is a case-insensitive substring match on Title or SubText. "al" keeps a
                // Title "Alpha" and a SubText "Central". ToList builds a new list and leaves Items
                // untouched.
                _items = Items.Where(x => x.Title.Contains(searchText, StringComparison.OrdinalIgnoreCase) ||
                                          x.SubText.Contains(searchText, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }
    }
}
