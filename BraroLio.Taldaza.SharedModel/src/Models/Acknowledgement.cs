/*
 * Records one acknowledgement against a transaction reference within an organisation, with
 * enum-typed transaction type, upload source and status, and timestamps for receipt and sending.
 * Dispute notification, invoice and outstanding invoice file records point to it through their
 * acknowledgement ids. Each of those collections starts as an empty list, so callers can add to it
 * without a null check.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class Acknowledgement
{
    public int AcknowledgementId { get; set; }
    public string? Code { get; set; }
    public string? Reason { get; set; }
    public eTaldazaTransactionType TransactionTypeId { get; set; }
    public string? TransactionReference { get; set; }
    /// <summary>
    /// Nullable, so the Distributor navigation below can be null when no distributor is linked.
    /// </summary>
    public int? DistributorId { get; set; }
    public eTaldazaFileUploadSource FileSourceId { get; set; }
    public eTaldazaAckStatus AckStatusId { get; set; }
    public DateTime? ReceivedAtUtc { get; set; }
    public DateTime? SentAtUtc { get; set; }
    public string? Direction { get; set; }
    public int OrgId { get; set; }

    public virtual Distributor? Distributor { get; set; }
    public virtual ICollection<DisputeNotificationFile> DisputeNotificationFiles { get; set; } = new List<DisputeNotificationFile>();
    public virtual ICollection<InvoiceFile> InvoiceFiles { get; set; } = new List<InvoiceFile>();
    public virtual ICollection<OutstandingInvoiceFile> OutstandingInvoiceFiles { get; set; } = new List<OutstandingInvoiceFile>();
}
