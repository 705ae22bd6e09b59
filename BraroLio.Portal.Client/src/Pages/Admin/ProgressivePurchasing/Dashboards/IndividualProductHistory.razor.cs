/*
 * Authorized Razor component code-behind whose only member is one product price history record
 * passed in by its parent as a component parameter.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using ProductPriceDto = BraroLio.Portal.Model.Interface.ProgressivePurchasing.ProductPriceHistoryDto;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;

[Authorize]
public partial class IndividualProductHistory
{
    [Parameter]
    public ProductPriceDto ProductPriceDto { get; set; }
}
