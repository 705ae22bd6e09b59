/*
 * Wraps a list template with a search box whose text is two-way bound to the parent. A private
 * field holds the local text, and the internal property pushes edits out through
 * SearchTextChanged, while every parameter update copies SearchText back in.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BraroLio.Portal.Client.Components.UI;

public partial class AlsalioLeftPanelListView : ComponentBase
{
    [Parameter]
    public bool DottedBorder { get; set; } = true;

    [Parameter]
    public bool Loading { get; set; }

    [Parameter]
    public required RenderFragment ListTemplate { get; set; }

    [Parameter]
    public bool ShowButton { get; set; }

    [Parameter]
    public EventCallback OnButtonClick { get; set; }

    [Parameter]
    public string ButtonTitle { get; set; }

    private string _searchText = string.Empty;

    [Parameter]
    public string SearchText { get; set; } = string.Empty;

    [Parameter]
    public EventCallback<string> SearchTextChanged { get; set; }

    /// <summary>
    /// Setting the same value again returns early, so no duplicate change event is raised; typing
    /// "ab" after "a" stores "ab", mirrors it into SearchText and sends "ab" to the parent.
    /// </summary>
    private string SearchTextInternal
    {
        get => _searchText;
        set
        {
            if (_searchText == value) return;
            _searchText = value;
            SearchText = _searchText;
            SearchTextChanged.InvokeAsync(value);
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        // Runs after each parameter set, so a value the parent pushes down replaces whatever the
        // field held locally.
        _searchText = SearchText;
    }
}
