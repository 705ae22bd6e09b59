/*
 * Two line item shapes in which every field is a string, so dates, amounts, quantities and step
 * numbers stay as text until something converts them. The second shape is narrower: it adds
 * MeterSerialNumber and TariffCategory and leaves out fields such as OverdueInvoiceDate,
 * CompletionCode and the service order references.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;

/// <summary>
/// Holds text where InvoiceLineItemCreateDto holds typed ids: RecordType, TouClass,
/// TariffComponent, ChargeType and Uom sit against RecordTypeId, TouClassId, TariffComponentId,
/// ChargeTypeId and UomId. InvoiceNumber, Nmi and Checksum have no counterpart in that create DTO.
/// </summary>
public class TaldazaInvoiceLineItemDtoProfileDto
{
    public string RecordType { get; set; }
    public string InvoiceNumber {  get; set; }
    public string LineIdentifier { get; set; }
    public string? OldInvoiceNumber { get; set; }
    public string? OverdueInvoiceNumber { get; set; }
    public string? OldInvoiceLineIdentifier { get; set; }
    public string? OverdueInvoiceDate { get; set; }
    public string? TransactionDate { get; set; }
    public string? AdjustmentIndicator { get; set; }
    public string? AdjustmentReason { get; set; }
    public string Nmi {  get; set; }
    public string Checksum { get; set; }
    
    public string? NetworkServiceOrderRef { get; set; }
    public string? RetailerServiceOrderRef { get; set; }
    public string? CompletionCode { get; set; }
    public string? AfterHoursInd { get; set; }
    public string? NetworkRateCode { get; set; }
    public string? TariffCode { get; set; }
    public string? StepNumber { get; set; }
    
    
    public string? TouClass { get; set; }
    public string? TariffComponent { get; set; }
    public string? ChargeDate { get; set; }
    public string? PeriodStart { get; set; }
    public string? PeriodEnd { get; set; }
    public string? ChargeType { get; set; }
    public string? ReadType { get; set; }
    public string Description { get; set; }
    public string PrincipalAmount { get; set; }
    public string Quantity { get; set; }
    public string Uom { get; set; }
    public string Rate { get; set; }
    public string AmountExclGst { get; set; }
    public string GstAmount { get; set; }
    public string AmountInclGst { get; set; }
    public string? GstIndicator { get; set; }
    public string? DisputeStatus { get; set; }
}

/// <summary>
/// Here MeterSerialNumber, TariffCode, ReadType and the period fields are declared non-nullable,
/// unlike in the shape above. OverdueInvoiceNumber is kept, but OverdueInvoiceDate is absent.
/// </summary>
public class TaldazaMdpInvoiceLineItemDtoProfileDto
{
    public string RecordType { get; set; }
    public string InvoiceNumber { get; set; }
    public string LineIdentifier { get; set; }
    public string? OldInvoiceNumber { get; set; }
    public string? OverdueInvoiceNumber { get; set; }
    public string? OldInvoiceLineIdentifier { get; set; }
    public string? TransactionDate { get; set; }
    public string? AdjustmentIndicator { get; set; }
    public string Nmi { get; set; }
    public string Checksum { get; set; }
    public string MeterSerialNumber { get; set; }
    public string TariffCode { get; set; }
    public string TariffCategory { get; set; }
    public string ReadType { get; set; }
    public string Description { get; set; }
    public string PeriodStart { get; set; }
    public string PeriodEnd { get; set; }
    public string Quantity { get; set; }
    public string Uom { get; set; }
    public string Rate { get; set; }
    public string AmountExclGst { get; set; }
    public string GstAmount { get; set; }
    public string? GstIndicator { get; set; }
}
