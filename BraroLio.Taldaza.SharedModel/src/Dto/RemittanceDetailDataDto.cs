/*
 * Converts a RemittanceDetail entity into its data DTO by copying the entity's fields. It also
 * reads the distributor code and the invoice NMI through navigation properties.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailDataDto : RemittanceDetailBaseDto
{
    /// <summary>
    /// Reads Distributor without a null check, so the entity must be loaded with its Distributor.
    /// Invoice may be absent, and then Nmi is null.
    /// </summary>
    public static explicit operator RemittanceDetailDataDto(RemittanceDetail v)
    {
        return new RemittanceDetailDataDto
        {
            RemittanceDetailId = v.RemittanceDetailId,
            OrgId = v.OrgId,
            RemittanceFileId = v.RemittanceFileId,
            InvoiceId = v.InvoiceId,
            JurisdictionId = v.JurisdictionId,
            RemittanceDetailStatusId = v.RemittanceDetailStatusId,
            PaymentDate = v.PaymentDate,
            PaymentReference = v.PaymentReference,
            AmountPaidExclGst = v.AmountPaidExclGst,
            AmountPaidGst = v.AmountPaidGst,
            AmountPaidIclGst = v.AmountPaidIclGst,
            DistributorId = v.DistributorId,
            DistributorCode = v.Distributor.DistributorCode,
            CreatedOnUtc = v.CreatedOnUtc,
            ModifiedOn = v.ModifiedOn,
            Nmi = v.Invoice?.Nmi,
            IsCommitted = v.IsCommitted
        };
    }
}
