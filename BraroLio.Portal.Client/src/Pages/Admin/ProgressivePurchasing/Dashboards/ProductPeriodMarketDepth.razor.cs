/*
 * Authorized Razor component code-behind that takes market depth and price history records from
 * its parent and writes their prices to the console during initialization.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards;

[Authorize]
public partial class ProductPeriodMarketDepth
{
    [Parameter]
    public ProductMarketDepthDto ProductMarketDepthDto { get; set; }

    [Parameter]
    public ProductPriceHistoryDto CurrentPrice { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // Null-conditional access here and for the current price keeps initialization from
        // throwing when a parameter is unset.
        Console.WriteLine(ProductMarketDepthDto?.ClosePrice);
        Console.WriteLine(CurrentPrice);
        Console.WriteLine(CurrentPrice?.CurrentPrice);

    }
}
