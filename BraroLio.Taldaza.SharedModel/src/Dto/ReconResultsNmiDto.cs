/*
 * Holds one NMI's reconciliation summary: billed and TALDAZA figures for quantity, total, energy,
 * demand and other charges. Each figure has a difference that is computed again on every read
 * rather than stored. The raw line items from both sides travel with the summary but are left out
 * of JSON output.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using BraroLio.Taldaza.SharedModel.Models;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class ReconResultsNmiDto
{

    public string Nmi { get; set; } = string.Empty;

    /// <summary>
    /// An NMI can span several TALDAZA invoices, hence a list.
    /// </summary>
    public List<string> TaldazaInvoiceNumbers { get; set; } = [];
    public decimal BilledQuantity { get; set; }
    public decimal TaldazaQuantity { get; set; }
    /// <summary>
    /// Differences are absolute, so direction is lost: billed 120 against TALDAZA 100 and the reverse
    /// both give 20.
    /// </summary>
    public decimal DiffQuantity => Math.Abs(TaldazaQuantity - BilledQuantity);
    public decimal BilledTotal { get; set; }
    public decimal TaldazaTotal { get; set; }
    /// <summary>
    /// Totals, energy, demand and other use the same absolute rule: a billed 50.25 against TALDAZA
    /// 48.00 gives 2.25 whichever side is larger.
    /// </summary>
    public decimal DiffTotal => Math.Abs(TaldazaTotal - BilledTotal);
    public decimal BilledEnergy { get; set; }
    public decimal TaldazaEnergy { get; set; }
    public decimal DiffEnergy => Math.Abs(TaldazaEnergy - BilledEnergy);
    public decimal BilledDemand { get; set; }
    public decimal TaldazaDemand { get; set; }
    public decimal DiffDemand => Math.Abs(TaldazaDemand - BilledDemand);
    public decimal BilledOther { get; set; }
    public decimal TaldazaOther { get; set; }
    public decimal DiffOther => Math.Abs(TaldazaOther - BilledOther);
    /// <summary>
    /// Both line item lists are excluded from serialisation, so JSON clients see only the
    /// aggregated figures and their differences.
    /// </summary>
    [JsonIgnore]
    public List<TaldazaInvoiceLineItemDto> TaldazaLineItems { get; set; } = [];
    [JsonIgnore]
    public List<InvoiceLineItemDto> BillingLineItems { get; set; } = [];
}
