/*
 * Same pattern for history records: the parent passes the list and a no-data fragment, and a grid
 * instance typed to HistoryDto is kept here.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations
{
    [Authorize]
    public partial class HistoriesView
    {
        private AlsalioDataGrid<HistoryDto> _alsalioDataGrid = new AlsalioDataGrid<HistoryDto>();
        /// <summary>
        /// Starts as an empty list, so it is non-null until the parent assigns a value.
        /// </summary>
        [Parameter] public List<HistoryDto> Histories { get; set; } = new List<HistoryDto>();
        [Parameter] public RenderFragment NodataComponent { get; set; } = default!;
    }
}
