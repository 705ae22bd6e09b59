using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages
{
  /// <summary>
  /// Two side-by-side grid cells; each width is a MudBlazor grid column count on the xs breakpoint.
  /// </summary>
  [Authorize]
  public class AlsalioLRLayout : ComponentBase
  {
    #region Parameters

    /// <summary>
    /// Render segment for data that should be rendered on the right side of the screen
    /// </summary>
    [Parameter]
    public RenderFragment ContentRight { get; set; } = null!;

    /// <summary>
    /// Render segment for data that should be rendered on the left side of the screen
    /// </summary>
    [Parameter]
    public RenderFragment ContentLeft { get; set; } = null!;

    /// <summary>
    /// Grid width for the left hand side, defaulted to 6
    /// </summary>
    [Parameter]
    [EditorRequired]
    public int LeftWidth { get; set; } = 6;

    /// <summary>
    /// Grid width for the right hand side, defaulted to 6
    /// </summary>
    [Parameter]
    [EditorRequired]
    public int RightWidth { get; set; } = 6;

    #endregion Parameters

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenComponent<MudGrid>(0);
      builder.AddAttribute(1, "ChildContent", (RenderFragment)(gridBuilder =>
      {
        gridBuilder.OpenComponent<MudItem>(2);
        gridBuilder.AddComponentParameter(3, "xs", LeftWidth);
        gridBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(leftBuilder =>
        {
          leftBuilder.AddContent(5, ContentLeft);
        }));
        gridBuilder.CloseComponent();
        // Whitespace between the two cells keeps the output matching the markup form of the
        // layout.
        gridBuilder.AddMarkupContent(6, "\r\n    ");
        gridBuilder.OpenComponent<MudItem>(7);
        gridBuilder.AddComponentParameter(8, "xs", RightWidth);
        gridBuilder.AddAttribute(9, "ChildContent", (RenderFragment)(rightBuilder =>
        {
          rightBuilder.AddContent(10, ContentRight);
        }));
        gridBuilder.CloseComponent();
      }));
      builder.CloseComponent();
    }

    #endregion Rendering
  }
}
