/*
 * Defines FluentValidation rules for dispute-detail requests. A bulk-create request needs a
 * non-empty list of positive invoice line item ids, a reason code of at most 4 characters, and an
 * optional comment of at most 240. The query DTO adds optional invoice-line and invoice filters,
 * each checked only when given. The download validator adds nothing to its base rules.
 */
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class DisputeDetailBulkCreateDtoValidator : AbstractValidator<DisputeDetailBulkCreateDto>
    {
        public DisputeDetailBulkCreateDtoValidator()
        {
            RuleFor(x => x.InvoiceLineItemIds).NotEmpty().WithMessage(x => "Invalid InvoiceLineItemIds");
            // Each id is checked on its own, so [5, 0] fails on the second element while the list
            // as a whole still passes NotEmpty.
            RuleForEach(x => x.InvoiceLineItemIds).GreaterThan(0).WithMessage(x => "Invalid InvoiceLineItemIds");
            RuleFor(x => x.ReasonCode).NotEmpty().MaximumLength(4).WithMessage(x => "ReasonCode can not be empty");
            // When covers both checks here, so a null comment skips them. A comment that is
            // present but empty or whitespace-only fails NotEmpty.
            RuleFor(x => x.ReasonComment).NotEmpty().MaximumLength(240).When(x=>x.ReasonComment != null).WithMessage(x => "Max length of ReasonComment is 240 characters");
        }
    }

    public class DisputeDetailQueryDto : QueryRequest
    {
        public int? InvoiceLineId { get; set; }
        public int? InvoiceId { get; set; }
    }

    public class DisputeDetailQueryRequestValidator : QueryRequestValidator<DisputeDetailQueryDto>
    {
        public DisputeDetailQueryRequestValidator()
        {
            // A null filter skips the check. Only a supplied value of 0 or less is rejected.
            RuleFor(x => x.InvoiceLineId).GreaterThan(0).When(x => x.InvoiceLineId.HasValue).WithMessage(x => $"Invalid InvoiceLineId");
            RuleFor(x => x.InvoiceId).GreaterThan(0).When(x => x.InvoiceId.HasValue).WithMessage(x => $"Invalid InvoiceId"); ;
        }
    }

    /// <summary>
    /// Has no rules of its own and relies only on the inherited download-query rules.
    /// </summary>
    public class DisputeDetailDownLoadQueryValidator : DownloadQueryRequestValidator<DisputeDetailQueryDto>
    {
    }

}
