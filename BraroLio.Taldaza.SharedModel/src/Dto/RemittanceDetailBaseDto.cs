/*
 * Holds the fields that remittance detail DTOs share. These are ids for the record, organisation,
 * invoice, remittance file and distributor, the NMI and its checksum, and the payment date and
 * reference. It also holds the amounts paid excluding GST, the GST itself and the amount including
 * GST, plus a commit flag, a status and timestamps.
 */
using System;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    /// <summary>
    /// Base class for ALL remittance detail DTOs with common properties
    /// </summary>
    public class RemittanceDetailBaseDto
    {
        public int RemittanceDetailId { get; set; }
        public int OrgId { get; set; }
        /// <summary>
        /// Unlike the checksum, the NMI, the payment reference and the distributor code have no
        /// initialiser, so they start as null.
        /// </summary>
        public string Nmi { get; set; }
        public string NmiChecksum { get; set; } = string.Empty;
        public int? RemittanceFileId { get; set; }
        public int InvoiceId { get; set; }
        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
        public DateOnly? PaymentDate { get; set; }
        public string PaymentReference { get; set; }
        public decimal AmountPaidExclGst { get; set; }
        public decimal AmountPaidGst { get; set; }
        public decimal AmountPaidIclGst { get; set; }
        public bool IsCommitted { get; set; }
        public eRemittanceStatus RemittanceDetailStatusId { get; set; }
        public int DistributorId { get; set; }
        public string DistributorCode { get; set; }
        public DateTime CreatedOnUtc { get; set; }
        public DateTime? ModifiedOn { get; set; }
    }
}
