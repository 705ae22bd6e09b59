/*
 * Backs an authorized Blazor component that takes an organization code, purchase group and
 * contract list as parameters. It sends the user either to a create page under that group or to
 * one contract's page, and picks a color class string for each contract from its active flag and
 * status.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.PurchaseGroups.Contracts;

[Authorize]
public partial class PurchaseGroupsContract : ComponentBase
{
    [Inject] public NavigationManager NavManager { get; set; } = null!;
    [Parameter] public required string OrgCode { get; set; } = string.Empty;
    [Parameter] public string PurchaseGroup { get; set; } = string.Empty;
    [Parameter] public required bool IsNewGroup { get; set; }

    [Parameter]
    public List<PurchaseContractDataDto> PurchaseContractList { get; set; } = new List<PurchaseContractDataDto>();

    /// <summary>
    /// True only when there are four or more contracts.
    /// </summary>
    private bool _showShortcut => PurchaseContractList.Count > 3;

    public void NavigateToContract(bool isNew, string? contractNumber = null)
    {
        // isNew takes precedence over contractNumber; when not new and contractNumber is null or
        // empty, no navigation happens.
        if (isNew)
        {
            NavManager.NavigateTo($"/Org/{OrgCode}/PurchaseGroups/{PurchaseGroup}/Agreement-Create");
        }
        else if (!string.IsNullOrEmpty(contractNumber))
        {
            NavManager.NavigateTo($"/Org/{OrgCode}/Agreement/{contractNumber}");
        }
    }

    private string CalcColor(PurchaseContractDataDto contract)
    {
        // Inactivity overrides status, so an inactive Draft contract still gets the pink class;
        // statuses not listed fall back to bg-secondary.
        if (!contract.Active)
            return $"pink lighten-4";
        
        return contract.Status switch
        {
            Model.Enums.ProgressivePurchasing.PPStatusEnum.Draft => $"teal lighten-4",
            Model.Enums.ProgressivePurchasing.PPStatusEnum.Pending => $"blue-grey lighten-3",
            Model.Enums.ProgressivePurchasing.PPStatusEnum.Expired => $"grey lighten-4",
            _ => "bg-secondary",
        };
    }
}
