/*
 * Extends the remittance summary with invoice and dispute totals, distributor name and ABN, and GL
 * lines for a printed view. Each GL line carries an account code, a description, the line item ids
 * it covers and its amounts. GlItems starts as an empty array, so it is not null unless someone
 * sets it to null.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;


public class RemittanceDetailSummaryPrintDto :  RemittanceDetailSummaryBaseDto
{
    public decimal InvoiceAmountExclGst {get; set;}
    public decimal InvoiceAmountGst {get; set;}
    public decimal InvoiceAmountIclGst {get; set;}
    
    public decimal DisputeAmountExclGst {get;set;}
    public decimal DisputeAmountGst {get;set;}
    public decimal DisputeAmountIclGst {get;set;}
    
    public string DistributorName { get; set; } = string.Empty;
    public string DistributorAbn { get; set; } = string.Empty;
    
    public RemittanceDetailSummaryPrintGLItemsDto[] GlItems {get; set;} = Array.Empty<RemittanceDetailSummaryPrintGLItemsDto>();
}

public class RemittanceDetailSummaryPrintGLItemsDto
{
    public string AccountCode { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public List<int> LineItemIds { get; set; } = new List<int>();
    
    public decimal Amount { get; set; }
    public decimal AmountGst { get; set; } 
    public decimal AmountInclGst { get; set; }
}
