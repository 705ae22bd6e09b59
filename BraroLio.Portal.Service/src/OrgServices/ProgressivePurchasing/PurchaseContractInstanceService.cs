/*
 * Reads and updates one purchase contract of the current org, picked by contract number or id,
 * together with its products, periods and swaps. Each constructor stores a query that is not run
 * until a method awaits it. DataAsync checks permissions, runs the query and builds a DTO, adding
 * purchased and pending volumes and a force-nomination date for each period. UpdateAsync validates
 * the input, applies it, rebuilds the contract periods when the products or contract dates change,
 * saves, and returns the result of DataAsync. ProductTypeHelper classifies a product list as
 * EnvironmentCertificate or Energy for both the mapping and the validator.
 */
using Common.Exceptions;
using Microsoft.EntityFrameworkCore;
using Microsoft.IdentityModel.Tokens;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

public class PurchaseContractInstanceService : IPurchaseContractInstance
{
    private readonly InternalContext _internalContext;
    /// <summary>
    /// Deferred query shared by DataAsync and UpdateAsync; each FirstOrDefaultAsync call runs it
    /// again against the repository.
    /// </summary>
    private readonly IQueryable<PurchaseContract> _purchaseContracts;
    
    #region constructor
    /// <summary>
    /// Selects the contract by ContractNumber; the other constructor selects by PurchaseContractId,
    /// and both share the org filter and includes.
    /// </summary>
    public PurchaseContractInstanceService(string reference, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _purchaseContracts = GetPurchaseContracts(_internalContext, x => x.ContractNumber == reference);
    }
    
    public PurchaseContractInstanceService(int contractId, InternalContext internalContext)
    {
        _internalContext = internalContext;
        _purchaseContracts = GetPurchaseContracts(_internalContext, x => x.PurchaseContractId == contractId);
    }

    private static IQueryable<PurchaseContract> GetPurchaseContracts(InternalContext internalContext,
        System.Linq.Expressions.Expression<Func<PurchaseContract, bool>> expression)
    {
        // The OrgId filter comes before the caller's predicate, so a matching number or id that
        // belongs to another org gives no row. Products and PurchaseContractPeriods are each
        // included twice because every ThenInclude branch needs its own Include path.
        return internalContext.CoreRepo.PurchaseContracts.Items
            .Where(x => x.OrgId == internalContext.EntityOrg.OrgId)
            .Where(expression)
            .Include(x => x.Org) // Load related Org data
            .Include(x => x.Products) // Include the Products collection
            .ThenInclude(p => p.ProductPeriods) // Include ProductPeriods for each Product
            .Include(x => x.Products) // Include the Products collection
            .ThenInclude(p => p.Market) // Include Market for each Product
            .Include(x => x.CreatedByLogin)
            .Include(x => x.UpdatedByLogin)
            .Include(x => x.PurchaseGroup)
            .Include(x => x.PurchaseContractPeriods)
            .ThenInclude(p => p.ProductPeriod)
            .Include(x => x.PurchaseContractPeriods)
            .ThenInclude(pc => pc.PurchaseSwaps);
    }
    #endregion constructor
    public async Task<PurchaseContractDataDto> DataAsync()
    {
        // Permissions are checked before the query runs, so a caller without access gets that
        // failure rather than not-found.
        _internalContext.ValidatePermissions();
        var purchaseContract = await _purchaseContracts.FirstOrDefaultAsync()
            ?? throw new AlsalioNotFoundException("Purchase Contract Not Found");

        try
        {
            // The explicit conversion gives the base DTO; the product type and each period entry
            // are filled in below.
            PurchaseContractDataDto response = (PurchaseContractDataDto)purchaseContract;
            response.PurchaseContractProductType = ProductTypeHelper.CheckPurchaseContractProductType(purchaseContract.Products);

            foreach (var period in purchaseContract.PurchaseContractPeriods)
            {
                var purchaseContractPeriodDto = (PurchaseContractPeriodDataDto)period;
                // Both volumes are fetched from the common service by period id, two sequential
                // awaits for each period.
                purchaseContractPeriodDto.PurchasedVolume =
                    await _internalContext.PpCommonService.CalculatePurchasedVolumeAsync(period.PurchaseContractPeriodId);
                purchaseContractPeriodDto.PendingVolume =
                    await _internalContext.PpCommonService.CalculatePendingVolumeAsync(period.PurchaseContractPeriodId);
                var productPeriod = period.ProductPeriod;
                purchaseContractPeriodDto.ProductPeriod = new PpProductPeriodDataDto()
                {
                    Code = productPeriod.PeriodCode,
                    FirstDateToTrade = productPeriod.TradingStartDate,
                    IsSuspended = productPeriod.IsSuspended,
                    LastDateToTrade = productPeriod.TradingEndDate,
                    Name = productPeriod.PeriodName,
                    Status = General.GetProductStatus(productPeriod.TradingStartDate, productPeriod.TradingEndDate),
                    Period = new DateRange(productPeriod.PeriodStartDate.ToDateTime(), productPeriod.PeriodEndDate.ToDateTime()),
                    ProductId = productPeriod.ProductId,
                    ForceNominationDate = await General.CalculateForceNomination(purchaseContractPeriodDto.ForceNominationDays, productPeriod.Product.MarketId, productPeriod.PeriodEndDate.ToDateTime(),_internalContext.BusinessDayCalculator),
                };
                // Each swap takes the contract id from the response rather than from the swap
                // entity.
                purchaseContractPeriodDto.PurchaseSwaps = period.PurchaseSwaps
                    .Select(sw => new PurchaseSwapDataDto
                    {
                        SwapContractId = sw.SwapContractId,
                        PurchaseSwapId = sw.PurchaseSwapId,
                        PurchaseContractId = response.PurchaseContractId
                    })
                    .ToList();
                response.PurchaseContractPeriods.Add(purchaseContractPeriodDto);
            }
            return response;
        }
        catch (Exception ex)
        {
            // Any failure while mapping is written to the console and then rethrown to the caller.
            Console.WriteLine(ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Steps run in this order: fetch, product lookup, validation, permission check, apply,
    /// optional period rebuild, save, then a fresh read through DataAsync.
    /// </summary>
    public async Task<PurchaseContractDataDto> UpdateAsync(PurchaseContractUpdateDto item)
    {
        /* Retrieve existing entity given by context */
         var purchaseContract = await _purchaseContracts.FirstOrDefaultAsync() ??
                               throw new AlsalioArgumentException("Purchase Contract not found");
        /* Check if product with particular Id exists; if not */
        var products = new List<Product>();
        // An empty or null product list is rejected before any product query.
        if (item.Products.IsNullOrEmpty())
            throw new AlsalioArgumentException("Invalid products");
        var productIds = item.Products.Select(x => x.ProductId);
        // Only ids that exist are returned; for input ids 3 and 7 where only 3 exists, the list
        // holds product 3 alone and the later code carries on with it.
        products = await _internalContext.CoreRepo.Products.Items
            .Include(x => x.ProductPeriods)
            .Include(x => x.Market)
            .Where(p => productIds.Contains(p.ProductId))
            .ToListAsync();
    
        if (products.IsNullOrEmpty())
        {
            throw new AlsalioArgumentException("Given Product does not exist"); // product not found
        }

        /* Check if the given changed properties are allowed by the PurchaseContractUpdateDtoValidator */
        products = products.IsNullOrEmpty() ? purchaseContract.Products : products;
        // The validator rules depend on the product type derived from the loaded products.
        var validator = new PurchaseContractUpdateDtoValidator(ProductTypeHelper.CheckPurchaseContractProductType(products));
        var validationResult = await validator.ValidateAsync(item);
        if (!validationResult.IsValid)
        {
            throw new AlsalioArgumentException(string.Join(Environment.NewLine, validationResult.Errors.Select(n => n.ErrorMessage)));
        }
        
        /* Check if the user has the permission to update */
        _internalContext.ValidatePermissions();
        // The old periods are captured before ApplyTo changes the contract so they can be deleted
        // later.
        var existingPeriods = purchaseContract.PurchaseContractPeriods;
        // Decided before ApplyTo so the comparison uses the stored products and dates, not the
        // incoming ones.
        var isUpdateNeeded = NeedRegenerateProductPeriod(item, purchaseContract);
        item.ApplyTo(purchaseContract);
        purchaseContract.Products = products;
        if (isUpdateNeeded)
        {
            var periods = PurchaseContractPeriodAndStatusGenerator.Generate(products, purchaseContract);
            // Throwing here happens before any delete or save, so the stored periods stay as they
            // were.
            if (periods.IsNullOrEmpty())
            {
                throw new AlsalioArgumentException("Product periods not found");
            }
            // The delete and add are only staged; SaveChangesAsync commits them with the contract
            // update.
            _internalContext.CoreRepo.PurchaseContractPeriods.DeleteRange(existingPeriods.ToArray());
            _internalContext.CoreRepo.PurchaseContractPeriods.AddRange(periods.ToArray());
        }
        _internalContext.CoreRepo.PurchaseContracts.Update(purchaseContract);
        await _internalContext.CoreRepo.SaveChangesAsync();
        // Rebuilds the response from the saved data, which also checks permissions a second time.
        return await DataAsync();
    }

    public Task DeleteAsync()
    {
        // Always throws; this service offers no delete path.
        throw new NotSupportedException("Deleting a purchase contract is not supported");
    }
    
    private bool NeedRegenerateProductPeriod(PurchaseContractUpdateDto item, PurchaseContract purchaseContract)
    {
        // Product ids are sorted before comparing, so stored 5,2 and incoming 2,5 count as equal;
        // an empty incoming list never counts as a change. A null incoming date also means no
        // change for that date.
        return !(item.Products.IsNullOrEmpty() ||
                 purchaseContract.Products.Select(x => x.ProductId).OrderBy(x=>x)
                     .SequenceEqual(item.Products.Select(x => x.ProductId).OrderBy(x=>x)))
            || (item.ContractFromDate != null 
                && purchaseContract.ContracteFromDate != item.ContractFromDate)
            || (item.ContractToDate != null 
                && purchaseContract.ContractToDate != item.ContractToDate);
    }
}

internal static class ProductTypeHelper
{
    /// <summary>
    /// Throws on a null or empty list and reads Market on every product, which both callers load
    /// through Include.
    /// </summary>
    public static PurchaseContractProductTypeEnum CheckPurchaseContractProductType(List<Product> products)
    {
        if (products.IsNullOrEmpty())
            throw new AlsalioArgumentException("Invalid products");
        // The market code comparison uses the Eq extension, and any single non-ENV product makes
        // the contract Energy.
        return (products.All(x => x.Market.MarketCode.Eq(ProgressivePurchasingConstants.ECMarketCode))) ? PurchaseContractProductTypeEnum.EnvironmentCertificate : PurchaseContractProductTypeEnum.Energy;
    }
}
