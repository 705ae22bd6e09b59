/*
 * Data shapes and validation for account documents. A read shape carries stored document data and
 * attached files. Create and update inputs are checked two ways: their own Validate method and
 * FluentValidation validators. A query adds a type and date range filter. The interface adds
 * downloading many documents' files at once and creating a document together with uploaded files.
 */
using System.ComponentModel.DataAnnotations;

using FluentValidation;

using BraroLio.Portal.Model.Entities.Base;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models;

namespace BraroLio.Portal.Model.Interface;

public class AccountDocumentDataDto : ICreatedBy
{
    public int Id { get; set; }
    public AccountDocumentType DocumentType { get; set; }
    public string Description { get; set; }
    public decimal? PaymentAmount { get; set; }
    public int AccountId { get; set; }
    /// <summary>
    /// Files starts as an empty array, so HasFile is false when nothing is attached; setting Files
    /// to null would make HasFile throw.
    /// </summary>
    public FileModel[] Files { get; set; } = Array.Empty<FileModel>();
    public bool HasFile => Files.Length > 0;
    public string CreatedBy { get; set; }
    public string CreatedName { get; set; }
    public DateTime CreatedUtc { get; set; }
}

public class AccountDocumentCreateDto : IValidatableObject
{
    public AccountDocumentType DocumentType { get; set; }

    [MaxLength(1000)]
    public string Description { get; set; }

    public decimal? PaymentAmount { get; set; }

    /// <summary>
    /// Override point for subclasses; whatever it yields is returned after the remittance check in
    /// Validate, and the base yields nothing.
    /// </summary>
    protected virtual IEnumerable<ValidationResult> ValidateInternal(ValidationContext validationContext)
    {
        return Array.Empty<ValidationResult>();
    }

    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        // A Remittance document needs a nonzero amount: null or 0 gives an error on PaymentAmount,
        // e.g. 0.00 fails and 12.50 passes. As an iterator, these checks run only when the caller
        // enumerates the results.
        if (DocumentType == AccountDocumentType.Remittance && (PaymentAmount == null || PaymentAmount == 0))
        {
            yield return new ValidationResult("PaymentAmount is required for Remittance DocumentType", new[] { nameof(PaymentAmount) });
        }

        foreach (var item in ValidateInternal(validationContext))
        {
            yield return item;
        }
    }
}

public class AccountDocumentCreateValidator : AbstractValidator<AccountDocumentCreateDto>
{
    public AccountDocumentCreateValidator()
    {
        // Description must be non-empty and at most 1000 characters, the same limit as its
        // MaxLength attribute; this rule requires PaymentAmount only to be non-null for
        // Remittance, so zero passes here.
        RuleFor(x => x.Description).NotEmpty().MaximumLength(1000);
        RuleFor(x => x.PaymentAmount).NotNull()
            .When(x => x.DocumentType == AccountDocumentType.Remittance);
    }
}

public class AccountDocumentUpdateValidator : AbstractValidator<AccountDocumentUpdateDto>
{
    public AccountDocumentUpdateValidator()
    {
        RuleFor(x => x.Description).NotEmpty().MaximumLength(1000);
        RuleFor(x => x.PaymentAmount).NotNull()
            .When(x => x.DocumentType == AccountDocumentType.Remittance);
    }
}

/// <summary>
/// Inherits the create fields and Validate logic unchanged.
/// </summary>
public class AccountDocumentUpdateDto : AccountDocumentCreateDto
{
}

/// <summary>
/// Adds an optional document type and From/To dates to the base query request.
/// </summary>
public class AccountDocumentQueryDto : QueryRequest
{
    public AccountDocumentType? DocumentType { get; set; }

    public DateTime? From { get; set; }

    public DateTime? To { get; set; }
}

public class AccountDocumentQueryValidator : AbstractValidator<AccountDocumentQueryDto>
{
    public AccountDocumentQueryValidator()
    {

    }
}

public interface IAccountDocument 
    : IEntity<IAccountDocumentInstance, AccountDocumentDataDto,
        AccountDocumentCreateDto, AccountDocumentQueryDto, AccountDocumentDataDto>
{
    /// <summary>
    /// Takes an array of document ids and returns their files as a single stream.
    /// </summary>
    Task<Stream> DownloadDocumentFilesAsync(int[] idArr);

    /// <summary>
    /// Creates the document from its metadata and the uploaded files in one call, returning the
    /// stored read shape.
    /// </summary>
    Task<AccountDocumentDataDto> CreateAsync(AccountDocumentCreateDto item, FormFile[] files);
}
