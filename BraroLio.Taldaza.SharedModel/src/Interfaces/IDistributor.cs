using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Interfaces;

/// <summary>
/// Distributors (network service providers) known to the organisation.
/// </summary>
public interface IDistributor : IEntity<IDistributorInstance,
    DistributorDataDto,
    DistributorCreateDto,
    DistributorQueryDto,
    DistributorItemDto>
{
}
