/*
 * Defines the line item shape sent out of the model, a conversion from the InvoiceLineItem entity,
 * and a grouped variant. The grouped variant adds a group id and a list of grouped billing line
 * ids.
 */
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class InvoiceLineItemDto
{
     public int InvoiceLineItemId { get; set; }    
     public string SiteRef { get; set; } = string.Empty;
     public string InvoiceNo { get; set; } = string.Empty;
     public DateTime FromDate { get; set; }
     public DateTime ToDate { get; set; }
     public int Line { get; set; }
     public string Product { get; set; } = string.Empty;
     public string? Description { get; set; }
     public int Quantity { get; set; }
     public decimal QuantityPrecise { get; set; }
     public string? QuantityUnit { get; set; }
     public decimal Rate { get; set; }
     public string? RateUnit { get; set; }
     public decimal Total { get; set; }
     public decimal Tax { get; set; }
     public decimal TotalTax { get; set; }
     public string TariffCode { get; set; } = string.Empty;
     public string ItemCode { get; set; } = string.Empty;
     public string Category { get; set; } = string.Empty;

     /// <summary>
     /// Copies an entity line into the DTO. SiteRef and InvoiceNo come from the parent Invoice and
     /// fall back to empty strings when it is not loaded. ProductOrTariffCode fills both Product
     /// and TariffCode. A null ItemCode becomes empty, while Description and the unit fields may
     /// stay null. Quantity is not assigned and keeps its default of 0, because the entity's Qty
     /// goes to QuantityPrecise.
     /// </summary>
     public static explicit operator InvoiceLineItemDto(InvoiceLineItem n)
     {
         return new InvoiceLineItemDto
                {
                    InvoiceLineItemId = n.InvoiceLineItemId,
                    SiteRef = n.Invoice != null ? n.Invoice.SiteRef : string.Empty,
                    FromDate = n.FromDate,
                    ToDate= n.ToDate,
                    InvoiceNo = n.Invoice != null ? n.Invoice.InvoiceNumber : string.Empty,
                    Line = n.LineNum,
                    Product = n.ProductOrTariffCode,
                    Description = n.BillText,
                    QuantityPrecise = n.Qty,
                    QuantityUnit = n.Uom,
                    Rate = n.Rate,
                    RateUnit = n.RateUom,
                    Total = n.Total,
                    Tax = n.Tax,
                    TotalTax = n.TotalWithTax,
                    TariffCode = n.ProductOrTariffCode,
                    Category = n.Category,
                    ItemCode = n.ItemCode ?? string.Empty
                };
     }
}
public class InvoiceLineItemGroupedDto: InvoiceLineItemDto
{
    public int GroupId { get; set; }
    public List<int> GroupedBillingLineIds { get; set; } = new();



}
