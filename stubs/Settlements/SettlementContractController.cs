// STAND-IN (market settlement service): contract sync. The service holds the org's contracts (its
// Contracts table); a sync writes them into the portal's own contract list (Settlement.Contracts,
// CoreRepo.Contracts), which contract/query lists through Portal.Service's SwapContractService.
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities.Settlement;
using BraroLio.Portal.Service;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Stubs.Settlements;

[Route("api/org/{org}/settlement/contract")]
public class SettlementContractController(SettlementStore store, ICoreRepo coreRepo) : SettlementControllerBase(store)
{
    /// <summary>
    /// Syncs every contract the service holds for the org; with force, the org's portal contracts the
    /// service no longer holds (and no purchase swap uses) are removed as well.
    /// </summary>
    [HttpPost("sync")]
    public async Task SyncAll(string org, DateTime date, bool force = false)
    {
        var contracts = await Store.Contracts.Where(x => x.OrgCode == org).ToListAsync();
        foreach (var contract in contracts)
            await SyncAsync(org, contract, date);
        if (force)
        {
            var names = contracts.Select(x => x.ContractName).ToList();
            coreRepo.Contracts.DeleteRange(await coreRepo.Contracts.Items
                .Where(x => x.OrgCode == org && !names.Contains(x.ContractName) && !x.PurchaseSwaps.Any()).ToArrayAsync());
        }
        await coreRepo.SaveChangesAsync();
        await Store.SaveChangesAsync();
    }

    /// <summary>
    /// Syncs one contract: added to or updated in the portal's list when the service holds it,
    /// removed from it when the service does not (JSON null then, as the client reads an answer).
    /// </summary>
    [HttpPost("{contractName}/sync")]
    public async Task<JsonResult> Sync(string org, string contractName, DateTime date, bool force = false)
    {
        var contract = await Store.Contracts.FirstOrDefaultAsync(x => x.OrgCode == org && x.ContractName == contractName);
        if (contract is null)
        {
            var portal = await coreRepo.Contracts.Items
                .FirstOrDefaultAsync(x => x.OrgCode == org && x.ContractName == contractName && !x.PurchaseSwaps.Any());
            if (portal is not null) coreRepo.Contracts.Delete(portal);
            await coreRepo.SaveChangesAsync();
            return new JsonResult(null);
        }
        var synced = await SyncAsync(org, contract, date);
        await coreRepo.SaveChangesAsync();
        await Store.SaveChangesAsync();
        return new JsonResult(new ContractDataDto
        {
            ContractId = synced.ContractId,
            OrgCode = contract.OrgCode,
            ContractName = contract.ContractName,
            Region = contract.Region,
            GlAccountCode = contract.GlAccountCode,
            MeterType = contract.MeterType,
            Profile = contract.Profile,
            ExternalMarginRateCard = contract.ExternalMarginRateCard,
            ExternalRetailRateCard = contract.ExternalRetailRateCard,
            ExternalRetailProduct = contract.ExternalRetailProduct,
            AutoImport = contract.AutoImport,
            ProgressivePurchaseSupported = contract.ProgressivePurchaseSupported,
            ImportSource = contract.ImportSource,
            ExternalMarginProduct = contract.ExternalMarginProduct,
            Margin = contract.Margin,
            LogTxt = contract.LogTxt,
            SuccessfulImport = contract.SuccessfulImport,
            LastImportRunDate = contract.LastImportRunDate,
        });
    }

    private async Task<Contract> SyncAsync(string org, ContractItemDto contract, DateTime date)
    {
        var portal = await coreRepo.Contracts.Items.FirstOrDefaultAsync(x => x.OrgCode == org && x.ContractName == contract.ContractName)
                     ?? coreRepo.Contracts.Add(new Contract { OrgCode = org, ContractName = contract.ContractName ?? string.Empty });
        portal.Region = contract.Region ?? string.Empty;
        contract.LastImportRunDate = date;
        contract.SuccessfulImport = true;
        contract.LogTxt = $"Synced to the portal for {date:yyyy-MM-dd}";
        return portal;
    }
}
