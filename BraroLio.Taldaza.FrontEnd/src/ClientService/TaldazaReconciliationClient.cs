/*
 * Sends reconciliation result requests for one organisation to the portal web API. Beyond the
 * shared entity operations, the list client reads grouped, time-series and per-NMI grouped views,
 * each through a GET whose query string is built from a query DTO. No validator is overridden in
 * either class.
 */
using Common.Interfaces;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Interfaces;

namespace BraroLio.Taldaza.ClientService;

/// <summary>
/// Reconciliation results: "api/org/{orgCode}/taldaza/reconciliation".
/// </summary>
public class TaldazaReconciliationClient(IHttpClientService httpClient, string orgCode)
    : TaldazaClientEntityService<IReconciliationResultInstance, ReconciliationResultDataDto, ReconciliationResultUpdateDto,
        ReconciliationResultQueryDto, ReconciliationResultItemDto>(httpClient, orgCode), IReconciliationResult
{
    public override string EntityName => "reconciliation";

    /// <summary>
    /// Each indexer read builds a new instance client sharing this client's HTTP client and org
    /// code.
    /// </summary>
    public override IReconciliationResultInstance this[string name] => new TaldazaReconciliationInstanceClient(HttpClient, OrgCode, name);
    public override IReconciliationResultInstance this[int id] => new TaldazaReconciliationInstanceClient(HttpClient, OrgCode, id);

    public async Task<QueryResult<ReconciliationResultMultiGroupedDto>> ListGroupedAsync(ReconciliationResultQueryDto queryRequest)
    {
        // A null query is replaced by a default one so the query string can still be built; the
        // same fallback is in each of the three methods.
        queryRequest ??= new ReconciliationResultQueryDto();
        return await HttpClient.GetAsync<QueryResult<ReconciliationResultMultiGroupedDto>>(
            Api + "/grouped" + queryRequest.ReadQueryRequest().ToQueryString());
    }

    public async Task<List<ReconciliationTimeSeriesDto>> ListTimeSeriesAsync(ReconciliationTimeSeriesQueryDto queryRequest)
    {
        queryRequest ??= new ReconciliationTimeSeriesQueryDto();
        // Uses the time-series query DTO and returns a plain list, not a paged QueryResult.
        return await HttpClient.GetAsync<List<ReconciliationTimeSeriesDto>>(
            Api + "/timeseries" + queryRequest.ReadQueryRequest().ToQueryString());
    }

    /// <summary>
    /// Takes the same query DTO as ListGroupedAsync but reads a different result type from a
    /// different path.
    /// </summary>
    public async Task<QueryResult<ReconResultsNmiDto>> ListGroupedNmiAsync(ReconciliationResultQueryDto queryRequest)
    {
        queryRequest ??= new ReconciliationResultQueryDto();
        return await HttpClient.GetAsync<QueryResult<ReconResultsNmiDto>>(
            Api + "/groupednmi" + queryRequest.ReadQueryRequest().ToQueryString());
    }
}

public class TaldazaReconciliationInstanceClient
    : TaldazaClientEntityInstanceService<ReconciliationResultDataDto, ReconciliationResultUpdateDto>, IReconciliationResultInstance
{
    public TaldazaReconciliationInstanceClient(IHttpClientService httpClient, string orgCode, int id) : base(httpClient, orgCode, id) { }
    public TaldazaReconciliationInstanceClient(IHttpClientService httpClient, string orgCode, string name) : base(httpClient, orgCode, name) { }

    public override string EntityName => "reconciliation";
}
