using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The full statement record. Totals and tax are decimals, and it carries the statement's lines,
/// linked files and invoices.
/// </summary>
public class StatementDataDto
{
    public string StatementNumber { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public decimal TotalAmount { get; set; }
    public decimal Outstanding { get; set; }
    /// <summary>
    /// Nullable here, whereas StatementItemDto.DueDate is a plain DateTime.
    /// </summary>
    public DateTime? DueDate { get; set; }
    public decimal OverDue { get; set; }
    public int ExternalStatementId { get; set; }
    public Guid ExternalRef {get; set;}
    public List<StatementItem> StatementItems { get; set; } = new();
    public string AccountNumber { get; set; } = string.Empty;
    public decimal TotalTax { get; set; }
    public decimal SubTotal { get; set; }
    public decimal VoidedInvoiceCredits { get; set; }
    public DateTime IssueDate { get; set; }
    public List<PortalFileLinkItemDto> Files { get; set; } = new();
    public FinancialStatuses StatementStatus { get; set; }
    /// <summary>
    /// No initializer, unlike StatementItems and Files, so it is null until something assigns it.
    /// </summary>
    public List<Invoice> Invoices { get; set; }
}
/// <summary>
/// The lighter row shape. The status is named Status here but StatementStatus in StatementDataDto.
/// </summary>
public class StatementItemDto
{
    public string StatementNumber { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public decimal TotalAmount { get; set; }
    public decimal Outstanding { get; set; }
    public DateTime IssueDate { get; set; }
    public DateTime DueDate { get; set; }
    public decimal OverDue { get; set; }
    public string AccountNumber { get; set; } = string.Empty;
    public List<PortalFileLinkItemDto> Files { get; set; } = new();
    public FinancialStatuses Status { get; set; }
}
public class StatementUpdateDto
{
}
public class StatementQueryDto : QueryRequest
{
    public string AccountNumber { get; set; } = string.Empty;
    public string StatementNumber { get; set; } = string.Empty;
    /// <summary>
    /// Nullable so a query can search without an amount.
    /// </summary>
    public decimal? Amount { get; set; }
    /// <summary>
    /// The due-date and issue-date bounds are strings rather than DateTime, so their format is not
    /// checked by the type.
    /// </summary>
    public string? DueDateFromDate { get; set; }
    public string? DueDateToDate { get; set; }
    public string? IssueDateFromDate { get; set; }
    public string? IssueDateToDate { get; set; }
}

public class StatementNodeDto
{
}
public class StatementUpdateDtoValidator : AbstractValidator<StatementUpdateDto>
{
    /// <summary>
    /// Declares no rules, so every StatementUpdateDto passes.
    /// </summary>
    public StatementUpdateDtoValidator()
    {

    }
}

public class StatementQueryRequestValidator : QueryRequestValidator<StatementQueryDto>
{
    /// <summary>
    /// Adds no rules, leaving only those from the QueryRequestValidator base.
    /// </summary>
    public StatementQueryRequestValidator() : base()
    {
        
    }
}
