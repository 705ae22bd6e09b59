/*
 * Declares the contract nomination service on the shared IEntity contract for its five DTO types,
 * adding one call that changes a nomination's status.
 */
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public interface IContractNomination : IEntity<IContractNominationInstance, ContractNominationDataDto, ContractNominationCreateDto, ContractNominationQueryDto, ContractNominationItemDto>
    {
        Task UpdateNominationStatusAsync(UpdateNominationStatusDto updateNominationStatusDto);
    }
}
