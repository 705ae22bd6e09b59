using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace BraroLio.Portal.Client.Components.Pages
{
  /// <summary>
  /// Wraps MudLink so pages pass only a target and body.
  /// </summary>
  [Authorize]
  public class AlsalioLink : ComponentBase
  {
    #region Parameters

    /// <summary>
    /// The URL the link will go to when clicked
    /// </summary>
    [Parameter]
    public string Href { get; set; } = null!;

    /// <summary>
    /// The body of the link, this will show as the text for the link element
    /// </summary>
    [Parameter]
    public RenderFragment ChildContent { get; set; } = null!;

    #endregion Parameters

    #region Rendering

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
      builder.OpenComponent<MudLink>(0);
      builder.AddComponentParameter(1, "Href", Href);
      builder.AddAttribute(2, "ChildContent", (RenderFragment)(linkBuilder =>
      {
        // A null ChildContent renders an empty link rather than failing.
        if (ChildContent != null)
        {
          linkBuilder.AddContent(3, ChildContent);
        }
      }));
      builder.CloseComponent();
    }

    #endregion Rendering
  }
}
