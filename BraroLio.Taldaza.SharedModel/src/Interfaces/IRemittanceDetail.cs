/*
 * Remittance detail contract adding bulk creation, saving a remittance file, and generating files
 * for one distributor, each returning a bool. Generation takes a logger, and maxRecords defaults
 * to 10000, a tenth of the dispute-file default.
 */
using Microsoft.Extensions.Logging;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface IRemittanceDetail : IEntity<IRemittanceDetailInstance, 
    RemittanceDetailDataDto,
    RemittanceDetailCreateDto,
    RemittanceDetailQueryDto,
    RemittanceDetailItemDto>
{
    Task<bool> CreateBulkAsync(RemittanceDetailBulkCreateDto item);
    Task <bool> SaveRemittanceFile(SaveRemittanceFileDto item);
    Task<bool> GenerateRemittanceFiles(int distributorId, ILogger logger, int maxRecords = 10000);
}

/// <summary>
/// One remittance detail record.
/// </summary>
public interface IRemittanceDetailInstance : IEntityInstance<
    RemittanceDetailDataDto,
    RemittanceDetailUpdateDto>
{
}
