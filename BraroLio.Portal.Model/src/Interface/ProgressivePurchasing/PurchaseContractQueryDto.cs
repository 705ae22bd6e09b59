/*
 * Holds the filters for a purchase contract search on top of QueryRequest. Text filters default to
 * empty strings and Status defaults to null.
 */
using Microsoft.AspNetCore.Http;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractQueryDto : QueryRequest
{
    public string ProductCode { get; set; } = string.Empty;

    public string Period { get; set; } = string.Empty;

    public string GroupName { get; set; } = string.Empty;

    public PPStatusEnum? Status { get; set; }

}
