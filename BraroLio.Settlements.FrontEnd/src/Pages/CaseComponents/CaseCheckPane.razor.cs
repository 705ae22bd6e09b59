/*
 * Shows the check results of one settlement case, loaded through the org's settlement service and
 * ordered by DisplayOrder. The user can run a recheck from a dialog, after which the list is
 * loaded again.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

/// <summary>
/// The case's check list, grouped as the checks are, with a recheck through CaseCheckResetDialog.
/// </summary>
[Authorize]
public partial class CaseCheckPane
{
    [Parameter] public int CaseId { get; set; }

    [Inject] private ISettlementOrgClientServiceProvider SettlementClient { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;

    private List<VwCaseCheckResultDto> _checks = [];
    private bool _isLoading;
    private int _loadedCaseId;

    private readonly TableGroupDefinition<VwCaseCheckResultDto> _groupDefinition = new()
    {
        Selector = x => x.GroupName
    };

    /// <summary>
    /// Loads only when the case id is positive and differs from the one last loaded, so re-renders
    /// with the same parameter do not fetch again. The id is recorded before the await.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        if (CaseId > 0 && CaseId != _loadedCaseId)
        {
            _loadedCaseId = CaseId;
            await LoadChecks();
        }
    }

    private async Task LoadChecks()
    {
        _isLoading = true;
        var service = await SettlementClient.GetSettlementService();
        // A null answer becomes an empty list.
        _checks = (await service.GetCaseChecks(CaseId) ?? []).OrderBy(x => x.DisplayOrder).ToList();
        _isLoading = false;
    }

    private async Task RecheckAsync()
    {
        var dialog = await DialogService.ShowAsync<CaseCheckResetDialog>("Recheck case",
            new DialogParameters { { nameof(CaseCheckResetDialog.CaseId), CaseId } });
        var result = await dialog.Result;
        if (result is null || result.Canceled)
            return;

        var service = await SettlementClient.GetSettlementService();
        // The dialog's data counts as resetAll only when it is the boolean true. Any other value
        // rechecks without a reset.
        await service.RecheckCase(CaseId, result.Data is true);
        await LoadChecks();
    }
}
