using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.ViewModel.General;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages
{
  /// <summary>
  /// Builds a filter row inside a flat paper: one filter per configured item, a clear button once
  /// any value is non-blank, then the optional actions template.
  /// </summary>
  [Authorize]
  public class AlsalioGridFilterGroup : ComponentBase
  {
    #region Parameters

    /// <summary>
    /// Configure the filter items that should be render into the grid filter group
    /// <para>
    /// These items are what will be shown alongside any search bar or filter 
    /// browse button for the grid
    /// </para>
    /// </summary>
    [Parameter]
    public List<AlsalioGridFilterItem> FilterItems { get; set; } = null!;

    /// <summary>
    /// Enables you to add an actions menu like the standard grid actions, used here to provide
    /// access to custom actions from a component
    /// </summary>
    [Parameter]
    public RenderFragment AlsalioGridFilterGroupActionsTemplate { get; set; } = null!;

    /// <summary>
    /// Style parameter added to the clear grid filter button, used to apply additional styling
    /// to the button
    /// </summary>
    [Parameter]
    public string ClearGridStyle { get; set; } = string.Empty;

    /// <summary>
    /// Occurs when any of the configured filter values have been changed, grabbing the updated
    /// filter values that were passed in
    /// </summary>
    [Parameter]
    public EventCallback<Dictionary<string, string>> FilterValuesChanged { get; set; }

    #endregion Parameters

    #region Private Fields

    /// <summary>
    /// Keyed by item label; items without a label never get an entry, so their values are never
    /// reported in FilterValuesChanged.
    /// </summary>
    private Dictionary<string, string> _filterValues = new Dictionary<string, string>();

    #endregion Private Fields

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenComponent<MudPaper>(0);
      builder.AddComponentParameter(1, "Elevation", 0);
      builder.AddAttribute(2, "ChildContent", (RenderFragment)(paperBuilder =>
      {
        paperBuilder.OpenComponent<MudGrid>(3);
        paperBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(gridBuilder =>
        {
          // A null FilterItems renders no filters, but the clear button and actions template can
          // still render.
          if (FilterItems != null)
          {
            gridBuilder.OpenComponent<Virtualize<AlsalioGridFilterItem>>(5);
            gridBuilder.AddComponentParameter(6, "Items", FilterItems);
            gridBuilder.AddComponentParameter(7, "ChildContent", (RenderFragment<AlsalioGridFilterItem>)(item => itemBuilder =>
            {
              itemBuilder.OpenComponent<AlsalioGridFilter>(8);
              itemBuilder.AddComponentParameter(9, "BreakLine", item.BreakLine);
              itemBuilder.AddComponentParameter(10, "SpaceAhead", item.SpaceAhead);
              itemBuilder.AddComponentParameter(11, "Width", item.Width);
              itemBuilder.AddComponentParameter(12, "FilterType", item.FilterType);
              itemBuilder.AddComponentParameter(13, "Label", item.Label);
              itemBuilder.AddComponentParameter(14, "CustomTemplate", item.CustomTemplate);
              // The lambda captures the item so each filter reports its own value to OnValueChange
              // without the child knowing about the group.
              itemBuilder.AddComponentParameter(15, "ValuesChanged", new Func<string, Task>(value => OnAlsalioGridFilterValuesChanged(item, value)));
              itemBuilder.AddComponentParameter(16, "DataList", item.DataList);
              itemBuilder.AddComponentParameter(17, "GridStyle", item.GridStyle);
              itemBuilder.AddComponentParameter(18, "SearchMethod", item.SearchMethod);
              // Stores the rendered AlsalioGridFilter on the item so ClearAll and SetListValues can
              // reach it; Ref stays null until the first render completes.
              itemBuilder.AddComponentReferenceCapture(19, reference => item.Ref = (AlsalioGridFilter)reference);
              itemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
          }

          // The clear button only appears once at least one labelled filter holds a non-blank
          // value, so it hides again when every value is cleared.
          if (_filterValues.Any(kvp => !string.IsNullOrWhiteSpace(kvp.Value)))
          {
            gridBuilder.OpenComponent<MudItem>(20);
            gridBuilder.AddComponentParameter(21, "Style", ClearGridStyle);
            gridBuilder.AddAttribute(22, "ChildContent", (RenderFragment)(itemBuilder =>
            {
              itemBuilder.OpenComponent<MudButton>(23);
              itemBuilder.AddComponentParameter(24, "Class", "mt-1");
              itemBuilder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAll));
              itemBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(buttonBuilder =>
              {
                buttonBuilder.AddContent(27, "Clear Fields");
              }));
              itemBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
          }
        }));
        paperBuilder.CloseComponent();

        if (AlsalioGridFilterGroupActionsTemplate != null)
        {
          paperBuilder.AddContent(28, AlsalioGridFilterGroupActionsTemplate);
        }
      }));
      builder.CloseComponent();
    }

    #endregion Rendering

    #region Public Methods

    /// <summary>
    /// Seeds every labelled item with a null value so the dictionary passed to FilterValuesChanged
    /// always holds each label, even before it is edited.
    /// </summary>
    protected override void OnInitialized()
    {
      if (FilterItems != null)
      {
        // Duplicate labels collapse into one entry; the last value written for that label wins.
        foreach (var item in FilterItems.Where(item => !string.IsNullOrWhiteSpace(item.Label)))
        {
          _filterValues[item.Label] = null!;
        }
      }

      base.OnInitialized();
    }

    private async Task OnAlsalioGridFilterValuesChanged(AlsalioGridFilterItem item, string value)
    {
      await OnValueChange(item, value);
    }

    /// <summary>
    /// Clears through each filter's own reference rather than resetting the dictionary;
    /// _filterValues only empties if each cleared filter reports back through ValuesChanged.
    /// </summary>
    private void ClearAll()
    {
      if (FilterItems == null)
      {
        return;
      }

      foreach (var item in FilterItems)
      {
        // Items that have not rendered yet have no Ref and are skipped.
        item.Ref?.ClearFilterItem();
      }

      StateHasChanged();
    }

    /// <summary>
    /// Matches items by exact, case-sensitive label, so every item sharing that label receives the
    /// list.
    /// </summary>
    public void SetListValues(string fieldName, List<string> values)
    {
      if (FilterItems == null)
      {
        return;
      }

      foreach (var item in FilterItems.Where(item => item.Label == fieldName))
      {
        item.Ref?.SetListValues(values);
      }
    }

    /// <summary>
    /// The item's own handler runs first, then the shared dictionary is updated, then the whole
    /// dictionary is raised to the parent.
    /// </summary>
    private async Task OnValueChange(AlsalioGridFilterItem item, string value)
    {
      // Items without a ValuesChanged handler skip straight to the shared update.
      if (item.ValuesChanged != null)
      {
        await item.ValuesChanged(value);
      }

      if (!string.IsNullOrWhiteSpace(item.Label))
      {
        _filterValues[item.Label] = value;
      }

      // The same dictionary instance is passed on every change, so a parent that keeps it sees
      // later edits as well.
      await FilterValuesChanged.InvokeAsync(_filterValues);
    }

    #endregion Public Methods
  }
}
