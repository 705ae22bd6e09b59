/*
 * Serves a single purchase group, chosen by name or by id, for reading, updating and deleting.
 * Each constructor builds a deferred query limited to the current org, with the org, customer,
 * contracts and their products loaded, and every method runs that query again. DataAsync maps the
 * group and its contracts into a DTO. UpdateAsync and DeleteAsync load the same row, then change
 * or remove it and save, and UpdateAsync ends by calling DataAsync to return the stored state.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BraroLio.Common.Exceptions;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

internal class PurchaseGroupInstanceService : IPurchaseGroupInstance
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// The constructor builds this query without running it, so each method that enumerates it goes
    /// to the database again.
    /// </summary>
    private readonly IQueryable<PurchaseGroup> _purchaseGroups;

    internal PurchaseGroupInstanceService(string reference, InternalContext internalContext)
    {
        _internalContext = internalContext;
        // GetPurchaseGroups also filters by the caller's org, so a group with the same name in
        // another org is never returned.
        _purchaseGroups = GetPurchaseGroups(_internalContext, x => x.PurchaseGroupName == reference);
    }

    internal PurchaseGroupInstanceService(int purchaseGroupId, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _purchaseGroups = GetPurchaseGroups(_internalContext, x => x.PurchaseGroupId == purchaseGroupId);
    }

    private static IQueryable<PurchaseGroup> GetPurchaseGroups(InternalContext internalContext,
        Expression<Func<PurchaseGroup, bool>> expression)
    {
        return internalContext.CoreRepo.PurchaseGroups.Items
            .Where(x => x.OrgId == internalContext.EntityOrg.OrgId)
            .Where(expression)
            .Include(x => x.Org)
            .Include(s => s.Customer)
            .Include(c => c.PurchaseContracts)
            .ThenInclude(p => p.Products);
    }
    public async Task<PurchaseGroupDataDto> DataAsync()
    {
        //Validate Permission
        _internalContext.ValidatePermissions();

        // When no group matches, the caller gets a not-found exception instead of a null DTO.
        var entity = await _purchaseGroups.FirstOrDefaultAsync() ?? throw new AlsalioNotFoundException("Purchase Group Not Found");

        return new PurchaseGroupDataDto(entity)
        {
            ContractList = entity.PurchaseContracts.Select((item) =>
            {
                // Each contract becomes one row, and ProductName comes only from its first
                // product; it is null when the contract has no products.
                return new PurchaseContractDataDto()
                {
                    ContractNumber = item.ContractNumber,
                    Active = item.Active,
                    ContractFromDate = item.ContracteFromDate,
                    ContractToDate = item.ContractToDate,
                    PpGroupName = item.PurchaseGroup.PurchaseGroupName,
                    PpGroupId = item.PurchaseGroupId,
                    Status = item.ContractStatus,
                    SubmitTime = item.SubmitTime,
                    ResponseTime = item.ResponseTime,
                    ForceNominationDays = item.ForceNominationDays,
                    MaxNominations = item.MaxNominations,
                    ProductName = item.Products.FirstOrDefault()?.ProductName
                };
            }).ToList()
        };
    }

    public async Task<PurchaseGroupDataDto> UpdateAsync(PurchaseGroupUpdateDto item)
    {
        // Validation runs before the permission check and throws on invalid input, so nothing is
        // loaded or saved for a rejected update.
        await new PurchaseGroupUpdateDtoValidator().ValidateAndThrowAsync(item);

        _internalContext.ValidatePermissions();

        // FirstAsync throws EF Core's InvalidOperationException when no group matches, not the
        // not-found exception that DataAsync uses.
        var entity = await _purchaseGroups.FirstAsync();
        item.ApplyTo(entity);

        //Save into database
        _internalContext.CoreRepo.PurchaseGroups.Update(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // Reloading through the same query makes the returned DTO show what was saved, including
        // related data.
        return await DataAsync();
    }

    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();

        var entity = await _purchaseGroups.FirstAsync();

        _internalContext.CoreRepo.PurchaseGroups.Delete(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();
    }
}
