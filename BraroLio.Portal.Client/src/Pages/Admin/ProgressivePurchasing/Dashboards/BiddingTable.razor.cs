/*
 * Code-behind for an authorized-only Blazor component that takes a trade order list, title and
 * loading flag from its parent and a cascaded MudTheme, and holds a fixed culture and a data grid
 * instance for its markup.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;

[Authorize]
public partial class BiddingTable
{
    [CascadingParameter]
    public required MudTheme Theme { get; set; }
    
    #region Parameters
    [Parameter] public List<TradeOrderDto> Items { get; set; } = new List<TradeOrderDto>();
    [Parameter] public string Title { get; set; } = String.Empty;
    /// <summary>
    /// Defaults to true, so the component counts as loading until the parent passes false.
    /// </summary>
    [Parameter] public bool Loading { get; set; } = true;
    #endregion
    
    #region Fields
    /// <summary>
    /// Fixed to en-AU whatever the current culture is.
    /// </summary>
    private System.Globalization.CultureInfo _cultureInfo = new System.Globalization.CultureInfo("en-AU");
    private AlsalioDataGrid<TradeOrderDto> _alsalioDataGrid = new AlsalioDataGrid<TradeOrderDto>();

    #endregion
}
