/*
 * Service that updates a contract nomination's status from a DTO.
 */
namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public interface IContractNominationStatusUpdateService
{
    Task UpdateNominationStatusAsync(UpdateNominationStatusDto updateNominationStatusDto);
}
