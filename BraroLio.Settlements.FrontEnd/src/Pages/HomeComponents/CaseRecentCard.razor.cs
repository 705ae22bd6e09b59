/*
 * Declares the editor-required CaseInfo parameter that every render method of this partial class
 * reads, and marks the component with Authorize.
 */
using FluentValidation;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using static BraroLio.Settlements.FrontEnd.Pages.Home.HomeViewModel;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;

[Authorize]
public partial class CaseRecentCard : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public CaseInfo Model { get; set; }
}
