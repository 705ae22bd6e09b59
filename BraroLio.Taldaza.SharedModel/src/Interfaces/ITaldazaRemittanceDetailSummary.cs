/*
 * Remittance summary contract: it generates draft rows for a distributor and due date, commits or
 * cancels summaries in bulk by id list, and returns a printable form for a reference string.
 */
using Microsoft.AspNetCore.Http;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface ITaldazaRemittanceDetailSummary : IEntity<ITaldazaRemittanceDetailSummaryInstance, 
    RemittanceDetailSummaryDataDto, 
    RemittanceDetailSummaryCreateDto, 
    RemittanceDetailSummaryQueryDto,
    RemittanceDetailSummaryItemDto>
{
    Task<List<RemittanceDetailDraftDto>> GenerateRemittanceDraftAsync(int distributorId, DateTime dueDate);
    /// <summary>
    /// Commit and cancel return only Task, so their outcome is not reported as a value.
    /// </summary>
    Task CommitBulkRemittance(List<int> remittanceSummaryIds);
    Task CancelBulkRemittance(List<int> remittanceSummaryIds);
    Task<RemittanceDetailSummaryPrintDto> PrintAsync(string remittanceReference);
}

/// <summary>
/// One remittance summary.
/// </summary>
public interface ITaldazaRemittanceDetailSummaryInstance : IEntityInstance<
    RemittanceDetailSummaryDataDto,
    RemittanceDetailSummaryUpdateDto>
{
}
