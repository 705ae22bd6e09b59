/*
 * Sends invoice summary requests for one organisation to the portal web API. The list client adds
 * an organisation-wide summary and two provider-taking indexers, and each instance client can ask
 * the server to run invoice checks. All four indexers hand out new instance clients that share the
 * list client's HTTP client and org code.
 */
using Common.Interfaces;
using FluentValidation;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;
using BraroLio.Taldaza.SharedModel.Response;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Invoice summaries: "api/org/{orgCode}/taldaza/invoicesummary". The providers of the extra
/// indexers run on the server, so the client's instances are the same as the plain ones.
/// </summary>
public class TaldazaInvoiceSummaryClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IInvoiceSummaryInstance, InvoiceSummaryDataDto, InvoiceSummaryUpdateDto,
        InvoiceSummaryQueryDto, InvoiceSummaryItemDto>(httpClient, orgCode), IInvoiceSummary
{
    public override string EntityName => "invoicesummary";

    /// <summary>
    /// Create here and update on the instance client both use the update DTO validator type.
    /// </summary>
    protected override IValidator<InvoiceSummaryUpdateDto> CreateValidator => new InvoiceSummaryUpdateDtoValidator();
    protected override IValidator<InvoiceSummaryQueryDto> QueryValidator => new InvoiceSummaryQueryRequestValidator();
    protected override IValidator<InvoiceSummaryQueryDto> DownloadValidator => new InvoiceSummaryDownLoadQueryValidator();

    public override IInvoiceSummaryInstance this[string name] => new TaldazaInvoiceSummaryInstanceClient(HttpClient, OrgCode, name);
    public override IInvoiceSummaryInstance this[int id] => new TaldazaInvoiceSummaryInstanceClient(HttpClient, OrgCode, id);

    /// <summary>
    /// Providers and logger are neither used nor sent; this forwards to this[id], so it returns a
    /// new plain instance client.
    /// </summary>
    public IInvoiceSummaryInstance this[int id, IProductDataProvider productDataProvider, IMsatsConfigProvider msatsProvider,
        IInvoiceDataProvider invoiceDataProvider, ILogger logger] => this[id];

    /// <summary>
    /// Same forwarding as above, without the invoice data provider.
    /// </summary>
    public IInvoiceSummaryInstance this[int id, IProductDataProvider productDataProvider, IMsatsConfigProvider msatsProvider,
        ILogger logger] => this[id];

    public async Task<List<OrgInvoiceDistributorSummaryDto>> GetOrgInvoiceSummary()
    {
        // GET with no query parameters; the server's list is returned as read.
        return await HttpClient.GetAsync<List<OrgInvoiceDistributorSummaryDto>>(Api + "/orgsummary");
    }
}

public class TaldazaInvoiceSummaryInstanceClient : TaldazaClientEntityInstanceService<InvoiceSummaryDataDto, InvoiceSummaryUpdateDto>,
    IInvoiceSummaryInstance
{
    public TaldazaInvoiceSummaryInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaInvoiceSummaryInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "invoicesummary";
    protected override IValidator<InvoiceSummaryUpdateDto> UpdateValidator => new InvoiceSummaryUpdateDtoValidator();

    public async Task<TaldazaInvoiceCheckResponse> ProcessInvoiceChecks(bool force = false)
    {
        // The bool goes into the query through interpolation, so it is sent as "True" or "False";
        // leaving force out sends "False".
        return await HttpClient.PostAsync<TaldazaInvoiceCheckResponse>($"{Api}/checks?force={force}");
    }
}
