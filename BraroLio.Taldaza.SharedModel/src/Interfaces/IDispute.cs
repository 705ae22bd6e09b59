/*
 * Dispute detail contract: the base IEntity is closed over IDisputeInstance and the data, create,
 * query and item DTOs. The interface adds a dispute code list, three CreateAsync overloads that
 * each return a list of detail items, a paged summary query, bulk status updates, and deletion by
 * lists of int ids.
 */
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface IDispute : IEntity<IDisputeInstance, 
    DisputeDetailDataDto, 
    DisputeDetailCreateDto, 
    DisputeDetailQueryDto,
    DisputeDetailItemDto>
{
    Task<List<DisputeCodeItemDto>> GetDisputeCodes();
    Task<List<DisputeDetailItemDto>> CreateAsync(DisputeInvoiceDto item);
    Task<List<DisputeDetailItemDto>> CreateAsync(List<DisputeDetailCreateDto> item);
    Task<List<DisputeDetailItemDto>> CreateAsync(DisputeDetailBulkCreateDto item);
    Task<QueryResult<DisputeSummaryDto>> SummaryListAsync(DisputeSummaryQueryDto dto);

    /// <summary>
    /// Dictionary keys are unique, so each int key carries exactly one target status per call.
    /// </summary>
    Task UpdateDisputeDetailStatus(Dictionary<int, eDisputeDetailStatus> disputeUpdateRequest);
    Task DeleteInvoiceDisputes(List<int> invoiceSummaryIds);
    Task DeleteDisputes(List<int> disputeDetailIds);
}

/// <summary>
/// One dispute detail record.
/// </summary>
public interface IDisputeInstance : IEntityInstance<
    DisputeDetailDataDto,
    DisputeDetailUpdateDto>
{
}
