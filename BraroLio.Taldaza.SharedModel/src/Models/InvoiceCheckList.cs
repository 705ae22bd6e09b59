/*
 * Records one check run against an invoice summary. Checks are ordered by a decimal SortOrder and
 * carry start and end times, category and status enums, and flags for whether the check raised a
 * dispute or only warns. Reconciliation results are linked to the check through its collection,
 * which starts empty.
 */
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Models;

public class InvoiceCheckList
{
    public int CheckListId { get; set; }
    public int InvoiceSummaryId { get; set; }
    public decimal SortOrder { get; set; }
    public bool IsDisputeRaised { get; set; }
    public string? Code { get; set; }
    public string? Name { get; set; }
    public bool IsWarningOnly { get; set; }
    public string? Notes { get; set; }
    /// <summary>
    /// Both times are null until they are set, so a check with no times has no recorded start or
    /// end.
    /// </summary>
    public DateTime? StartedAtUtc { get; set; }
    public DateTime? EndedAtUtc { get; set; }
    public eInvoiceCheckListItemCategory CategoryId { get; set; }
    public eInvoiceCheckListItemStatus CheckStatusId { get; set; }

    public virtual InvoiceSummary InvoiceSummary { get; set; } = null!;
    public virtual ICollection<ReconciliationResult> ReconciliationResults { get; set; } = new List<ReconciliationResult>();
}
