/*
 * Sends dispute requests for one organisation to the portal web API. The list client adds a code
 * lookup, three create routes, a summary query, status updates and two kinds of delete to the
 * shared entity operations. Its indexers hand out instance clients for single disputes, and those
 * instance clients reuse the same HTTP client and org code.
 */
using Common.Interfaces;
using FluentValidation;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Dispute details: "api/org/{orgCode}/taldaza/dispute".
/// </summary>
public class TaldazaDisputeClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IDisputeInstance, DisputeDetailDataDto, DisputeDetailCreateDto, DisputeDetailQueryDto,
        DisputeDetailItemDto>(httpClient, orgCode), IDispute
{
    /// <summary>
    /// Same text as the final segment of the route in the class summary; the instance client below
    /// repeats it.
    /// </summary>
    public override string EntityName => "dispute";

    /// <summary>
    /// Each of these three properties builds a new validator every time it is read.
    /// </summary>
    protected override IValidator<DisputeDetailCreateDto> CreateValidator => new DisputeDetailCreateDtoValidator();
    protected override IValidator<DisputeDetailQueryDto> QueryValidator => new DisputeDetailQueryRequestValidator();
    protected override IValidator<DisputeDetailQueryDto> DownloadValidator => new DisputeDetailDownLoadQueryValidator();

    /// <summary>
    /// Each read of either indexer builds a new instance client with this client's HTTP client and
    /// org code; one is keyed by name, the other by id.
    /// </summary>
    public override IDisputeInstance this[string name] => new TaldazaDisputeInstanceClient(HttpClient, OrgCode, name);
    public override IDisputeInstance this[int id] => new TaldazaDisputeInstanceClient(HttpClient, OrgCode, id);

    public async Task<List<DisputeCodeItemDto>> GetDisputeCodes()
    {
        return await HttpClient.GetAsync<List<DisputeCodeItemDto>>(Api + "/codes");
    }

    public async Task<List<DisputeDetailItemDto>> CreateAsync(DisputeInvoiceDto item)
    {
        // Validation is awaited before the POST, so the request goes out only if it returns
        // normally.
        await ValidationHelper.ValidateDto(item, new DisputeInvoiceDtoValidator());
        return await HttpClient.PostAsync<DisputeInvoiceDto, List<DisputeDetailItemDto>>(Api + "/invoice", item);
    }

    public async Task<List<DisputeDetailItemDto>> CreateAsync(List<DisputeDetailCreateDto> item)
    {
        // Items are checked one at a time in list order; a null list throws at the foreach, and an
        // empty list is posted with nothing checked.
        foreach (var dispute in item)
            await ValidationHelper.ValidateDto(dispute, new DisputeDetailCreateDtoValidator());
        return await HttpClient.PostAsync<List<DisputeDetailCreateDto>, List<DisputeDetailItemDto>>(Api + "/list", item);
    }

    public async Task<List<DisputeDetailItemDto>> CreateAsync(DisputeDetailBulkCreateDto item)
    {
        await ValidationHelper.ValidateDto(item, new DisputeDetailBulkCreateDtoValidator());
        return await HttpClient.PostAsync<DisputeDetailBulkCreateDto, List<DisputeDetailItemDto>>(Api + "/bulk", item);
    }

    public async Task<QueryResult<DisputeSummaryDto>> SummaryListAsync(DisputeSummaryQueryDto dto)
    {
        // A null query becomes a default one, so the summary request still carries the default
        // query parameters.
        dto ??= new DisputeSummaryQueryDto();
        return await HttpClient.GetAsync<QueryResult<DisputeSummaryDto>>(Api + "/summary" + dto.ReadQueryRequest().ToQueryString());
    }

    /// <summary>
    /// Sends the dictionary as the PUT body with no client-side check; each int key is paired with
    /// the status to set.
    /// </summary>
    public async Task UpdateDisputeDetailStatus(Dictionary<int, eDisputeDetailStatus> disputeUpdateRequest)
    {
        await HttpClient.PutAsync(Api + "/status", disputeUpdateRequest);
    }

    public async Task DeleteInvoiceDisputes(List<int> invoiceSummaryIds)
    {
        await HttpClient.DeleteAsync(Api + "/invoice", invoiceSummaryIds);
    }

    /// <summary>
    /// Same id-list body as DeleteInvoiceDisputes, but sent to the base route rather than to its
    /// invoice path.
    /// </summary>
    public async Task DeleteDisputes(List<int> disputeDetailIds)
    {
        await HttpClient.DeleteAsync(Api, disputeDetailIds);
    }
}

public class TaldazaDisputeInstanceClient : TaldazaClientEntityInstanceService<DisputeDetailDataDto, DisputeDetailUpdateDto>,
    IDisputeInstance
{
    public TaldazaDisputeInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaDisputeInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "dispute";
    protected override IValidator<DisputeDetailUpdateDto> UpdateValidator => new DisputeDetailUpdateDtoValidator();
}
