/*
 * Holds the fields for a new invoice line and copies them into an InvoiceLineItem model through an
 * explicit conversion. Values arrive already typed as DateOnly, decimal and enums. The conversion
 * copies them across and turns the two enum fields into the integers the model stores. Nothing is
 * validated or recalculated, so AmountExclGst, GstAmount and AmountInclGst reach the model exactly
 * as they are set here.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class InvoiceLineItemCreateDto
{
    public int InvoiceLineId { get; set; }
    public int InvoiceId { get; set; }

    public string LineIdentifier { get; set; }
    public int RecordTypeId { get; set; }
    public string? OldInvoiceNumber { get; set; }
    public string? OldInvoiceLineIdentifier { get; set; }
    public string? OverdueInvoiceNumber { get; set; }
    public DateOnly? OverdueInvoiceDate { get; set; }
    public DateOnly? TransactionDate { get; set; }
    public string? AdjustmentIndicator { get; set; }
    public string? AdjustmentReason { get; set; }
    public string? MeterSerialNumber { get; set; }
    public string? NetworkServiceOrderRef { get; set; }
    public string? RetailerServiceOrderRef { get; set; }
    /// <summary>
    /// Nullable enum: the conversion turns null into a null integer and any other value into its
    /// underlying integer.
    /// </summary>
    public eTaldazaRecordCompletionCode? CompletionCode { get; set; }
    /// <summary>
    /// Not nullable, so the conversion always writes an integer, which is 0 when the property is
    /// left unset.
    /// </summary>
    public eAfterHourIndicator AfterHoursInd { get; set; }
    public string? NetworkRateCode { get; set; }
    public string? TariffCode { get; set; }
    public int? StepNumber { get; set; }
    public int? TouClassId { get; set; }
    public int? TariffComponentId { get; set; }
    public DateOnly? ChargeDate { get; set; }
    public DateOnly? PeriodStart { get; set; }
    public DateOnly? PeriodEnd { get; set; }
    public int? ChargeTypeId { get; set; }
    public string? ReadType { get; set; }
    public string? Description { get; set; }
    public decimal PrincipalAmount { get; set; }
    public decimal Quantity { get; set; }
    public int UomId { get; set; }
    public decimal Rate { get; set; }
    public decimal AmountExclGst { get; set; }
    public decimal GstAmount { get; set; }
    public decimal AmountInclGst { get; set; }
    public string? GstIndicator { get; set; }
    public int? DisputeStatus { get; set; }

    /// <summary>
    /// Explicit, so callers must write (InvoiceLineItem)dto. Each call builds a new model.
    /// InvoiceLineId and DisputeStatus are not assigned, so the model keeps its own initial values
    /// for those two.
    /// </summary>
    public static explicit operator InvoiceLineItem(InvoiceLineItemCreateDto dto)
    {
        // The CompletionCode check is needed because casting a null nullable enum straight to int
        // throws. A null CompletionCode therefore stays null instead.
        var x =  new InvoiceLineItem
        {
            InvoiceId = dto.InvoiceId,
            LineIdentifier = dto.LineIdentifier,
            RecordTypeId = dto.RecordTypeId,
            OldInvoiceNumber = dto.OldInvoiceNumber,
            OldInvoiceLineIdentifier = dto.OldInvoiceLineIdentifier,
            OverdueInvoiceNumber = dto.OverdueInvoiceNumber,
            OverdueInvoiceDate = dto.OverdueInvoiceDate,
            TransactionDate = dto.TransactionDate,
            AdjustmentIndicator = dto.AdjustmentIndicator,
            AdjustmentReason = dto.AdjustmentReason,
            NetworkServiceOrderRef = dto.NetworkServiceOrderRef,
            RetailerServiceOrderRef = dto.RetailerServiceOrderRef,
            CompletionCode = dto.CompletionCode != null ? (int) dto.CompletionCode : null,
            AfterHoursInd = (int)dto.AfterHoursInd,
            NetworkRateCode = dto.NetworkRateCode,
            TariffCode = dto.TariffCode,
            StepNumber = dto.StepNumber,
            TouClassId = dto.TouClassId,
            MeterSerialNumber = dto.MeterSerialNumber,
            TariffComponentId = dto.TariffComponentId,
            ChargeDate = dto.ChargeDate,
            PeriodStart = dto.PeriodStart,
            PeriodEnd = dto.PeriodEnd,
            ChargeTypeId = dto.ChargeTypeId,
            ReadType = dto.ReadType,
            Description = dto.Description,
            PrincipalAmount = dto.PrincipalAmount,
            Quantity = dto.Quantity,
            UomId = dto.UomId,
            Rate = dto.Rate,
            AmountExclGst = dto.AmountExclGst,
            GstAmount = dto.GstAmount,
            AmountInclGst = dto.AmountInclGst,
            GstIndicator = dto.GstIndicator
        };
        return x;
    }
}
