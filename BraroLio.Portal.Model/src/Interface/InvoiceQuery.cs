/*
 * Extends the shared query request with due-date and issue-date range bounds held as strings, plus
 * an optional amount. Its validator adds no rules of its own.
 */
using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class InvoiceQueryDto : QueryRequest
{
    public String? DueDateFromDate { get; set; }
    public String? DueDateToDate { get; set; }
    
    public String? IssueDateFromDate { get; set; }
    public String? IssueDateToDate { get; set; }

    public decimal? Amount { get; set; }
}

public class InvoiceQueryRequestValidator : QueryRequestValidator<InvoiceQueryDto>
{
    public InvoiceQueryRequestValidator()
    {
    }
}
