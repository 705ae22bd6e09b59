/*
 * Blazor code-behind, marked [Authorize], that takes child nomination records and a no-data
 * fragment from the parent and holds a grid typed to those records.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations
{
    [Authorize]
    public partial class ChildNominationsView
    {
        private AlsalioDataGrid<ChildNominationDto> _alsalioDataGrid = new AlsalioDataGrid<ChildNominationDto>();
        [Parameter] public List<ChildNominationDto> ChildNominations { get; set; } = new List<ChildNominationDto>();
        /// <summary>
        /// default! only silences the nullable warning; the fragment stays null unless the parent
        /// supplies one.
        /// </summary>
        [Parameter] public RenderFragment NodataComponent { get; set; }=default!;
    }
}
