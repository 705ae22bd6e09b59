/*
 * Shows a per-organization invoice summary routed by OrgCode. Each time parameters are set, it
 * creates a service for that code, fetches distributor invoice summaries, sorts and copies them
 * into DistributorSummary items, and wraps them in a HomeViewModel for rendering. Any failure
 * along the way sets an error message instead.
 */
using Microsoft.AspNetCore.Components;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.FrontEnd.Pages;

[Route("/Org/{OrgCode}/TALDAZA/Home")]
public partial class Home : ComponentBase
{
    [Inject]
    ITaldazaServiceFactory TaldazaServiceFactory { get; set; }

    [Parameter]
    public string OrgCode { get; set; } = string.Empty;

    ITaldazaService _taldazaService;

    List<OrgInvoiceDistributorSummaryDto> _invoiceSummaryItemDto = new List<OrgInvoiceDistributorSummaryDto>();
    List<DistributorSummary> _distributorSummaries = new List<DistributorSummary>();
    HomeViewModel _model = new HomeViewModel();
    string _errorMessage = string.Empty;
    /// <summary>
    /// Steps run in order, because each step feeds the next; an exception at any step skips the
    /// rest, leaving the earlier _model unchanged.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        try
        {
            await LoadInvoiceSummary();

            _distributorSummaries = GetDistributorSummaries(_invoiceSummaryItemDto);

            _model = new HomeViewModel(OrgCode, _distributorSummaries);

            await base.OnParametersSetAsync();
        }
        catch (Exception)
        {
            _errorMessage = "Error loading TALDAZA data. Please try again later.";
        }
    }

    async Task LoadInvoiceSummary()
    {
        // The service is rebuilt on every load so it always matches the current OrgCode.
        _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);

        _invoiceSummaryItemDto = await _taldazaService.InvoiceSummary.GetOrgInvoiceSummary();
    }


    List<DistributorSummary> GetDistributorSummaries(List<OrgInvoiceDistributorSummaryDto> invoiceSummary)
    {
        // For example, rows with due amounts 500, 900 and 500 come out as 900 first, then the two
        // 500 rows with the earlier NextDueDate first.
        return invoiceSummary
            .OrderByDescending(i => i.DueAmount)
            .ThenBy(i => i.NextDueDate) // Sort by Due Amount descending and Next Due Date ascending
            .Select(group => new DistributorSummary
            {
                DistributorName = group.DistributorName,
                InvoicesDue = group.InvoicesDue,
                NextDueDate = group.NextDueDate,
                DueAmount = group.DueAmount,
                DisputedAmount = group.DisputedAmount
            })
            .ToList();
    }
}
