/*
 * Holds one parsed line of a Taldaza network invoice file, with invoice and transaction
 * references, dates, charge codes, tariff and component, quantity, rate, ex-GST amount and GST.
 */
namespace BraroLio.Settlements.Model.ViewModels;

/// <summary>
/// Note default members not set in SQL, they are here so CSVReaderTests pass
/// </summary>
public class MarketTaldazaInvoiceLine
{
    public long FileId { get; set; }
    public int LineNum { get; set; }
    public string TaldazaFile { get; set; } = string.Empty;
    public int RecType { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    /// <summary>
    /// Strings without an initialiser, such as this one, stay null when unset, unlike those
    /// defaulted to empty.
    /// </summary>
    public string OldInvoiceNumber { get; set; }
    public string TransactionId { get; set; } = string.Empty;
    public string OldTransactionId { get; set; }
    public DateTime IssuedDate { get; set; }
    public DateTime DueDate { get; set; }
    public string TaldazaNetwork { get; set; } = string.Empty;
    /// <summary>
    /// Nullable chars leave an absent one-letter code as null, while AdjIndicator and GstIndicator
    /// are plain chars that default to the '\0' character.
    /// </summary>
    public char? ChargeTypeCode { get; set; }
    public string NMI { get; set; } = string.Empty;
    public DateTime TranDate { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StepNumber { get; set; }
    public char? ReadType { get; set; }
    public char? AfterHoursInd { get; set; }
    public char AdjIndicator { get; set; }
    public string AdjustmentReason { get; set; }
    public char? CompletionCode { get; set; }
    public string OverdueInvoiceNo { get; set; }
    /// <summary>
    /// OverdueDate and PrincipalAmount are nullable, so a missing value stays null rather than
    /// becoming a zero date or amount.
    /// </summary>
    public DateTime? OverdueDate { get; set; }
    public decimal? PrincipalAmount { get; set; }
    public string NetworkTariffCode { get; set; } = string.Empty;
    public string NetworkComponentCode { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public decimal Rate { get; set; }
    /// <summary>
    /// AmountEx and Gst are held apart; no total, and no Quantity times Rate, is computed here.
    /// </summary>
    public decimal AmountEx { get; set; }
    public decimal Gst { get; set; }
    public char GstIndicator { get; set; }
    public string NetworkServiceOrder { get; set; }
    public string RetailServiceOrder { get; set; }
    public string LineDescription { get; set; } = string.Empty;
    public string ServiceCode { get; set; }
    public DateTime? ServiceDate { get; set; }
    public string UOM { get; set; } = string.Empty;
    public int? GeneralFileId { get; set; }
}
