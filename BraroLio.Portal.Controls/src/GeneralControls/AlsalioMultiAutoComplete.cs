/*
 * Wraps a MudAutocomplete whose search hides items already picked; a pick joins a private list,
 * the input is cleared and the whole list is reported through SelectedItemsChanged. Each pick is
 * drawn as a small chip after the input, and closing a chip removes it and reports again.
 * SetSelectedItems fills the list without notifying.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Controls.GeneralControls;

/// <summary>
/// Autocomplete that collects several picks: each chosen item becomes a closable chip, and the
/// selection is reported as one comma-separated string.
/// </summary>
public class AlsalioMultiAutoComplete<T> : ComponentBase
{
    [Parameter] public string Label { get; set; } = string.Empty;
    [Parameter] public Func<string, Task<IEnumerable<T>>>? SearchFunc { get; set; }
    [Parameter] public Margin Margin { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public Variant Variant { get; set; }
    [Parameter] public EventCallback<string> SelectedItemsChanged { get; set; }

    /// <summary>
    /// Picks in the order made; Contains and Remove compare with the items' Equals, which decides
    /// what counts as a repeat.
    /// </summary>
    private readonly List<T> _selectedItems = new();
    /// <summary>
    /// Captured at render so OnItemSelected can clear the input after a pick.
    /// </summary>
    private MudAutocomplete<T>? _autocomplete;

    /// <summary>
    /// Replaces the selection without raising SelectedItemsChanged.
    /// </summary>
    public void SetSelectedItems(List<T> items)
    {
        _selectedItems.Clear();
        _selectedItems.AddRange(items);
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAutocomplete<T>>(0);
        builder.AddComponentParameter(1, nameof(MudAutocomplete<T>.Label), Label);
        builder.AddComponentParameter(2, nameof(MudAutocomplete<T>.SearchFunc), new Func<string, CancellationToken, Task<IEnumerable<T>>>(Search));
        builder.AddComponentParameter(3, nameof(MudAutocomplete<T>.Margin), Margin);
        builder.AddComponentParameter(4, nameof(MudAutocomplete<T>.Dense), Dense);
        builder.AddComponentParameter(5, nameof(MudAutocomplete<T>.Variant), Variant);
        builder.AddComponentParameter(6, nameof(MudAutocomplete<T>.ValueChanged), EventCallback.Factory.Create<T>(this, OnItemSelected));
        builder.AddComponentReferenceCapture(7, value => _autocomplete = (MudAutocomplete<T>)value);
        builder.CloseComponent();

        foreach (var item in _selectedItems)
        {
            builder.OpenComponent<MudChip<T>>(8);
            // Keys each chip by its item so removing one chip keeps the rest matched to their own
            // components.
            builder.SetKey(item);
            builder.AddComponentParameter(9, nameof(MudChip<T>.Value), item);
            builder.AddComponentParameter(10, nameof(MudChip<T>.Text), item?.ToString());
            builder.AddComponentParameter(11, nameof(MudChip<T>.Size), Size.Small);
            // The lambda captures this iteration's item, so each chip's close removes its own
            // item.
            builder.AddComponentParameter(12, nameof(MudChip<T>.OnClose), EventCallback.Factory.Create<MudChip<T>>(this, _ => OnItemRemoved(item)));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Adapts the caller's search, which takes no token, to the autocomplete's signature; with no
    /// SearchFunc it offers nothing.
    /// </summary>
    private async Task<IEnumerable<T>> Search(string text, CancellationToken token)
    {
        if (SearchFunc == null)
        {
            return Array.Empty<T>();
        }
        var items = await SearchFunc(text);
        return items.Where(item => !_selectedItems.Contains(item));
    }

    private async Task OnItemSelected(T item)
    {
        // A null value or a repeat pick does nothing and raises no event.
        if (item == null || _selectedItems.Contains(item))
        {
            return;
        }
        _selectedItems.Add(item);
        if (_autocomplete != null)
        {
            await _autocomplete.ClearAsync();
        }
        // Items join by their ToString: picking A then B reports "A,B"; removing A then reports
        // "B", and removing the last reports an empty string.
        await SelectedItemsChanged.InvokeAsync(string.Join(",", _selectedItems));
    }

    private async Task OnItemRemoved(T item)
    {
        _selectedItems.Remove(item);
        await SelectedItemsChanged.InvokeAsync(string.Join(",", _selectedItems));
    }
}
