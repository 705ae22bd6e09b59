/*
 * One charge line of an invoice summary. It carries identifying references, tariff and meter
 * details, charge and service periods, a quantity, rate and amounts with GST split out, and
 * dispute and processing status. It is the parent of dispute details, reconciliation results and
 * remittance details, and it is tied to a required unit of measure through UomId.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceLineItem
{
    public int InvoiceLineId { get; set; }
    public int InvoiceId { get; set; }
    public string? LineIdentifier { get; set; }
    public int RecordTypeId { get; set; }
    /// <summary>
    /// Old and overdue invoice fields refer to earlier invoices and lines by number and identifier
    /// text, not by id.
    /// </summary>
    public string? OldInvoiceNumber { get; set; }
    public string? OldInvoiceLineIdentifier { get; set; }
    public string? OverdueInvoiceNumber { get; set; }
    public DateOnly? OverdueInvoiceDate { get; set; }
    public DateOnly? TransactionDate { get; set; }
    public string? AdjustmentIndicator { get; set; }
    public string? AdjustmentReason { get; set; }
    public string? NetworkServiceOrderRef { get; set; }
    public string? RetailerServiceOrderRef { get; set; }
    public string? MeterSerialNumber { get; set; }
    public int? CompletionCode { get; set; }
    public int? AfterHoursInd { get; set; }
    public string? NetworkRateCode { get; set; }
    public string? TariffCode { get; set; }
    /// <summary>
    /// Decimal here but an int in ProductMapping, so comparing the two needs a conversion.
    /// </summary>
    public decimal? StepNumber { get; set; }
    public int? TouClassId { get; set; }
    public int? TariffComponentId { get; set; }
    public DateOnly? ChargeDate { get; set; }
    public DateOnly? PeriodStart { get; set; }
    public DateOnly? PeriodEnd { get; set; }
    public int? ChargeTypeId { get; set; }
    public string? ReadType { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// The amount fields are not nullable, so they read as zero when unset; this type does not
    /// check that the amount including GST equals the amount excluding GST plus GST.
    /// </summary>
    public decimal PrincipalAmount { get; set; }
    public decimal Quantity { get; set; }
    /// <summary>
    /// Foreign key for the required Uom navigation below.
    /// </summary>
    public int UomId { get; set; }
    public decimal Rate { get; set; }
    public decimal AmountExclGst { get; set; }
    public decimal GstAmount { get; set; }
    public decimal AmountInclGst { get; set; }
    public string? GstIndicator { get; set; }
    /// <summary>
    /// Nullable; null means no dispute status has been set on this line.
    /// </summary>
    public eDisputeStatus? DisputeStatus { get; set; }
    public int OrgId { get; set; }
    /// <summary>
    /// Links to another line by id only, with no navigation property.
    /// </summary>
    public int? NewInvoiceLineId { get; set; }

    public eInvoiceLineItemStatus Status { get; set; }


    public virtual InvoiceSummary Invoice { get; set; } = null!;
    public virtual ICollection<DisputeDetail> DisputeDetails { get; set; } = new List<DisputeDetail>();

    public virtual ICollection<ReconciliationResult> ReconciliationResults { get; set; } = new List<ReconciliationResult>();
    public virtual ICollection<RemittanceDetail> RemittanceDetails { get; set; } = new List<RemittanceDetail>();
    public virtual UnitOfMeasure Uom { get; set; } = null!;
}
