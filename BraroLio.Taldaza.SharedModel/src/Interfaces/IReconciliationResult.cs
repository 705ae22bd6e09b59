/*
 * Reconciliation result contract adding three views: grouped results and Nmi-grouped results, both
 * paged in QueryResult and driven by the same query DTO, and a time series returned as a plain
 * list from its own query DTO.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface IReconciliationResult : IEntity<IReconciliationResultInstance,
    ReconciliationResultDataDto,
    ReconciliationResultUpdateDto,
    ReconciliationResultQueryDto,
    ReconciliationResultItemDto>
{
    Task<QueryResult<ReconciliationResultMultiGroupedDto>> ListGroupedAsync(ReconciliationResultQueryDto queryRequest);
    Task<List<ReconciliationTimeSeriesDto>> ListTimeSeriesAsync(ReconciliationTimeSeriesQueryDto queryRequest);
    Task<QueryResult<ReconResultsNmiDto>> ListGroupedNmiAsync(ReconciliationResultQueryDto queryRequest);
}

/// <summary>
/// One reconciliation result.
/// </summary>
public interface IReconciliationResultInstance : IEntityInstance<
    ReconciliationResultDataDto,
    ReconciliationResultUpdateDto>
{
}
