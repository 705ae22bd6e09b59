using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BraroLio.Portal.Client.Components.Pages
{
  /// <summary>
  /// Renders an empty div that the ShowMap script fills; the map only appears once that script
  /// runs.
  /// </summary>
  [Authorize]
  public class AlsalioMap : ComponentBase
  {
    #region Parameters

    /// <summary>
    /// The html id for the map being created, used to identify the map element when creating
    /// the map for an initial address, and when moving the map to address pins
    /// </summary>
    [Parameter]
    public string MapId { get; set; } = string.Empty;

    /// <summary>
    /// The initial address, rendered after the page is loaded and used to identify the start
    /// location of the map.
    /// </summary>
    [Parameter]
    public string InitialAddress { get; set; } = string.Empty;

    /// <summary>
    /// Custom defined height style for controlling how tall the map should render
    /// </summary>
    [Parameter]
    public string Height { get; set; } = string.Empty;


    #endregion Parameters


    #region Injections

    [Inject]
    protected IJSRuntime JsRuntime { get; set; } = null!;

    #endregion Injections

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenElement(0, "div");
      // ShowMap looks the element up by this id, so MapId must be unique on the page.
      builder.AddAttribute(1, "id", MapId);
      // Height is written as-is after "height: ", so it must include units, e.g. "400px"; when
      // empty the style has no value and the div can collapse.
      builder.AddAttribute(2, "style", "height: " + Height);
      builder.CloseElement();
    }

    #endregion Rendering

    #region Public Methods

    /// <summary>
    /// Triggers the render sequence after the page has rendered for the first time
    /// </summary>
    /// <param name="firstRender">First time rendered will be true</param>
    protected override void OnAfterRender(bool firstRender)
    {
      // The script runs only after the first render because the div must exist in the document
      // before ShowMap can find it.
      if (firstRender)
      {
        // The call is not awaited, so script errors are not observed here.
        JsRuntime?.InvokeVoidAsync($"ShowMap", MapId, InitialAddress);
        StateHasChanged();
      }
    }

    #endregion Public Methods
  }
}
