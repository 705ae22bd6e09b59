/*
 * Sends invoice line item requests for one organisation to the portal web API. Neither class
 * overrides a validator, and the list client adds only a review lookup that posts its requests
 * rather than putting them in a query string.
 */
using Common.Interfaces;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Invoice line items: "api/org/{orgCode}/taldaza/lineitem".
/// </summary>
public class TaldazaLineItemClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IInvoiceLineItemInstance, TaldazaInvoiceLineItemDto, TaldazaInvoiceLineItemUpdateDto,
        TaldazaInvoiceLineItemQueryDto, TaldazaInvoiceLineItemItemDto>(httpClient, orgCode), IInvoiceLineItem
{
    public override string EntityName => "lineitem";

    /// <summary>
    /// Each indexer read builds a new instance client with this client's HTTP client and org code.
    /// </summary>
    public override IInvoiceLineItemInstance this[string name] => new TaldazaLineItemInstanceClient(HttpClient, OrgCode, name);
    public override IInvoiceLineItemInstance this[int id] => new TaldazaLineItemInstanceClient(HttpClient, OrgCode, id);

    /// <summary>
    /// All review requests go in one body.
    /// </summary>
    public async Task<List<TaldazaInvoiceLineItemItemDto>> ListAsync(List<TaldazaInvoiceReviewRequest> request)
    {
        // The list is posted as given, with no client-side check, and the server's list is
        // returned.
        return await HttpClient.PostAsync<List<TaldazaInvoiceReviewRequest>, List<TaldazaInvoiceLineItemItemDto>>(
            Api + "/review", request);
    }
}

public class TaldazaLineItemInstanceClient
    : TaldazaClientEntityInstanceService<TaldazaInvoiceLineItemDto, TaldazaInvoiceLineItemUpdateDto>, IInvoiceLineItemInstance
{
    public TaldazaLineItemInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaLineItemInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "lineitem";
}
