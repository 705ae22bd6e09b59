/*
 * Defines the inputs for creating and updating a purchase contract. The create shape carries plain
 * values and the creator id. The update shape makes nearly every field nullable, and ApplyTo
 * copies only the fields that hold a value onto a loaded PurchaseContract, stamping who modified
 * it and when. Omitting a field therefore keeps the stored value.
 */
using System;
using System.Collections.Generic;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractCreateDto
    {

        public string? PurchaseGroupName { get; set; }

        /// <summary>
        /// Not initialised, so Products is null unless the caller supplies a list.
        /// </summary>
        public List<PpProductItemDto> Products { get; set; }

        public string? Region { get; set; }
        public string? DatePeriod { get; set; }
        public bool Active { get; set; }
        public DateOnly ContractFromDate { get; set; }
        public DateOnly ContractToDate { get; set; }
        public TimeOnly? SubmitTime { get; set; }
        public TimeOnly? ResponseTime { get; set; }
        /// <summary>
        /// Non-nullable, so an omitted value arrives as zero.
        /// </summary>
        public int ForceNominationDays { get; set; }
        public decimal? RetailMargin { get; set; }
        public int? MaxNominations { get; set; }
        public int? MaxVolumePerNomination { get; set; }
        public int? VolumeIncrement { get; set; }
        public int? RiskPercentage { get; set; }
        public int? MandatoryPercentage { get; set; }
        public decimal? RiskMargin { get; set; }
        public decimal? PricePerCertificate { get; set; }
        public int CreatedByLoginId { get; set; }
    }
}

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class PurchaseContractUpdateDto
    {
        public List<PpProductItemDto> Products { get; set; } = new List<PpProductItemDto>();
        public string? Region { get; set; }
        public string? DatePeriod { get; set; }
        public PPStatusEnum? Status { get; set; }
        public bool? Active { get; set; }

        public DateOnly? ContractFromDate { get; set; }
        public DateOnly? ContractToDate { get; set; }
        public TimeOnly? SubmitTime { get; set; }
        public TimeOnly? ResponseTime { get; set; }
        public int? ForceNominationDays { get; set; }
        public decimal? RetailMargin { get; set; }
        public int? MaxNominations { get; set; }
        public int? MaxVolumePerNomination { get; set; }
        public int? VolumeIncrement { get; set; }
        /// <summary>
        /// Not nullable, so ApplyTo writes it every time, zero if never set.
        /// </summary>
        public int UpdatedBy { get; set; }
        public int? RiskPercentage { get; set; }
        public int? MandatoryPercentage { get; set; }
        public decimal? RiskMargin { get; set; }
        public decimal? PricePerCertificate { get; set; }

        /// <summary>
        /// Merges with the null-coalescing operator: a field with a value replaces the stored one
        /// and a null keeps it, so this method cannot clear a field to null. For example,
        /// RetailMargin null over a stored 1.5 leaves 1.5, while RetailMargin 2.0 stores 2.0.
        /// </summary>
        public void ApplyTo(PurchaseContract entity)
        {
            // Product
            entity.Region = Region ?? entity.Region;
            // Strings merge the same way, so an empty string is not null and does overwrite.
            entity.DatePeriod = DatePeriod ?? entity.DatePeriod;

            // Purchase Contract
            entity.ContractStatus = Status ?? entity.ContractStatus;
            // Active is nullable so an explicit false can be told apart from an omitted value.
            entity.Active = Active ?? entity.Active;
            entity.ContracteFromDate = ContractFromDate ?? entity.ContracteFromDate;
            entity.ContractToDate = ContractToDate ?? entity.ContractToDate;
            entity.SubmitTime = SubmitTime ?? entity.SubmitTime;
            entity.ResponseTime = ResponseTime ?? entity.ResponseTime;
            entity.ForceNominationDays = ForceNominationDays ?? entity.ForceNominationDays;
            entity.RetailMargin = RetailMargin ?? entity.RetailMargin;
            entity.MaxNominations = MaxNominations ?? entity.MaxNominations;
            entity.MaxVolumePerNomination = MaxVolumePerNomination ?? entity.MaxVolumePerNomination;
            // Leaving VolumeIncrement out keeps the stored increment.
            entity.VolumeIncrement = VolumeIncrement ?? entity.VolumeIncrement;

            // The modifier and UTC timestamp are set on every call, even when no other field
            // changes.
            entity.ModifiedByLoginId = UpdatedBy;
            entity.ModifiedTimeStampUtc = DateTime.UtcNow;
            entity.RiskMargin = RiskMargin ?? entity.RiskMargin;
            entity.RiskPercentage = RiskPercentage ?? entity.RiskPercentage;
            entity.MandatoryPercentage = MandatoryPercentage ?? entity.MandatoryPercentage;
            entity.PricePerCertificate = PricePerCertificate ?? entity.PricePerCertificate;
        }
    }
}
