/*
 * Sends remittance summary requests for one organisation to the portal web API. The list client
 * can fetch draft allocations for a distributor and due date, commit or cancel a set of summaries
 * by id, and fetch a print view by reference. The create dialog reads a draft here first, then
 * posts its create DTO through the shared entity operations.
 */
using Common.Interfaces;
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Remittance summaries: "api/org/{orgCode}/taldaza/remittancesummary".
/// </summary>
public class TaldazaRemittanceSummaryClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<ITaldazaRemittanceDetailSummaryInstance, RemittanceDetailSummaryDataDto,
        RemittanceDetailSummaryCreateDto, RemittanceDetailSummaryQueryDto, RemittanceDetailSummaryItemDto>(httpClient, orgCode),
        ITaldazaRemittanceDetailSummary
{
    public override string EntityName => "remittancesummary";

    protected override IValidator<RemittanceDetailSummaryCreateDto> CreateValidator => new RemittanceDetailSummaryCreateDtoValidator();

    /// <summary>
    /// Each indexer read builds a new instance client sharing this client's HTTP client and org
    /// code.
    /// </summary>
    public override ITaldazaRemittanceDetailSummaryInstance this[string name] =>
        new TaldazaRemittanceSummaryInstanceClient(HttpClient, OrgCode, name);
    public override ITaldazaRemittanceDetailSummaryInstance this[int id] =>
        new TaldazaRemittanceSummaryInstanceClient(HttpClient, OrgCode, id);

    public async Task<List<RemittanceDetailDraftDto>> GenerateRemittanceDraftAsync(int distributorId, DateTime dueDate)
    {
        // The due date is sent in round-trip "o" form and escaped, since that form holds colons
        // and may hold a '+' offset.
        return await HttpClient.GetAsync<List<RemittanceDetailDraftDto>>(
            $"{Api}/draft/{distributorId}?dueDate={Uri.EscapeDataString(dueDate.ToString("o"))}");
    }

    public async Task CommitBulkRemittance(List<int> remittanceSummaryIds)
    {
        // Commit and cancel post the same id list to different paths and read no result.
        await HttpClient.PostAsync(Api + "/commit", remittanceSummaryIds);
    }

    public async Task CancelBulkRemittance(List<int> remittanceSummaryIds)
    {
        await HttpClient.PostAsync(Api + "/cancel", remittanceSummaryIds);
    }

    public async Task<RemittanceDetailSummaryPrintDto> PrintAsync(string remittanceReference)
    {
        // The reference is escaped as a path segment, so a '/' in it becomes %2F instead of adding
        // a segment.
        return await HttpClient.GetAsync<RemittanceDetailSummaryPrintDto>(
            $"{Api}/print/{Uri.EscapeDataString(remittanceReference)}");
    }
}

public class TaldazaRemittanceSummaryInstanceClient
    : TaldazaClientEntityInstanceService<RemittanceDetailSummaryDataDto, RemittanceDetailSummaryUpdateDto>,
        ITaldazaRemittanceDetailSummaryInstance
{
    public TaldazaRemittanceSummaryInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaRemittanceSummaryInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "remittancesummary";
}
