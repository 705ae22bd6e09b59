/*
 * Displays one case, taking its data from the required Model parameter that the parent component
 * sets.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using MudBlazor;

namespace BraroLio.Settlements.FrontEnd.Pages.HomeComponents;
public partial class CasePendingCard : ComponentBase
{
    [Parameter, EditorRequired] public Home.HomeViewModel.CaseInfo Model { get; set; } = default!;
}
