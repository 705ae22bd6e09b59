using System.Linq.Expressions;
using System.Text.Json.Serialization;
using FluentValidation;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;


// use polymorphic serialisation to allow for different report types
[JsonDerivedType(typeof(ReportAgedDebtItemDto), "ReportAgedDebtItemDto")]
[JsonDerivedType(typeof(ReportSampleItemDto), "ReportSampleItemDto")]

public abstract class ReportItemDto
{

}


// Simple DTO for returning report data - not sure this will be used
public class ReportDataDto
{

}





// Simple DTO for reports - not sure this will be used
public class ReportUpdateDto
{

}

// Create a FluentValidation validator for ReportUpdateDto
public class ReportUpdateDtoValidator : AbstractValidator<ReportUpdateDto>
{
    /// <summary>
    /// No rules are declared, so every instance passes.
    /// </summary>
    public ReportUpdateDtoValidator()
    {

    }
}

// Simple DTO for querying requests without paged list terms
public class ReportQueryDto : QueryRequest
{
    public string? ReportName { get; set; }
}

// Simple DTO for querying requests allowing for report parameters
public class ReportAgedDebtQueryDto
{
    /// <summary>
    /// A string here, while the item DTO exposes DaysOverdue as an int.
    /// </summary>
    public string? DayOverdue { get; set; }
    public int? AccountBalance { get; set; }
    public DateTime? LastInvoiceBilledFromDate { get; set; }
    public DateTime? LastInvoiceBilledToDate { get; set; }

}

// Simple DTO for returning report data
public class ReportAgedDebtItemDto : ReportItemDto
{
    public string? AccountName { get; set; }
    public string? AccountNumber { get; set; }
    public string? SiteCode { get; set; }
    public string? SupplyAddress { get; set; }
    public string? State { get; set; }
    public string? LastInvoiceNumber { get; set; }
    public DateTime? LastInvoiceIssueDate { get; set; }
    public DateTime? LastInvoiceBilledFromDate { get; set; }
    public DateTime? LastInvoiceBilledToDate { get; set; }
    public decimal? LastInvoiceTotal { get; set; }
    public DateTime? LastInvoiceDueDate { get; set; }
    /// <summary>
    /// Whole days elapsed since the due date, using UTC now. It is negative before the due date and
    /// changes from call to call. Example: due 10 days and 3 hours ago gives 10.
    /// </summary>
    public int? DaysOverdue { get => LastInvoiceDueDate.HasValue ? DateTime.UtcNow.Subtract(LastInvoiceDueDate.Value).Days : null; }
    public decimal? AccountBalance { get; set; }

}

/// <summary>
/// Has a JsonDerivedType entry on the base class, like ReportAgedDebtItemDto.
/// </summary>
public class ReportSampleItemDto : ReportItemDto
{
    public string? AccountName { get; set; }
    public string? AccountNumber { get; set; }
}
