/*
 * Represents one purchase contract as a list row. Select maps a PurchaseContract query onto these
 * rows inside the query expression, so nothing runs until the caller enumerates the result. The
 * group name and the product lists are read through the contract's navigation properties.
 */
using System.Linq.Expressions;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractItemDto
{
    public int PurchaseContractId { get; set; }

    public string ContractNumber { get; set; } = string.Empty;

    public List<string> ProductCodes { get; set; } = new();

    public List<string> ProductNames { get; set; } = new();

    public string PpGroupName { get; set; } = string.Empty;

    public string Region { get; set; } = string.Empty;

    public bool Active { get; set; }

    public PPStatusEnum? ContractStatus { get; set; }

    public string DatePeriod { get; set; } = string.Empty;

    public static IQueryable<PurchaseContractItemDto> Select(IQueryable<PurchaseContract> source)
    {
        // ProductCodes and ProductNames come from two separate projections over the same Products
        // collection, with one entry per product in each list.
        return source.Select(v => new PurchaseContractItemDto
        {
            ContractNumber = v.ContractNumber,
            PpGroupName = v.PurchaseGroup.PurchaseGroupName,
            PurchaseContractId = v.PurchaseContractId,
            Active = v.Active,
            ProductCodes = v.Products.Select(x => x.ProductCode).ToList(),
            ProductNames = v.Products.Select(x => x.ProductName).ToList(),
            Region = v.Region,
            ContractStatus = v.ContractStatus,
            DatePeriod = v.DatePeriod
        });
    }
}
