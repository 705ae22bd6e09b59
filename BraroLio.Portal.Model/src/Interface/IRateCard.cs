using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The rate cards of an org or account.
/// </summary>
public interface IRateCard : IEntity<IRateCardInstance, RateCardDataDto, RateCardUpdateDto, RateCardQueryDto, RateCardItemDto>
{
}
