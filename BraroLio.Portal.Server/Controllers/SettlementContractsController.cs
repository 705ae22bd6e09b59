/*
 * Answers the Settlements contracts query by merging two sources: the paged contract list
 * Portal.Service returns for the org, and every detail row the SettlementStore holds for that org.
 * Filters and paging from the body are copied into a swap-contract query, the org's stored rows
 * are loaded whole, and each returned contract is matched to a row by name. Paging figures come
 * only from Portal.Service, so the store enriches the page but never changes its size or count.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Stubs.Settlements;

namespace BraroLio.Portal.Server.Controllers;

/// <summary>
/// The Settlements contracts list (Settlements.FrontEnd's SettlementSwapContractsClient.ListAsync): the org's contracts
/// from Portal.Service (Org[org].SwapContract), with the settlement service's details of each (the stand-in's store).
/// The service's sync routes are the stand-in's (stubs/Settlements).
/// </summary>
[ApiController]
[Authorize]
[Route("api/org/{org}/settlement/contract")]
public class SettlementContractsController(SettlementStore store) : PortalControllerBase
{
    [HttpPost("query")]
    public async Task<BraroLio.Common.Models.QueryResult<ContractItemDto>> Query(string org, ContractQueryDto query)
    {
        // OrgCode is set from the route, not the body, so the query always names the org in the
        // URL. The other fields are copied across one for one.
        var result = await Portal.Create((ResourceName.Org.OrgSettlements, Permission.Read)).Org[org].SwapContract.ListAsync(
            new ISwapContract.SwapContractQueryDto
            {
                ContractName = query.ContractName,
                Region = query.Region,
                OrgCode = org,
                PpContractStartDate = query.PpContractStartDate,
                PpContractEndDate = query.PpContractEndDate,
                PageNum = query.PageNum,
                PageSize = query.PageSize,
                Search = query.Search,
                OrderBy = query.OrderBy,
                Where = query.Where,
                NoCount = query.NoCount,
                CountOnly = query.CountOnly,
            });
        // This loads all of the org's rows, not just those for this page, without change tracking.
        // An org with no rows gives an empty list, and then every item takes the bare form below.
        var details = await store.Contracts.AsNoTracking().Where(x => x.OrgCode == org).ToListAsync();
        // Matching uses case-sensitive string equality on ContractName and takes the first row
        // when several share a name. For example, a page of contracts A and B with a stored row
        // only for B gives A with just its id, org code and name, and B with the row's region,
        // rates, margin and import fields. Region always comes from the row, never from
        // Portal.Service's item.
        return new BraroLio.Common.Models.QueryResult<ContractItemDto>
        {
            Items = result.Items.Select(item => details.FirstOrDefault(x => x.ContractName == item.ContractName) is { } detail
                ? new ContractItemDto
                {
                    ContractId = item.ContractId,
                    OrgCode = item.OrgCode,
                    ContractName = item.ContractName,
                    Region = detail.Region,
                    GlAccountCode = detail.GlAccountCode,
                    MeterType = detail.MeterType,
                    Profile = detail.Profile,
                    ExternalMarginRateCard = detail.ExternalMarginRateCard,
                    ExternalRetailRateCard = detail.ExternalRetailRateCard,
                    ExternalRetailProduct = detail.ExternalRetailProduct,
                    AutoImport = detail.AutoImport,
                    ProgressivePurchaseSupported = detail.ProgressivePurchaseSupported,
                    ImportSource = detail.ImportSource,
                    ExternalMarginProduct = detail.ExternalMarginProduct,
                    Margin = detail.Margin,
                    LogTxt = detail.LogTxt,
                    SuccessfulImport = detail.SuccessfulImport,
                    LastImportRunDate = detail.LastImportRunDate,
                }
                : new ContractItemDto { ContractId = item.ContractId, OrgCode = item.OrgCode, ContractName = item.ContractName }).ToList(),
            PageNum = result.PageNum,
            PageSize = result.PageSize,
            TotalCount = result.TotalCount,
        };
    }
}
