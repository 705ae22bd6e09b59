/*
 * A distributor or other participant, typed by eTaldazaParticipantType, scoped to an organisation
 * and optionally to one jurisdiction. It is the parent of acknowledgements, dispute, invoice and
 * outstanding invoice files, reconciliation product mappings and remittance records. Every
 * collection starts as an empty list, so it can be added to without null checks.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class Distributor
{
    public int DistributorId { get; set; }
    public string? DistributorCode { get; set; }
    public string? Description { get; set; }
    /// <summary>
    /// Nullable, so a distributor can exist without a jurisdiction.
    /// </summary>
    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
    public eTaldazaParticipantType Type { get; set; }
    public int OrgId { get; set; }
    /// <summary>
    /// Nullable, so it has a third state besides true and false; any code that reads it must decide
    /// how to treat null.
    /// </summary>
    public bool? AllowOutboundTransaction { get; set; }
    /// <summary>
    /// Not nullable, so it is false unless set.
    /// </summary>
    public bool TransactionPreApprovalRequired { get; set; }
    public string? Name { get; set; }
    public string? Abn { get; set; }

    public virtual ICollection<Acknowledgement> Acknowledgements { get; set; } = new List<Acknowledgement>();
    public virtual ICollection<DisputeNotificationFile> DisputeNotificationFiles { get; set; } = new List<DisputeNotificationFile>();
    public virtual ICollection<InvoiceFile> InvoiceFiles { get; set; } = new List<InvoiceFile>();
    public virtual ICollection<OutstandingInvoiceFile> OutstandingInvoiceFiles { get; set; } = new List<OutstandingInvoiceFile>();
    public virtual ICollection<ReconciliationProductMapping> ReconciliationProductMappings { get; set; } = new List<ReconciliationProductMapping>();
    public virtual ICollection<RemittanceDetailSummary> RemittanceDetailSummaries { get; set; } = new List<RemittanceDetailSummary>();
    public virtual ICollection<RemittanceDetail> RemittanceDetails { get; set; } = new List<RemittanceDetail>();
    public virtual ICollection<RemittanceFile> RemittanceFiles { get; set; } = new List<RemittanceFile>();
}
