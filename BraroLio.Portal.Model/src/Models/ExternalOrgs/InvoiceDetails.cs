/*
 * Maps one row of a CSV invoice pack into typed fields through CsvHelper. Each row carries invoice
 * header values, such as the account, status, dates and site, together with one numbered line's
 * product, quantities, rate, tax and ledger coding.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Portal.Model.Models.ExternalOrgs;

/// <summary>
/// Class to aid in unpacking invoice packs for ingestion
/// </summary>
public class InvoiceDetails
{
    /// <summary>
    /// The non-nullable numeric and date fields need a value in each row that can be parsed, unlike
    /// the nullable text fields.
    /// </summary>
    public int InvoiceId { get; set; }

    /// <summary>
    /// CsvHelper reads this date with the yyyy-MM-dd format given here, and IssueDate and DueDate
    /// are read the same way.
    /// </summary>
    [Format("yyyy-MM-dd")] public DateTime CreatedUtc { get; set; }

    public string? CreatedBy { get; set; }

    public string? AccountNumber { get; set; }

    public string? InvoiceStatus { get; set; }

    public string? ParentAccountNumber { get; set; }

    public string? InvoiceNumber { get; set; }

    [Format("yyyy-MM-dd")] public DateTime IssueDate { get; set; }

    [Format("yyyy-MM-dd")] public DateTime DueDate { get; set; }

    public string? SiteRef { get; set; }

    public int LineNum { get; set; }

    public string? BillText { get; set; }

    public string? ProductName { get; set; }

    public string? TouClass { get; set; }

    public decimal MeasuredQty { get; set; }

    public decimal Qty { get; set; }

    public string? Uom { get; set; }

    public decimal ProRationAdj { get; set; }

    public decimal Rate { get; set; }

    public string? RateUom { get; set; }

    public decimal MoneyConversion { get; set; }

    public decimal Total { get; set; }

    public decimal Tax { get; set; }

    public string? TaxCode { get; set; }

    public decimal TotalWithTax { get; set; }

    public string? GlCode { get; set; }

    public string? SubCategory { get; set; }

    public string? Category { get; set; }
    
    public string? NetworkCode { get; set; }
}
