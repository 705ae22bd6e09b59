/*
 * Drives a two-step MudBlazor dialog. GenerateDraft checks the inputs, fetches the draft
 * allocations and moves to step 1; CreateRemittance turns the non-zero drafts into allocations,
 * posts the summary and closes the dialog. Errors from either call show as page text and leave the
 * dialog open, and _isBusy is true only while a call is running.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;

namespace BraroLio.Taldaza.FrontEnd.Pages.RemittancePage;

/// <summary>
/// Dialog that creates a remittance for one distributor: step 0 takes the distributor, payment date,
/// reference and exclusions; step 1 shows the draft allocations the service proposes, and Create
/// sends them as one remittance summary. The dialog closes with the created summary.
/// </summary>
public partial class RemittanceCreateWizard : ComponentBase
{
    [CascadingParameter] private MudDialogInstance MudDialog { get; set; } = null!;
    [Inject] private ITaldazaServiceFactory TaldazaServiceFactory { get; set; } = null!;

    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public List<DistributorItemDto> Distributors { get; set; } = [];

    private ITaldazaService _taldazaService = null!;
    /// <summary>
    /// 0 shows the input step and 1 the draft step; only a successful GenerateDraft sets 1.
    /// </summary>
    private int _wizardFormIndex;
    private int _distributorId;
    private DateTime? _paymentDate = DateTime.Today;
    private string _paymentReference = string.Empty;
    private bool _excludeDispute;
    private bool _excludeCredit;
    private List<RemittanceDetailDraftDto> _drafts = [];
    private string _pageError = string.Empty;
    private bool _isBusy;

    protected override void OnInitialized()
    {
        _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);
        // The first distributor is preselected; with none the id stays 0, which GenerateDraft
        // rejects.
        _distributorId = Distributors.FirstOrDefault()?.DistributorId ?? 0;
    }

    private async Task GenerateDraft()
    {
        _pageError = string.Empty;
        if (_distributorId <= 0 || _paymentDate is null)
        {
            _pageError = "Select a distributor and a payment date.";
            return;
        }

        try
        {
            _isBusy = true;
            // A null reply becomes an empty list, so the loop below and CreateRemittance never see
            // null.
            _drafts = await _taldazaService.RemittanceDetailSummary.GenerateRemittanceDraftAsync(_distributorId, _paymentDate.Value) ?? [];
            foreach (var draft in _drafts)
            {
                // The exclusion choices are copied onto each draft as they stand at this moment;
                // the create DTO later reads the fields again.
                draft.ExcludeDispute = _excludeDispute;
                draft.ExcludeCredit = _excludeCredit;
            }
            _wizardFormIndex = 1;
        }
        catch (Exception e)
        {
            _pageError = e.GetExceptionMessage();
        }
        finally
        {
            _isBusy = false;
        }
    }

    private async Task CreateRemittance()
    {
        _pageError = string.Empty;
        // Only drafts with a non-zero incl-GST allocation become allocations, and negatives are
        // kept. For drafts of 110, 0 and -22, two allocations are sent and the total below is 88.
        var allocations = _drafts.Where(x => x.AmountAllocatedIclGst != decimal.Zero)
            .Select(x => new RemittanceInvoiceAllocationDto
            {
                InvoiceSummaryId = x.InvoiceSummaryId,
                AmountPaidExclGst = x.AmountAllocatedExclGst,
                AmountPaidGst = x.AmountAllocatedGst,
                AmountPaidInclGst = x.AmountAllocatedIclGst
            }).ToList();

        // DateOnly.FromDateTime keeps only the date of the chosen payment date. The total is
        // summed from the kept allocations, not all drafts, and CreatedOnUtc comes from this
        // client's clock when Create is pressed.
        var createDto = new RemittanceDetailSummaryCreateDto
        {
            DistributorId = _distributorId,
            PaymentDate = DateOnly.FromDateTime(_paymentDate!.Value),
            PaymentReference = _paymentReference,
            IsDisputeExcluded = _excludeDispute,
            IsCreditExcluded = _excludeCredit,
            InvoiceAllocations = allocations,
            TotalAmountPaidIclGst = allocations.Sum(x => x.AmountPaidInclGst),
            CreatedOnUtc = DateTime.UtcNow
        };

        try
        {
            _isBusy = true;
            var created = await _taldazaService.RemittanceDetailSummary.CreateAsync(createDto);
            // The dialog result carries whatever CreateAsync returned.
            MudDialog.Close(DialogResult.Ok(created));
        }
        catch (FluentValidation.ValidationException e)
        {
            // The create DTO is checked before it is sent; its rule messages say what to fix.
            _pageError = string.Join(" ", e.Errors.Select(x => x.ErrorMessage));
        }
        catch (Exception e)
        {
            _pageError = e.GetExceptionMessage();
        }
        finally
        {
            _isBusy = false;
        }
    }

    /// <summary>
    /// Closes the dialog as cancelled, with no result.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}
