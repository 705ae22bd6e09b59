/*
 * Creates and lists purchase contracts for the current org, and hands out per-contract services by
 * id or name. Both constructors narrow the contract query to the org: the first over repository
 * data read without tracking, the second over a query the caller supplies. Creating a contract
 * loads its products, derives a product type that picks the validator and the type-specific
 * fields, and rejects a duplicate. It then saves the contract and its generated periods in
 * separate steps before setting the final contract number. Listing applies optional filters,
 * projects to item DTOs, counts, then orders and pages the result.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq.Dynamic.Core;
using System.Linq.Expressions;
using System;
using Common.Exceptions;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Service.OrgServices.ProgressivePurchasing;

internal class PurchaseContractService : IPurchaseContract
{
    private readonly InternalContext _internalContext;
    private readonly IQueryable<PurchaseContract> _purchaseContractList;

    internal PurchaseContractService(InternalContext internalContext)
    {
        _internalContext = internalContext;
        // AsNoTracking keeps list reads out of the change tracker; the org id is read from the
        // context whenever the query runs.
        _purchaseContractList = _internalContext.CoreRepo.PurchaseContracts.Items.AsNoTracking()
            .Where(purchaseContract => purchaseContract.OrgId == _internalContext.EntityOrg.OrgId);
    }

    internal PurchaseContractService(InternalContext internalContext, IQueryable<PurchaseContract> purchaseContractList)
    {
        _internalContext = internalContext;
        // The caller's query is also narrowed to the org, so contracts of another org in that
        // source do not pass.
        _purchaseContractList = purchaseContractList.Where(contract => contract.OrgId == _internalContext.EntityOrg.OrgId);
    }

    public IPurchaseContractInstance this[string name] => new PurchaseContractInstanceService(name, _internalContext);

    public IPurchaseContractInstance this[int id] => new PurchaseContractInstanceService(id, _internalContext);

    public async Task<PurchaseContractDataDto> CreateAsync(PurchaseContractCreateDto item)
    {
        _internalContext.ValidatePermissions();
        
        var productIds = item.Products.Select(x => x.ProductId);
        // An empty product list is rejected before any database read.
        if (productIds.Count() == 0)
        {
            throw new AlsalioArgumentException("Product is mandatory");
        }
        
        var products = await _internalContext.CoreRepo.Products.Items.Include(p => p.ProductPeriods).Include(p=>p.Market)
            .Where(p => productIds.Contains(p.ProductId)).ToListAsync();

        // Only a wholly empty result is rejected; requested ids that match no product are simply
        // left out of the contract.
        if (products.IsNullOrEmpty())
        {
            throw new AlsalioArgumentException("Product does not exist");
        }
        
        // The product type drives both the validator's rules and which type-specific fields are
        // copied below.
        var productType = ProductTypeHelper.CheckPurchaseContractProductType(products);

        var validator = new PurchaseContractCreateDtoValidator(productType);
        var result = await validator.ValidateAsync(item);

        if (!result.IsValid)
        {
            throw new AlsalioArgumentException(String.Join(Environment.NewLine, result.Errors.Select(n => n.ErrorMessage)));
        }
        
        var group =
            await _internalContext.CoreRepo.PurchaseGroups.Items.FirstOrDefaultAsync(g =>
                g.PurchaseGroupName == item.PurchaseGroupName);

        if (group == null)
        {
            throw new AlsalioArgumentException("Purchase group does not exist");
        }
        
        // A duplicate is a contract of this org with the same group name, at least one shared
        // product and exactly the same from and to dates; dates that overlap but differ do not
        // count.
        var agreementExists = await _purchaseContractList.AnyAsync(contract => contract.PurchaseGroup.PurchaseGroupName == item.PurchaseGroupName 
            && (contract.Products.Any(x=>productIds.Contains(x.ProductId))) 
            && contract.ContracteFromDate == item.ContractFromDate 
            && contract.ContractToDate == item.ContractToDate);
        
        if (agreementExists)
        {
            throw new AlsalioArgumentException("This group already have an agreement associated with same product name and contract period");
        }
        
        var entity = new PurchaseContract
        {
            ContractNumber = Guid.NewGuid().ToString("N"),
            OrgId = _internalContext.EntityOrg.OrgId,
            PurchaseGroupId = group.PurchaseGroupId,
            Products = products,
            Active = item.Active,
            Region = item.Region,
            DatePeriod = item.DatePeriod,
            ContracteFromDate = item.ContractFromDate,
            ContractToDate = item.ContractToDate,
            SubmitTime = item.SubmitTime,
            ResponseTime = item.ResponseTime,
            ForceNominationDays = item.ForceNominationDays,
            CreatedByLoginId = item.CreatedByLoginId,
            CreatedDateTimeUtc = DateTime.UtcNow
        };
        
        // Energy fields and certificate fields are copied only for the matching type; otherwise
        // they keep their defaults.
        if (productType == PurchaseContractProductTypeEnum.Energy)
        {
            entity.RetailMargin = item.RetailMargin;
            entity.MaxNominations = item.MaxNominations;
            entity.MaxVolumePerNomination = item.MaxVolumePerNomination;
            entity.VolumeIncrement = item.VolumeIncrement;
        }
        
        if (ProductTypeDtoHelper.IsECProductType(productType))
        {
            entity.RiskPercentage = item.RiskPercentage;
            entity.RiskMargin = item.RiskMargin;
            entity.PricePerCertificate = item.PricePerCertificate;
            entity.MandatoryPercentage = item.MandatoryPercentage;
        }
        
        try
        {
            // Periods are generated before the contract is added, so an empty result stops
            // creation with nothing saved.
            var contractPeriods = PurchaseContractPeriodAndStatusGenerator.Generate(products, entity);
            if (contractPeriods.IsNullOrEmpty())
            {
                throw new AlsalioArgumentException("Product periods do not exist");
            }
            _internalContext.CoreRepo.PurchaseContracts.Add(entity);
            // This first save assigns PurchaseContractId, which each period needs as its foreign
            // key before the periods can be added.
            await _internalContext.CoreRepo.SaveChangesAsync();

            foreach (var period in contractPeriods)
            {
                period.PurchaseContractId = entity.PurchaseContractId;
            }

            _internalContext.CoreRepo.PurchaseContractPeriods.AddRange(contractPeriods.ToArray());
            await _internalContext.CoreRepo.SaveChangesAsync();
        }
        catch (Exception ex)
        {
            // Every failure in the try block, including the empty-periods case, reaches the caller
            // only as this generic message; the original text goes to the console.
            Console.WriteLine(ex.Message);
            throw new AlsalioArgumentException("Error while creating the purchase contract");
        }

        // The final number comes from GenerateFormattedId with width 10, prefix "C" and the new
        // id, so it needs the id and therefore a third save.
        entity.ContractNumber = BraroLio.Common.Extensions.StringExtensions.GenerateFormattedId(10, "C", entity.PurchaseContractId);

        _internalContext.CoreRepo.PurchaseContracts.Update(entity);
        await _internalContext.CoreRepo.SaveChangesAsync();
        
        // Returns the contract as read back through the instance service for its id.
        return await this[entity.PurchaseContractId].DataAsync();
    }

    public async Task<QueryResult<PurchaseContractItemDto>> ListAsync(PurchaseContractQueryDto queryRequest)
    {
        // A null query lists with the DTO's defaults, the same as the parameterless overload.
        queryRequest ??= new PurchaseContractQueryDto();

        var result = new QueryResult<PurchaseContractItemDto>
        {
            PageSize = queryRequest.PageSize,
            PageNum = queryRequest.PageNum
        };

        _internalContext.ValidatePermissions();
        
        // Filters run on entities first and the projection to item DTOs comes after, so counting
        // and ordering work on the DTO shape.
        var filtered = PurchaseContractItemDto.Select(ApplyFilter(_purchaseContractList, queryRequest));

        if (!queryRequest.NoCount)
        {
            // EF Core queries implement IAsyncEnumerable and are counted asynchronously; an
            // in-memory source, which the second constructor allows, falls back to Count.
            if (filtered is IAsyncEnumerable<PurchaseContractItemDto>)
            {
                result.TotalCount = await filtered.CountAsync();
            }
            else
            {
                result.TotalCount = filtered.Count();
            }
        }

        // CountOnly returns just the count and paging values; if NoCount is also set, TotalCount
        // keeps its default.
        if (queryRequest.CountOnly)
        {
            return result;
        }

        // Without OrderBy the rows are sorted by contract number, giving paging a fixed order.
        // Otherwise the text is parsed by System.Linq.Dynamic.Core, so it must name DTO
        // properties, for example "ContractNumber desc".
        var itemQuery =
            (string.IsNullOrWhiteSpace(queryRequest.OrderBy)
                ? filtered.OrderBy(x => x.ContractNumber)
                : filtered.OrderBy(queryRequest.OrderBy))
            .Skip(result.Skip())
            .Take(result.Take());

        if (result is IAsyncEnumerable<PurchaseContractItemDto>)
        {
            result.Items = await itemQuery.ToListAsync();
        }
        else
        {
            result.Items = new List<PurchaseContractItemDto>();
            result.Items.AddRange(itemQuery);
        }
       
        return result;
    }

    public Task<QueryResult<PurchaseContractItemDto>> ListAsync()
    {
        return ListAsync(new PurchaseContractQueryDto());
    }
    
    /// <summary>
    /// Each filter is added only when its query value is set, and all added filters must hold
    /// together; an empty query returns the source unchanged.
    /// </summary>
    internal static IQueryable<PurchaseContract> ApplyFilter(IQueryable<PurchaseContract> source,
            PurchaseContractQueryDto query)
    {
        var result = source;

        if (!string.IsNullOrEmpty(query.ProductCode))
        {
            result = result.Where(x => x.Products.Any(p => p.ProductCode == query.ProductCode));
        }

        if (!string.IsNullOrEmpty(query.Period))
        {
            result = result.Where(x => query.Period == x.DatePeriod);
        }

        if (query.Status.HasValue)
        {
            // Both sides are cast to int, so the query's status and the contract's status are
            // compared by their underlying values.
            result = result.Where(x => (int)query.Status.Value == (int)x.ContractStatus);
        }

        if (!string.IsNullOrEmpty(query.GroupName))
        {
            result = result.Where(x => query.GroupName == x.PurchaseGroup.PurchaseGroupName);
        }

        return result;
    }
    public Task<PortalFileDataDto> DownLoadAsync() => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseContractQueryDto query) => throw new NotImplementedException();
    public Task<PortalFileDataDto> DownLoadAsync(PurchaseContractQueryDto query, string? format) => throw new NotImplementedException();

    /// <summary>
    /// The products a contract can be made for, as the product list gives them.
    /// </summary>
    public Task<QueryResult<PpProductItemDto>> ListProductsAsync(PpProductQueryDto queryRequest) =>
        new CoreServices.ProgressivePurchasing.PpProductService(_internalContext).ListAsync(queryRequest);

    public MetaData Info() => new() { EntityName = nameof(PurchaseContract) };
}
