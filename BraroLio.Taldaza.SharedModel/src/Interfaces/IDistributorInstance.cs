/*
 * Distributor instance contract that adds dispute-file creation for a given date, logging through
 * the supplied logger, with maxCount defaulting to 100000.
 */
using Microsoft.Extensions.Logging;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Response;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

public interface IDistributorInstance : IEntityInstance<
    DistributorDataDto, 
    DistributorUpdateDto>
{
    Task<bool> CreateDisputeFiles(DateTime date, ILogger logger, int maxCount = 100000);
}
