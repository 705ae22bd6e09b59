/*
 * Applies a partial update to a RemittanceDetail: a DTO field left null keeps the entity's current
 * value. The validator checks only the fields that are supplied.
 */
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class RemittanceDetailUpdateDto
{
    public int RemittanceFileId { get; set; }
    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    public DateOnly? PaymentDate { get; set; }
    public string? PaymentReference { get; set; }
    public eRemittanceStatus? Status { get; set; }
    public bool? IsCommitted { get; set; }
    /// <summary>
    /// Changes the given entity in place and always sets ModifiedOn to the current UTC time, even
    /// when no field was supplied.
    /// </summary>
    public void ApplyTo(RemittanceDetail entity)
    {
        if (JurisdictionId.HasValue)
        {
            entity.JurisdictionId = JurisdictionId.Value;
        }

        if (PaymentDate.HasValue)
        {
            entity.PaymentDate = PaymentDate.Value;
        }

        if (PaymentReference != null)
        {
            entity.PaymentReference = PaymentReference;
        }
        
        if (Status.HasValue)
        {
            entity.RemittanceDetailStatusId = Status.Value;
        }
        
        if (IsCommitted.HasValue)
        {
            entity.IsCommitted = IsCommitted.Value;
        }

        entity.ModifiedOn = DateTime.UtcNow;
    }
}

public class RemittanceDetailUpdateDtoValidator : AbstractValidator<RemittanceDetailUpdateDto>
{
    public RemittanceDetailUpdateDtoValidator()
    {
        // A null reference skips these rules, while an empty string fails NotEmpty, so a supplied
        // reference must have 1 to 100 characters.
        When(x => x.PaymentReference != null, () =>
        {
            RuleFor(x => x.PaymentReference).NotEmpty().MaximumLength(100);
        });

        When(x => x.JurisdictionId.HasValue, () =>
        {
            RuleFor(x => x.JurisdictionId).NotEmpty();
        });
    }
}
