namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

/// <summary>
/// A nomination and its offer cycle: assign trader, create, update, delete and accept offers.
/// </summary>
public interface IContractNominationInstance : IEntityInstance<ContractNominationDataDto, ContractNominationUpdateDto>
{
    /// <summary>
    /// Assigns the trader asynchronous.
    /// </summary>
    /// <param name="dto">The dto.</param>
    /// <returns>Task&lt;ContractNominationDataDto&gt;.</returns>
    Task<ContractNominationDataDto> AssignTraderAsync(AssignTraderRequestDto dto);

    /// <summary>
    /// Create Nomination Offer.
    /// </summary>
    /// <param name="offerItems">Nomination Offer Items.</param>
    /// <returns>Task&lt;ContractNominationDataDto&gt;.</returns>
    Task<ContractNominationDataDto> CreateNominationOfferAsync(List<NominationOfferItemDto> offerItems);

    /// <summary>
    /// Update Nomination Offer item.
    /// </summary>
    /// <param name="item">Updatable Nomination Offer Items</param>
    /// <returns>Task&lt;ContractNominationDataDto&gt;.</returns>
    Task<ContractNominationDataDto> UpdateNominationOfferItemAsync(NominationOfferItemDto item);

    /// <summary>
    /// Delete Nomination Offer.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <returns>Task&lt;ContractNominationDataDto&gt;.</returns>
    Task<bool> DeleteNominationOfferAsync(int id);

    /// <summary>
    /// Update Nomination Offer.
    /// </summary>
    /// <param name="offerItems">Nomination Offer Items.</param>
    /// <returns>Task&lt;ContractNominationDataDto&gt;.</returns>
    Task<ContractNominationDataDto> UpdateNominationOfferAsync(List<NominationOfferItemDto> offerItems);

    /// <summary>
    /// Accept Nomination Offer.
    /// </summary>
    /// <param name="offerItems">Nomination Offer Items.</param>
    /// <returns></returns>
    Task<ContractNominationDataDto> AcceptNominationOfferAsync(List<NominationOfferItemDto> offerItems);
}
