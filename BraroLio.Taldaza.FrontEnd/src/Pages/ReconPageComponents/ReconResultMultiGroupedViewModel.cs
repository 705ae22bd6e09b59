/*
 * Wraps a reconciliation result that groups Taldaza invoice lines with billing invoice lines, and
 * computes read-only display values from the two line lists on each access. Text properties join
 * values across lines with commas and totals are sums. Rates, codes and descriptions come from the
 * first line, and quantities are summed unless a KVA or KW unit is present. Billing values fall
 * back to zero or empty when there are no billing lines, and the difference properties subtract
 * billing from Taldaza.
 */
using BraroLio.Taldaza.SharedModel.Common;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents;

public class ReconResultMultiGroupedViewModel : ReconciliationResultMultiGroupedDto
{
    public string TaldazaInvoiceNumbersText
    {
        get
        {
            return string.Join(", ", this.TaldazaInvoiceNumbers);
        }
    }

    /// <summary>
    /// Grouped means more than one line on that side; a single line is not grouped.
    /// </summary>
    public bool IsTaldazaGrouped => TaldazaInvoiceLineItems.Count > 1;

    /// <summary>
    /// A result counts as disputed when any Taldaza line has at least one dispute detail; a null
    /// DisputeDetails list counts as none.
    /// </summary>
    public bool IsDispute => TaldazaInvoiceLineItems.Any(x => x.DisputeDetails is { Count: > 0 });

    /// <summary>
    /// Every method other than NEW counts as reconciled.
    /// </summary>
    public bool IsReconciled => ReconciliationMethod != eLineReconciliationMethod.NEW;

    public bool IsBillingNotEmpty => this.BillingInvoiceLineItems.Count > 0;

    public bool IsBillingGrouped => this.BillingInvoiceLineItems.Count > 1;

    public string BillingInvoiceNumbers
    {
        get
        {
            return string.Join(", ", this.BillingInvoiceLineItems.Select(x => x.InvoiceNo));
        }
    }

    public string TaldazaPeriods
    {
        get
        {
            return string.Join(", ", this.TaldazaInvoiceLineItems.Select(x=>$"{FormatHelper.FormatDate(x.PeriodStart)}-{FormatHelper.FormatDate(x.PeriodEnd)}"));
        }
    }

    public string BillingPeriods
    {
        get
        {
            return string.Join(", ", this.BillingInvoiceLineItems.Select(x => $"{FormatHelper.FormatDate(x.FromDate)}-{FormatHelper.FormatDate(x.ToDate)}"));
        }
    }

    public string TaldazaInvoiceLineNumbers
    {
        get
        {
            return string.Join(", ", this.TaldazaInvoiceLineItems.Select(x => x.LineIdentifier));
        }
    }

    public string BillingInvoiceLineNumbers
    {
        get
        {
            return string.Join(", ", this.BillingInvoiceLineItems.Select(x => x.Line.ToString()));
        }
    }

    public decimal BillingQuantity
    {
        get
        {
            if(!IsBillingNotEmpty)
                return 0m;

            return GetBillingTotalQuantity(this.BillingInvoiceLineItems);
        }
    }

    public decimal BillingTotal
    {
        get
        {
            if (!IsBillingNotEmpty)
                return 0m;
            return this.BillingInvoiceLineItems.Sum(x => x.Total);
        }
    }

    /// <summary>
    /// Rate, tariff code and item code come from the first billing line only, not from the whole
    /// group.
    /// </summary>
    public decimal BillingRate
    {
        get
        {
            if (!IsBillingNotEmpty)
                return 0m;
            return this.BillingInvoiceLineItems.First().Rate;
        }
    }

    public string BillingTariffCode
    {
        get
        {
            if (!IsBillingNotEmpty)
                return "";
            return this.BillingInvoiceLineItems.First().TariffCode;
        }
    }

    public string BillingItemCode
    {
        get
        {
            if (!IsBillingNotEmpty)
                return "";
            return this.BillingInvoiceLineItems.First().ItemCode;
        }
    }

    public string? TaldazaDescription
    {
        get
        {
            return this.TaldazaInvoiceLineItems?.First().Description;
        }
    }
    public string? TaldazaUom
    {
        get
        {
            return this.TaldazaInvoiceLineItems?.First().Uom;
        }
    }

    public decimal TaldazaQuantity
    {
        get
        {
            return GetTaldazaTotalQuantity(this.TaldazaInvoiceLineItems);
        }
    }

    public decimal TaldazaRate
    {
        get
        {
            return this.TaldazaInvoiceLineItems.First().Rate;
        }
    }

    public decimal TaldazaTotal
    {
        get
        {
            return this.TaldazaInvoiceLineItems.Sum(x => x.AmountExclGst);
        }
    }

    public string TaldazaTariffCode
    {
        get
        {
            return this.TaldazaInvoiceLineItems.First().TariffCode ??"";
        }
    }

    public string TaldazaItemCode
    {
        get
        {
            return this.TaldazaInvoiceLineItems.First().Description ?? "";
        }
    }

    /// <summary>
    /// Taldaza minus billing: 100 against 90 gives 10; with no billing lines BillingQuantity is 0,
    /// so the difference is the full Taldaza quantity.
    /// </summary>
    public decimal DiffQuantity
    {
        get
        {
            return TaldazaQuantity - BillingQuantity;
        }
    }

    public decimal DiffTotal
    {
        get
        {
            return TaldazaTotal - BillingTotal;
        }
    }

    /// <summary>
    /// If any line's unit is KVA or KW in any case, the largest quantity is used instead of the
    /// sum: 50 and 60 kVA give 60, while 50 and 60 kWh give 110. A null unit matches neither.
    /// </summary>
    private decimal GetBillingTotalQuantity(List<InvoiceLineItemDto> items)
    {
        if (items.Any(x => x.QuantityUnit?.ToUpper() == "KVA" || x.QuantityUnit?.ToUpper() == "KW"))
        {
            return items.Max(x => x.QuantityPrecise);
        }
        return items.Sum(x => x.QuantityPrecise);
    }
    /// <summary>
    /// Applies the same KVA/KW maximum-or-sum rule to Taldaza lines, reading Uom instead of
    /// QuantityUnit.
    /// </summary>
    private decimal GetTaldazaTotalQuantity(List<TaldazaInvoiceLineItemDto> items)
    {
        if (items.Any(x => x.Uom.ToUpper() == "KVA") || items.Any(x => x.Uom.ToUpper() == "KW"))
        {
            return items.Max(x => x.Quantity);
        }
        return items.Sum(x => x.Quantity);
    }
}
