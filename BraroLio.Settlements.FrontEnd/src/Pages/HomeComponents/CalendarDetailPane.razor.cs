using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;

using Microsoft.AspNetCore.Authorization;

[Authorize]
public partial class CalendarDetailPane
{
    /// <summary>Gets or sets the model.</summary>
    /// <value>The model.</value>
    [Parameter]
    [EditorRequired]
    public Home.HomeViewModel Model { get; set; } = null!;
}
