/*
 * Holds billing chart data. It covers meter readings with a read date and interval number, date
 * and value points for time series, and line items grouped under an Nmi with a date and amount.
 */
namespace BraroLio.Portal.Model.Interface;

public class InvoiceMeterDataDto
{
    public DateTime ReadDate { get; set; }
    public int Interval   { get; set; }
    public decimal E { get; set; }
    public decimal B   { get; set; }
    public decimal Q  { get; set; }
    public decimal K { get; set; }
    public decimal RetailTou { get; set; }
    public decimal NetworkTou  { get; set; }
}

public class BillingTimeSeriesDto
{
    public DateTime Date { get; set; }
    public decimal Value { get; set; }
}
public class BillingNmiLineItemsDto
{
    public string Nmi { get; set; } = string.Empty;
    /// <summary>
    /// The collection expression starts the list empty rather than null.
    /// </summary>
    public List<InvoiceLineItemDto> LineItems { get; set; } = [];
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
}
