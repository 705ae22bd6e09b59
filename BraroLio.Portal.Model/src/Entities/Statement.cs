using System;
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Entities;

public partial class Statement
{
    public int StatementId { get; set; }

    public int? ExternalStatementId { get; set; }
    public Guid? ExternalRef { get; set; } // To support multiple sources for the external Id.

    public int AccountId { get; set; }

    public string? StatementNumber { get; set; }

    public int OrgId { get; set; }

    public decimal TotalAmount { get; set; }

    public decimal TotalTax { get; set; }

    public decimal? SubTotal { get; set; }

    /// <summary>
    /// The sum of the unallocated credit for any voided invoices on this statement. 
    /// Zero unless the statement has invoices that were created before a void and then not re-invoiced (before the invoice was voided).
    /// </summary>
    public decimal VoidedInvoiceCredits { get; set; }

    public DateTime TransactionDateUtc { get; set; }

    public DateTime IssueDate { get; set; }

    /// <summary>
    /// Null means the statement has no due date.
    /// </summary>
    public DateTime? DueDate { get; set; }

    public FinancialStatuses StatementStatus { get; set; }

    public virtual Account Account { get; set; } = null!;

    public virtual ICollection<FileLink> FileLinks { get; set; } = new List<FileLink>();


    public virtual ICollection<LabelLink> LabelLinks { get; set; } = new List<LabelLink>();

    public virtual ICollection<NoteLink> NoteLinks { get; set; } = new List<NoteLink>();

    public virtual Org Org { get; set; } = null!;

    /// <summary>
    /// A List rather than an ICollection, so items keep their index order in memory.
    /// </summary>
    public virtual List<StatementItem> StatementItems { get; set; } = new List<StatementItem>();
}
public partial class StatementItem
{
    public int StatementItemId { get; set; }
    public int StatementId { get; set; }
    public int InvoiceId { get; set; }
    public string? InvoiceNumber { get; set; }
    public decimal TotalAmt { get; set; }
    public decimal TotalTax { get; set; }
    public DateOnly PeriodFrom { get; set; }
    public DateOnly PeriodTo { get; set; }
    public string? SupplyAddress { get; set; }
    public string? SiteRef { get; set; }
    public bool Voided { get; set; }

    /// <summary>
    /// This flag indicates that the statement had a true value in ShowPreviousStatement for this updated invoice on the statement
    /// </summary>
    public bool PrevStatement { get; set; }
    public virtual Invoice Invoice { get; set; } = null!;
    public virtual Statement Statement { get; set; } = null!;

    /// <summary>
    /// Compares every field except the keys and navigations, so two items on different statements
    /// can match.
    /// </summary>
    public bool IsEqual(StatementItem newStatement)
    {
        return
            (InvoiceId == newStatement.InvoiceId) &&
            (InvoiceNumber == newStatement.InvoiceNumber) &&
            (TotalAmt == newStatement.TotalAmt) &&
            (TotalTax == newStatement.TotalTax) &&
            (PeriodFrom == newStatement.PeriodFrom) &&
            (PeriodTo == newStatement.PeriodTo) &&
            (SupplyAddress == newStatement.SupplyAddress) &&
            (SiteRef == newStatement.SiteRef) &&
            (Voided == newStatement.Voided) &&
            (PrevStatement == newStatement.PrevStatement);
    }
}
