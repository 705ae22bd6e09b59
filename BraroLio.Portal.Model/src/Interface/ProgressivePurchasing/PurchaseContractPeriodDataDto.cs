/*
 * Carries a purchase contract period's settings and volume figures as a flat object, built from
 * the entity through the explicit conversion below. That conversion copies the scalar fields one
 * to one and derives ProductUnit from the related product. The conversion leaves these members at
 * their defaults: the purchased and pending volumes, the suspension and environmental flags,
 * ProductPeriod, PurchaseSwaps and ContractNominations. The percentage methods divide the double
 * purchased and pending volumes by the int Volume and round each result to two decimals. When
 * Volume is zero they return a fixed value instead of dividing.
 */
using System.Linq.Expressions;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractPeriodDataDto
    {
        public int PurchaseContractPeriodId { get; set; }

        public int PurchaseContractId { get; set; }

        public int ProductPeriodId { get; set; }

        public bool Active { get; set; }

        public TimeOnly? SubmitTime { get; set; }

        public TimeOnly? ResponseTime { get; set; }

        public int ForceNominationDays { get; set; }

        public int Volume { get; set; }

        public int? MaxNominations { get; set; }

        public int? MaxVolumePerNomination { get; set; }

        public int? VolumeIncrement { get; set; }

        public int? MandatoryPercentage { get; set; }

        public int? AnnualConsumption { get; set; }

        public DateTime CreatedDateTimeUtc { get; set; }

        public DateTime? ModifiedTimeStampUtc { get; set; }

        /// <summary>
        /// Flattened read model of a contract period, including its volume shares.
        /// </summary>
        public PpProductPeriodDataDto ProductPeriod { get; set; } = null!;
        /// <summary>
        /// The conversion does not set this or PendingVolume, so every volume and percentage method
        /// reads zero for both until something assigns them.
        /// </summary>
        public double PurchasedVolume { get; set; }
        public double PendingVolume { get; set; }
        public decimal PeakFactor { get; set; }
        public decimal ShoulderFactor { get; set; }
        public decimal OffPeakFactor { get; set; }
        public DateTime? EffectiveDate { get; set; }
        /// <summary>
        /// Defaults to an empty string, which matches the conversion's fallback when the entity has
        /// no product period or product.
        /// </summary>
        public string ProductUnit { get; set; } = string.Empty;
        public bool IsProductPeriodSuspended { get; set; }
        public List<PurchaseSwapDataDto> PurchaseSwaps { get; set; } = null!;
        public decimal? VolumeWeightedAvgPrice { get; set; }
        public bool IsEnvironmentalProduct { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so callers can enumerate or add to it without
        /// assigning it first.
        /// </summary>
        public List<ContractNominationDto> ContractNominations { get; set; } = [];

        /// <summary>
        /// Explicit conversion operator: PurchaseContractPeriod → PurchaseContractPeriodDataDto.
        /// </summary>
        public static explicit operator PurchaseContractPeriodDataDto(PurchaseContractPeriod source)
        {
            // Reads source members without a null check on source itself, and only the ProductUnit
            // path is guarded with null-conditional access and a fallback to an empty string.
            return new PurchaseContractPeriodDataDto()
            {
                PurchaseContractPeriodId = source.PurchaseContractPeriodId,
                PurchaseContractId = source.PurchaseContractId,
                ProductPeriodId = source.ProductPeriodId,
                Active = source.Active,
                SubmitTime = source.SubmitTime,
                ResponseTime = source.ResponseTime,
                ForceNominationDays = source.ForceNominationDays,
                Volume = source.Volume,
                MaxNominations = source.MaxNominations,
                MaxVolumePerNomination = source.MaxVolumePerNomination,
                VolumeIncrement = source.VolumeIncrement,
                CreatedDateTimeUtc = source.CreatedDateTimeUtc,
                ModifiedTimeStampUtc = source.ModifiedTimeStampUtc,
                PeakFactor = source.PeakFactor,
                ShoulderFactor = source.ShoulderFactor,
                OffPeakFactor = source.OffPeakFactor,
                EffectiveDate = source.EffectiveDate,
                ProductUnit = source.ProductPeriod?.Product?.Unit ?? "",
                VolumeWeightedAvgPrice = source.VolumeWeightedAvgPrice,
                AnnualConsumption = source.AnnualConsumption,
                MandatoryPercentage = source.MandatoryPercentage
            };
        }

        public double PurchasedVolumePercentage()
        {
            // Volume is an int, so only the zero test can ever be true here. It guards against
            // division by zero.
            if (double.IsNaN(Volume) || double.IsInfinity(Volume) || Volume == 0)
            {
                // Dividing a double by an int zero yields Infinity or NaN rather than throwing, so
                // without this early return the result would not be a usable number.
                return 0;
            }
            // For example, purchased 200 of volume 1000 gives 20.
            return Math.Round(PurchasedVolume / Volume * 100, 2);
        }

        public double PendingVolumePercentage()
        {
            if (double.IsNaN(Volume) || double.IsInfinity(Volume) || Volume == 0)
            {
                return 0;
            }
            // For example, pending 300 of volume 1000 gives 30.
            return Math.Round(PendingVolume / Volume * 100, 2);
        }

        /// <summary>
        /// Remaining is the share not yet purchased or pending. With zero volume, nothing is used,
        /// so it returns 100.
        /// </summary>
        public double RemainingVolumePercentage()
        {
            if (double.IsNaN(Volume) || double.IsInfinity(Volume) || Volume == 0)
            {
                return 100;
            }
            // For example, volume 1000 with 200 purchased and 300 pending gives (1000 - 500) /
            // 1000 * 100 = 50.
            return Math.Round((Volume - CompletedVolume()) / Volume * 100, 2);
        }

        /// <summary>
        /// Before rounding, this and RemainingVolumePercentage add up to 100 for the same figures.
        /// </summary>
        public double CompletedVolumePercentage()
        {
            if (double.IsNaN(Volume) || double.IsInfinity(Volume) || Volume == 0)
            {
                return 0;
            }
            // For example, 200 purchased and 300 pending of volume 1000 gives 50. The result can
            // exceed 100 when purchased plus pending volume is larger than Volume.
            return Math.Round(CompletedVolume() / Volume * 100, 2);
        }

        /// <summary>
        /// Completed means purchased plus pending volume.
        /// </summary>
        private double CompletedVolume()
        {
            return PurchasedVolume + PendingVolume;
        }

        /// <summary>
        /// Can go negative when purchased plus pending exceeds volume.
        /// </summary>
        public double RemainingVolume()
        {
            // For example, volume 1000 with 800 purchased and 300 pending gives -100. Unlike the
            // percentage methods, this one has no zero-volume guard, because it only subtracts.
            return Volume - (PurchasedVolume + PendingVolume);
        }
    }
}
