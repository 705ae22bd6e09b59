/*
 * Rate card instance whose only added member is its product collection.
 */
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface
{
    public interface IRateCardInstance : IEntityInstance<RateCardDataDto, RateCardUpdateDto>
    {
        /// <summary>
        /// Rate Card Product Instance
        /// </summary>
        public IProduct Products { get; }
    }
}
