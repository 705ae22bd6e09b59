/*
 * Defines the request shapes for creating one or many dispute details, updating one and disputing
 * a whole invoice, with FluentValidation validators for the single create, the update and the
 * invoice dispute. A validator is meant to run on its request before the request is used. The
 * update request then copies onto an existing DisputeDetail entity only the fields the caller
 * sent, which is why its rules fire only for present fields.
 */
using FluentValidation;
using Models = BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Taldaza.SharedModel.Extensions;
using BraroLio.Taldaza.SharedModel.Enums;
using System.Text.Json.Serialization;
using BraroLio.Portal.Model;
namespace BraroLio.Taldaza.SharedModel.Dto;

public class DisputeDetailCreateDto
{
    public int InvoiceLineItemId { get; set; }

    public string ReasonCode { get; set; }

    public eDisputeDetailStatus StatusCode { get; set; }

    public string ReasonComment { get; set; }
}

/// <summary>
/// Many line item ids share one reason code and one comment.
/// </summary>
public class DisputeDetailBulkCreateDto
{
    public List<int> InvoiceLineItemIds { get; set; } = new List<int>();

    public string ReasonCode { get; set; }

    public string ReasonComment { get; set; }
}


public class DisputeInvoiceDto
{
    public int InvoiceSummaryId { get; set; }

    public bool ExcludeDisputeLines { get; set; }

    public string ReasonCode { get; set; }

    public string Comments { get; set; }
}

public class DisputeDetailUpdateDto
{
    public string ReasonCode { get; set; }

    public eDisputeDetailStatus? StatusCode { get; set; }

    public string ReasonComment { get; set; }

    /// <summary>
    /// A null ReasonCode or ReasonComment and a missing StatusCode leave the entity's value
    /// unchanged, so this path cannot clear a field to null. An empty string is not null and would
    /// be written, which is why the validator rejects blank values.
    /// </summary>
    public void ApplyTo(Models.DisputeDetail entity)
    {
        if (ReasonCode != null)
        {
            entity.ReasonCode = ReasonCode;
        }

        if (StatusCode.HasValue)
        {
            entity.StatusCode = StatusCode.Value;
        }

        if (ReasonComment != null)
        {
            entity.ReasonComment = ReasonComment;
        }
    }

}


public class DisputeDetailUpdateDtoValidator : AbstractValidator<DisputeDetailUpdateDto>
{
    public DisputeDetailUpdateDtoValidator()
    {
        // The When guard applies the rule only when ReasonCode was sent. A present value must be
        // non-blank and at most 4 characters: "AB12" passes and "" fails.
        RuleFor(x => x.ReasonCode)
        .NotEmpty()
        .MaximumLength(4)
        .When(x => x.ReasonCode != null);

        RuleFor(x => x.StatusCode)
        .NotEmpty()
        .When(x => x.StatusCode.HasValue);


        RuleFor(x => x.ReasonComment)
        .NotEmpty()
        .MaximumLength(240)
        .When(x => x.ReasonComment != null);
    }
}

public class DisputeInvoiceDtoValidator : AbstractValidator<DisputeInvoiceDto>
{
    public DisputeInvoiceDtoValidator()
    {
        // Here the reason code is required, not optional as it is on update.
        RuleFor(x => x.ReasonCode)
       .NotEmpty()
       .MaximumLength(4);

        // NotEmpty on an int rejects 0, and GreaterThan(0) also rejects negatives, so the id must
        // be positive.
        RuleFor(x => x.InvoiceSummaryId)
        .NotEmpty()
        .GreaterThan(0);


        RuleFor(x => x.Comments)
        .NotEmpty()
        .MaximumLength(240)
        .When(x => x.Comments != null);

    }
}

public class DisputeDetailCreateDtoValidator : AbstractValidator<DisputeDetailCreateDto>
{
    public DisputeDetailCreateDtoValidator()
    {

        // An omitted id arrives as 0 and fails here.
        RuleFor(x => x.InvoiceLineItemId)
        .GreaterThan(0).WithMessage(x => $"Invalid InvoiceLineItemId");


        // This allows 10 characters, against 4 on update and invoice dispute. The custom message
        // is attached to the length check, and a blank value gets FluentValidation's default
        // not-empty message.
        RuleFor(x => x.ReasonCode)
        .NotEmpty()
        .MaximumLength(10)
        .WithMessage(x => $"ReasonCode can not be empty or Exceed maximum length of 10 characters");

        RuleFor(x => x.StatusCode)
        .NotNull()
        .WithMessage(x => $"StatusCode is mandatory");

        RuleFor(x => x.ReasonComment)
        .NotEmpty()
        .MaximumLength(240)
        .When(x => x.ReasonComment != null)
        .WithMessage(x => $"Max length of ReasonComment is 240 characters");
    }
}
