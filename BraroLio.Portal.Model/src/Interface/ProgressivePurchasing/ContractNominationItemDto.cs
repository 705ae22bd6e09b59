/*
 * Shapes nomination data for lists. ContractNominationItemDto is a flat carrier filled elsewhere.
 * ExpirableContractNominationItemDto is built from a ContractNomination entity by FromNomination,
 * which reads through the entity's period, contract, organisation, product period and creator
 * navigations into one flat record. Timestamps are passed through ConvertUtcToAest before being
 * stored.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing
{
    public class ContractNominationItemDto
    {
        public int ContractNominationId {  get; set; }
        public string ?NominationNumber {  get; set; }
        public int PurchaseContractPeriodId { get; set; }
        public DateTime NominationDate { get; set; }
        public NominationStatusEnum NominationStatus { get; set; }
        public string? Source { get; set; }
        public bool ForcedNomination { get; set; }
        public decimal? NominationVolume { get; set; }
        public decimal NominationPrice { get; set; }
        public decimal RevisedNominationVolume { get; set; }
        public decimal RevisedNominationPrice { get; set; }
        public decimal? PurchasedVolume { get; set; }
        public decimal? PurchasedPrice { get; set; }
        public DateTime ExpiryDateTime { get; set; }
        public string PurchaseGroupName { get; set; }

        public string ProductPeriodCode { get; set; }
        public bool CounterOfferNomination { get; set; }
        public DateTime CreatedTimeStampUtc { get; set; }
        public DateTime? ModifiedTimeStampUtc { get; set; }
    }


    public class ExpirableContractNominationItemDto
    {
        public string OrgName { get; set; }
        public int ContractNominationId { get; set; }
        public string? NominationNumber { get; set; }
        public NominationStatusEnum NominationStatusId { get; set; }
        public string ProductPeriodCode { get; set; }
        /// <summary>
        /// Non-nullable here, whereas the entity's volume is nullable, so FromNomination turns a
        /// missing volume into 0.
        /// </summary>
        public decimal NominationVolume { get; set; }
        public decimal NominationPrice { get; set; }
        public string? SubmittedByGivenName { get; set; }
        public string? SubmittedByFamilyName { get; set; }
        public string? SubmittedByEmail { get; set; }
        public DateTime SubmittedDateTime { get; set; }
        public DateTime ResponseDateTime { get; set; }

        /// <summary>
        /// Every navigation it dereferences must be loaded before the call: PurchaseContractPeriod
        /// with its PurchaseContract.Org and ProductPeriod, and CreatedByLogin. A null anywhere
        /// along these paths throws NullReferenceException.
        /// </summary>
        public static ExpirableContractNominationItemDto FromNomination(ContractNomination nomination, DateTime utcDate)
        {
            // ResponseDateTime combines the calendar date of utcDate after ConvertUtcToAest with
            // the contract's ResponseTime. For example, a converted date D with a ResponseTime of
            // 14:30 gives D at 14:30. A missing ResponseTime falls back to the default time, which
            // is midnight of D. The result is built from a date and a time, so its Kind is
            // Unspecified.
            return new ExpirableContractNominationItemDto
            {
                OrgName = nomination.PurchaseContractPeriod.PurchaseContract.Org.OrgName,
                ContractNominationId = nomination.ContractNominationId,
                NominationNumber = nomination.NominationNumber,
                NominationStatusId = nomination.NominationStatusId,
                ProductPeriodCode = nomination.PurchaseContractPeriod.ProductPeriod.PeriodCode,
                NominationVolume = nomination.NominationVolume.GetValueOrDefault(),
                NominationPrice = nomination.NominationPrice,
                SubmittedByGivenName = nomination.CreatedByLogin.GivenName,
                SubmittedByFamilyName = nomination.CreatedByLogin.FamilyName,
                SubmittedByEmail = nomination.CreatedByLogin.Email,
                SubmittedDateTime = nomination.CreatedTimeStampUtc.ConvertUtcToAest(),
                ResponseDateTime = new DateTime(utcDate.ConvertUtcToAest().ToDateOnly(), nomination.PurchaseContractPeriod.PurchaseContract.ResponseTime.GetValueOrDefault())
            };
        }
    }

}
