/*
 * CSV row for one invoice line item used in unbilled sales accrual, holding the parent and child
 * accounts, the billing and line-item periods, invoice and site details, and the charge with its
 * base rate, quantity, unit and ex-GST cost.
 */
using CsvHelper.Configuration.Attributes;

namespace BraroLio.Settlements.Model;

/*
 ParentAccountID	Child Account Number	BILL_START	BILL_END	INVOICE_DAYS	LINE_ITEM_FROM_DATE	NMI	INVOICE_NUMBER	LINE_ITEM_TO_DATE	LINE_ITEM_DAYS	INVOICE_TOTAL_EX_GST	CUSTOMER	LNSP	ADDRESS	TARIFF_DESCRIPTION	NETWORK_TARIFF	CHARGE_GROUP	BASE_RATE	QUANTITY	UNIT	QUANTITY_UNIT	COMPONENT_COST_EX_GST	CHARGE_DESCRIPTION
 */
public class UnbilledSalesAccrual
{
    public string PARENTACCOUNTID { get; set; } = string.Empty;
    
    public string CHILD_ACCOUNT_NUMBER { get; set; } = string.Empty;

    /// <summary>
    /// Each of the four date columns uses the day/month/year Format, so month-first text is misread
    /// or fails to parse.
    /// </summary>
    [Format("dd/MM/yyyy")]
    public DateTime BILL_START { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime BILL_END { get; set; }

    /// <summary>
    /// Invoice-level and line-level day counts are kept as read, not derived from their date pairs.
    /// </summary>
    public int INVOICE_DAYS { get; set; }

    [Format("dd/MM/yyyy")]
    public DateTime LINE_ITEM_FROM_DATE { get; set; }

    public string NMI { get; set; } = string.Empty;

    public string INVOICE_NUMBER { get; set; } = string.Empty;

    [Format("dd/MM/yyyy")]
    public DateTime LINE_ITEM_TO_DATE { get; set; }

    public int LINE_ITEM_DAYS { get; set; }

    public decimal INVOICE_TOTAL_EX_GST { get; set; }

    public string CUSTOMER { get; set; } = string.Empty;
    
    public string LNSP { get; set; } = string.Empty;

    public string ADDRESS { get; set; } = string.Empty;

    public string TARIFF_DESCRIPTION { get; set; } = string.Empty;

    public string NETWORK_TARIFF { get; set; } = string.Empty;

    public string CHARGE_GROUP { get; set; } = string.Empty;

    /// <summary>
    /// COMPONENT_COST_EX_GST is stored as given; nothing here multiplies QUANTITY by BASE_RATE.
    /// </summary>
    public decimal BASE_RATE { get; set; }
    
    public decimal QUANTITY { get; set; }
    
    public string UNIT { get; set; } = string.Empty;
    
    public string QUANTITY_UNIT { get; set; } = string.Empty;
    
    public decimal COMPONENT_COST_EX_GST { get; set; }
    
    public string CHARGE_DESCRIPTION { get; set; } = string.Empty;
}
