/*
 * Extends the purchase group item fields with a contract list. The entity constructor fills only
 * the base fields, so ContractList starts as an empty list, never null.
 */
using System.Collections.Generic;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseGroupDataDto : PurchaseGroupItemDto
{
    /// <inheritdoc />
    public PurchaseGroupDataDto()
    {
    }

    /// <inheritdoc />
    public PurchaseGroupDataDto(PurchaseGroup source) : base(source)
    {
    }

    /// <summary>
    /// List of contracts
    /// </summary>
    public List<PurchaseContractDataDto> ContractList { get; set; } = new();
}
