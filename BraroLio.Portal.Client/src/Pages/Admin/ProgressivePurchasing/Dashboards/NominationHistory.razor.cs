/*
 * Code-behind for an authorized component that takes a list of contract nominations and an
 * organisation code as parameters and builds each nomination's detail link under that
 * organisation.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Globalization;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
    [Authorize]
    public partial class NominationHistory : ComponentBase
    {
        private CultureInfo _cultureInfo = new("en-AU");
        [Parameter] public List<ContractNominationDto> ContractNominations { get; set; } = new();
        private AlsalioDataGrid<ContractNominationDto> _alsalioDataGrid = new();
        [Parameter] public string OrgCode { get; set; } = string.Empty;

        private string GetNominationDetailUrl(string nominationNumber)
        {
            // Example: OrgCode "abc" and number "N1" give "/org/abc/Nomination/N1"; with OrgCode
            // left at its empty default the result is "/org//Nomination/N1".
            return $"/org/{OrgCode}/Nomination/{nominationNumber}";
        }
    }
}
