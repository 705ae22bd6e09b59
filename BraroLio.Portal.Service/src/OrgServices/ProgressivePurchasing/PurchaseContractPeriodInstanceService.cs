/*
 * Reads, updates and deletes one progressive-purchasing contract period, chosen by its id or by a
 * string compared with that id. A period is only visible when its contract belongs to the current
 * org. The constructor builds a deferred query once, and each public method runs it afresh with
 * FirstOrDefaultAsync, so each call sees the database as it stands then. Both update methods
 * validate the input, check permissions, load the period, copy the DTO onto it and save. They then
 * return DataAsync, which rereads the period and adds its purchased and pending volumes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class
    PurchaseContractPeriodInstanceService : IPurchaseContractPeriodInstance
{
    /// <summary>
    /// Deferred query that does not run until a method calls FirstOrDefaultAsync on it; it brings
    /// in the product period and that period's product.
    /// </summary>
    private readonly IQueryable<PurchaseContractPeriod> _purchaseContractPeriod;
    private readonly InternalContext _internalContext;

    public PurchaseContractPeriodInstanceService(string reference, InternalContext internalContext)
    {
        _internalContext = internalContext;

        // The reference is compared with the id's text, so "42" matches id 42 but "042" or " 42"
        // does not.
        _purchaseContractPeriod = GetPurchaseContractPeriod(internalContext, x => x.PurchaseContractPeriodId.ToString() == reference);
    }

    public PurchaseContractPeriodInstanceService(int id, InternalContext internalContext)
    {
        _internalContext = internalContext;        

        _purchaseContractPeriod = GetPurchaseContractPeriod(internalContext, x => x.PurchaseContractPeriodId == id);
    }
    
    private static IQueryable<PurchaseContractPeriod> GetPurchaseContractPeriod(InternalContext internalContext, System.Linq.Expressions.Expression<Func<PurchaseContractPeriod, bool>> expression)
    {
        // This query does not run on its own: it is composed into the period query below as an
        // existence check, so the org test happens when that query runs.
        var purchaseContracts = internalContext.CoreRepo.PurchaseContracts.Items;

        return internalContext.CoreRepo.PurchaseContractPeriods.Items
            .Include(s => s.ProductPeriod)
            .ThenInclude(x => x.Product)
            .Where(expression)
            .Where(period => purchaseContracts.Any(contract =>
                contract.PurchaseContractId == period.PurchaseContractId
                && contract.OrgId == internalContext.EntityOrg.OrgId));
    }

    public async Task<PurchaseContractPeriodDataDto> DataAsync()
    {
        _internalContext.ValidatePermissions();

        var entity = await _purchaseContractPeriod.FirstOrDefaultAsync() ??
                     throw new BraroLio.Common.Exceptions.AlsalioNotFoundException("PP Tranche Not Found");
        
        PurchaseContractPeriodDataDto response = (PurchaseContractPeriodDataDto)entity;
        // Both volumes come from the shared PpCommonService, keyed by the period id, and are set
        // after the cast so they replace whatever the cast put in these properties.
        response.PurchasedVolume =
            await _internalContext.PpCommonService.CalculatePurchasedVolumeAsync(entity.PurchaseContractPeriodId);
        response.PendingVolume =
            await _internalContext.PpCommonService.CalculatePendingVolumeAsync(entity.PurchaseContractPeriodId);

        return response;
    }

    public async Task<PurchaseContractPeriodDataDto> UpdateAsync(PurchaseContractPeriodUpdateDto item)
    {
        var validator = new PurchaseContractPeriodUpdateDtoValidator();
        var result = await validator.ValidateAsync(item);
        // Input is checked before permissions, so an invalid DTO fails with its validation
        // messages joined one per line, even for a caller without permission.
        if (!result.IsValid)
        {
            throw new global::Common.Exceptions.AlsalioArgumentException(String.Join(Environment.NewLine, result.Errors.Select(n => n.ErrorMessage)));
        }

        _internalContext.ValidatePermissions();
        
        var purchaseContractPeriod = await _purchaseContractPeriod.FirstOrDefaultAsync();

        if (purchaseContractPeriod == null)
        {
            // Unlike DataAsync and DeleteAsync, a missing period here is reported as an argument
            // error rather than as not found.
            throw new global::Common.Exceptions.AlsalioArgumentException("PP Tranche Not Found");
        }

        item.ApplyTo(purchaseContractPeriod);
        
        _internalContext.CoreRepo.PurchaseContractPeriods.Update(purchaseContractPeriod);
        await _internalContext.CoreRepo.SaveChangesAsync();
        
        // Rereads through the same query so the caller gets the saved state with fresh volumes;
        // this also checks permissions a second time.
        return await DataAsync();
    }
    
    public async Task<PurchaseContractPeriodDataDto> UpdateEnvironmenCertificatePeriodAsync(PurchaseContractEnvironmentCertificatePeriodUpdateDto dto)
    {
        var validator = new PurchaseContractEnvironmentCertificatePeriodUpdateDtoValidator();
        var result = await validator.ValidateAsync(dto);

        if (!result.IsValid)
        {
            throw new global::Common.Exceptions.AlsalioArgumentException(String.Join(Environment.NewLine, result.Errors.Select(n => n.ErrorMessage)));
        }

        _internalContext.ValidatePermissions();
        
        var purchaseContractPeriod = await _purchaseContractPeriod.FirstOrDefaultAsync();

        if (purchaseContractPeriod == null)
        {
            throw new AlsalioArgumentException("PP Tranche Not Found");
        }
        
        // Mandatory volume is the given percentage of annual consumption, rounded up: 1234 at 15
        // gives 185.1, stored as 186. Dividing by 100.0 keeps the fraction even when the
        // percentage is a whole number.
        var mandatoryVolume = dto.AnnualConsumption * (dto.MandatoryPercentage / 100.0);
        purchaseContractPeriod.Volume = (int)Math.Ceiling(mandatoryVolume); 

        dto.ApplyTo(purchaseContractPeriod);

        _internalContext.CoreRepo.PurchaseContractPeriods.Update(purchaseContractPeriod);
        await _internalContext.CoreRepo.SaveChangesAsync();

        return await DataAsync();
    }

    public async Task DeleteAsync()
    {
        _internalContext.ValidatePermissions();

        var entity = await _purchaseContractPeriod.FirstOrDefaultAsync() ??
                     throw new BraroLio.Common.Exceptions.AlsalioNotFoundException("PP Tranche Not Found");

        _internalContext.CoreRepo.PurchaseContractPeriods.Delete(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();
    }
}
