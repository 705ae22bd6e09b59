/*
 * Flat data record for one line of an invoice file. It carries the source file and line position,
 * invoice and transaction identifiers with their earlier counterparts, the billed period and
 * network tariff details for an NMI, and the quantity, rate, amount and GST values.
 */
namespace BraroLio.Settlements.Model.Taldaza;

public class InvoiceLine
{
    public long FileId { get; set; }
    public string TALDAZAFile { get; set; } = string.Empty;
    public int LineNum { get; set; }
    public int RecType { get; set; }
    public string InvoiceNumber { get; set; } = string.Empty;
    public DateTime IssuedDate { get; set; }
    public DateTime DueDate { get; set; }
    public string TransactionId { get; set; } = string.Empty;
    /// <summary>
    /// This and the other single-character fields (ReadType, AfterHoursInd, AdjIndicator,
    /// CompletionCode, GstIndicator) hold '\0' until assigned. The string fields start as empty
    /// strings instead, so they are never null unless set to null.
    /// </summary>
    public char ChargeTypeCode { get; set; }
    public DateTime TranDate { get; set; }
    public string OldInvoiceNumber { get; set; } = string.Empty;
    public string OldTransactionId { get; set; } = string.Empty;
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string TaldazaNetwork { get; set; } = string.Empty;
    public string NMI { get; set; } = string.Empty;
    public string NetworkTariffCode { get; set; } = string.Empty;
    public string NetworkComponentCode { get; set; } = string.Empty;
    public int StepNumber { get; set; }
    public char ReadType { get; set; }
    public char AfterHoursInd { get; set; }
    public char AdjIndicator { get; set; }
    public string AdjustmentReason { get; set; } = string.Empty;
    public char CompletionCode { get; set; }
    /// <summary>
    /// OverdueDate and ServiceDate are the only nullable dates. Every other DateTime field reads as
    /// DateTime.MinValue when it is never set.
    /// </summary>
    public DateTime? OverdueDate { get; set; }
    public string OverdueInvoiceNo { get; set; } = string.Empty;
    public decimal PrincipalAmount { get; set; }
    public string LineDescription { get; set; } = string.Empty;
    public decimal Quantity { get; set; }
    public string UOM { get; set; } = string.Empty;
    public decimal Rate { get; set; }
    public decimal AmountEx { get; set; }
    public decimal Gst { get; set; }
    public char GstIndicator { get; set; }
    public string NetworkServiceOrder { get; set; } = string.Empty;
    public string RetailServiceOrder { get; set; } = string.Empty;
    public string ServiceCode { get; set; } = string.Empty;
    public DateTime? ServiceDate { get; set; }
    public int GeneralFileId { get; set; }
}
