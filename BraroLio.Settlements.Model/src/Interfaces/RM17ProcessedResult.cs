/*
 * Holds the result of comparing an NMI's AEMO total with its billing total for one case, and turns
 * it into a one-line summary. ToString picks one of three messages from RecordFound and
 * WithInTolerance, and Outcome returns that same text.
 */
using System;

namespace BraroLio.Settlements.Model.Interfaces;

public class RM17ProcessedResult
{
    public string Nmi { get; set; } = string.Empty;
    public int CaseId { get; set; }
    public bool RecordFound { get; set; }
    public decimal AemoTotal { get; set; }
    public decimal BillingTotal { get; set; }
    public bool WithInTolerance { get; set; }
    public bool RM17Required { get; set; }
    public DateTime? Rm17Issued { get; set; }
    public string? Rm17TransactionId { get; set; }
    public DateTime? Rm17Processed { get; set; }

    /// <summary>
    /// WithInTolerance is only checked when RecordFound is true, so a missing record always gives
    /// the not-found text. Diff is AemoTotal minus BillingTotal: 1250.4 and 1200 give "Aemo:1,250.4
    /// Billing:1,200.0 Diff:50.4".
    /// </summary>
    public override string ToString()
    {
        if (RecordFound && WithInTolerance)
        {
            return $"NMI:{Nmi} Case:{CaseId}  Aemo:{AemoTotal:#,##0.0} Billing:{BillingTotal:#,##0.0} Diff:{AemoTotal-BillingTotal:#,##0.0} - Within tolerance";
        }
        if (RecordFound)
        {
            return $"NMI:{Nmi} Case:{CaseId}  Aemo:{AemoTotal:#,##0.0} Billing:{BillingTotal:#,##0.0} Diff:{AemoTotal - BillingTotal:#,##0.0} - outside tolerance";
        }
        return $"NMI:{Nmi} Case:{CaseId} ** not found **";
    }

    public string Outcome
    {
        get { return this.ToString(); }
    }
}
