/*
 * Authorized-only Blazor component taking an optional market depth DTO and a loading flag from its
 * parent.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;

[Authorize]
public partial class BiddingTile
{
    [Parameter] public ProductMarketDepthDto? MarketDepth { get; set; }
    /// <summary>
    /// Starts true until the parent passes false.
    /// </summary>
    [Parameter] public bool Loading { get; set; } = true;
}
