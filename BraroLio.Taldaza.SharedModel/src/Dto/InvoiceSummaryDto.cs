/*
 * Projects invoice summary entities into list DTOs and applies partial updates to an entity from a
 * DTO checked by a validator. Select builds the projection on an IQueryable, so it composes with
 * the caller's query before execution. In the update DTO a null property means "leave unchanged",
 * so ApplyTo copies only the values that were supplied. ApplyTo does no checks of its own, so the
 * validator's rules hold only if it runs first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class InvoiceSummaryItemDto : InvoiceSummaryBaseDto
{
    public int InvoiceSummaryId { get; set; }

    /// <summary>
    /// Builds the mapping inside the query expression. RemittanceSummary is null when an invoice
    /// has no remittance details. DisputedLineIds flattens dispute details across all line items,
    /// so a line with two disputes contributes its id twice.
    /// </summary>
    public static IQueryable<InvoiceSummaryItemDto> Select(IQueryable<InvoiceSummary> source)
    {
        // A null InvoiceSummaryStatusId becomes the enum's zero value rather than staying null.
        return source.Select(v => new InvoiceSummaryItemDto
        {
            InvoiceSummaryId = v.InvoiceSummaryId,
            InvoiceFileId = v.InvoiceFileId,
            DisputeCheckStatus = v.DisputeCheckStatus,
            DisputeCheckCompletedAtUtc = v.DisputeCheckCompletedAtUtc,
            OrgId = v.OrgId,
            JurisdictionId = v.JurisdictionId,
            IsDispute = v.IsDispute,
            Nmi = v.Nmi,
            Checksum = v.Checksum,
            InvoiceNumber = v.InvoiceNumber,
            UniqueInvoiceNumber = v.UniqueInvoiceNumber,
            InvoiceDate = v.InvoiceDate,
            DueDate = v.DueDate,
            DistributorAbn = v.DistributorAbn,
            InvoiceType = v.InvoiceType,
            InvoiceTaldazaStatusId = v.InvoiceTaldazaStatusId,
            GstIndicator = v.GstIndicator,
            AmountExclGst = v.AmountExclGst,
            GstPayable = v.GstPayable,
            AmountInclGst = v.AmountInclGst,
            PeriodStart = v.PeriodStart,
            PeriodEnd = v.PeriodEnd,
            InvoiceSummaryStatusId = v.InvoiceSummaryStatusId ?? default,
            ChargeStatus = v.ChargeStatus,
            InvoiceFile = (InvoiceFileItemDto)v.InvoiceFile,
            DistributorCode = v.InvoiceFile.Distributor.DistributorCode ?? string.Empty,
            IsCredit = v.IsCredit,
            RemittanceAmountExclGst = v.RemittanceAmountExclGst,
            RemittanceAmountGst = v.RemittanceAmountGst,
            RemittanceAmountInclGst = v.RemittanceAmountInclGst,
            DisputeAmountExclGst = v.DisputeAmountExclGst,
            DisputeAmountGst = v.DisputeAmountGst,
            DisputeAmountInclGst = v.DisputeAmountInclGst,
            RemittanceSummary = v.RemittanceDetails
                .Select(r => new RemittanceDetailSummaryDto
                {
                    PaymentReference = r.PaymentReference,
                    CreatedOnUtc = r.CreatedOnUtc
                })
                .FirstOrDefault(),
            DisputedLineIds = v.InvoiceLineItems.SelectMany(x => x.DisputeDetails)
                .Select(x => x.InvoiceLineId)
                .ToList()
        });
    }

    /// <summary>
    /// Starts as an empty object so callers building the DTO by hand never see null; Select
    /// replaces it.
    /// </summary>
    public InvoiceFileItemDto InvoiceFile { get; set; } = new();

    /// <summary>
    /// Select does not fill this list or RemittanceDetails, so both stay empty unless the caller
    /// sets them.
    /// </summary>
    public List<DisputeDetailItemDto> DisputeDetails { get; set; } = new();

    public List<RemittanceDetailItemDto> RemittanceDetails { get; set; } = new();

    public RemittanceDetailSummaryDto? RemittanceSummary { get; set; }

    public List<int> DisputedLineIds { get; set; } = [];
}

public class InvoiceSummaryUpdateDto
{
    public int? InvoiceFileId { get; set; }

    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    
    public eTaldazaInvoiceStatus? InvoiceSummaryStatusId { get; set; }

    /// <summary>
    /// A field cannot be cleared to null through this method, because null means "no change".
    /// </summary>
    public void ApplyTo(InvoiceSummary entity)
    {
        if (InvoiceFileId.HasValue) entity.InvoiceFileId = InvoiceFileId.Value;
        if (JurisdictionId.HasValue) entity.JurisdictionId = JurisdictionId.Value;
        // Assigns the nullable itself, since the entity property is nullable.
        if (InvoiceSummaryStatusId.HasValue) entity.InvoiceSummaryStatusId = InvoiceSummaryStatusId;
    }
}

public class InvoiceSummaryUpdateDtoValidator : AbstractValidator<InvoiceSummaryUpdateDto>
{
public InvoiceSummaryUpdateDtoValidator()
{
    // Zero passes but -1 fails; the rule is skipped when no file id is given.
    RuleFor(x => x.InvoiceFileId)
        .GreaterThanOrEqualTo(0)
        .LessThanOrEqualTo(int.MaxValue)
        .When(x => x.InvoiceFileId.HasValue);

    // For an enum, NotEmpty rejects the zero-valued member.
    RuleFor(x => x.JurisdictionId)
        .NotEmpty()
        .When(x => x.JurisdictionId.HasValue);

    // Rejects a number cast to the enum that matches no defined member, for example
    // (eTaldazaInvoiceStatus)999.
    RuleFor(x => x.InvoiceSummaryStatusId)
        .IsInEnum()
        .When(x => x.InvoiceSummaryStatusId.HasValue);
}
}
