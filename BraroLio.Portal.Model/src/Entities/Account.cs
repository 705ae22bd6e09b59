/*
 * An account record with its site and billing address fields, balances and invoice figures, and
 * links to related entities. GetFullAddress joins address parts into one line. The two NotMapped
 * properties call it, one with the site fields and one with the billing fields. The ParentAccount
 * and ChildAccounts navigations let accounts form a hierarchy. The collection properties start as
 * empty lists, so code can add to them on a new instance without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace BraroLio.Portal.Model.Entities;

public class Account
{
    public Account()
    {
    }

    /// <summary>
    /// Builds one line from up to seven parts and reads no instance state. It makes a street part
    /// from the addressee and the three address lines, joined by ", ". It makes a locality part
    /// from suburb, state and postcode, joined by spaces. It then joins the two parts with ", ".
    /// For example, ("A", null, "", "S", "T", "P") gives "A, S T P". If every argument is null or
    /// empty, the result is an empty string.
    /// </summary>
    public string GetFullAddress(string? address, string? address2, string? address3, string? subUrb, string? state,
        string? postCode, string? billingAddressee = null)
    {
        // The billing addressee goes first, ahead of the street lines. Only null or empty parts
        // are dropped, so a part made only of spaces stays in and still gets a separator.
        var streetAddressComponents = new[] { billingAddressee, address, address2, address3 }
            .Where(x => !string.IsNullOrEmpty(x));

        var streetAddress = string.Join(", ", streetAddressComponents.ToArray());

        var zipCodeComponents = new[] { subUrb, state, postCode }.Where(x => !string.IsNullOrEmpty(x));

        var zipCode = string.Join(" ", zipCodeComponents.ToArray());

        // Filtering here stops a stray ", " when either half is empty. For example, with only a
        // postcode "P" the result is just "P".
        var fullAddress = new[] { streetAddress, zipCode }.Where(x => !string.IsNullOrEmpty(x));

        return string.Join(", ", fullAddress);
    }

    public const string TableName = "Accounts";

    public int AccountId { get; set; }
    public int OrgId { get; set; }
    public string? AccountNumber { get; set; }
    public string? AccountName { get; set; }
    public string? SiteAddressLine { get; set; }
    public string? SiteAddressLine2 { get; set; }
    public string? SiteAddressLine3 { get; set; }
    public string? SiteAddressState { get; set; }
    public string? SiteAddressPostCode { get; set; }
    public string? SiteAddressSuburb { get; set; }
    public string? SiteCode { get; set; }
    public decimal? ContractedConsumption { get; set; }
    public decimal? PreviousInvoiceAmount { get; set; }
    public decimal? LastInvoiceAmount { get; set; }
    public DateTime? LastInvoiceDate { get; set; }
    public decimal? AccountBalance { get; set; }
    public DateTime? DueDate { get; set; }
    public decimal? AccountBalanceOverDue { get; set; }
    public int? ParentAccountId { get; set; }
    public int? ExternalIntKeyReference { get; set; }
    public int? ExternalIntParentKeyReference { get; set; }
    public int CustomerId { get; set; }
    public string? Path { get; set; }
    public string? SiteAddressCountry { get; set; }
    public string? SiteNickName { get; set; }
    public string? AbnAcn { get; set; }
    public string? BusinessName { get; set; }
    public string? BillingAddressee { get; set; }
    public string? BillingAddressLine { get; set; }
    public string? BillingAddressLine2 { get; set; }
    public string? BillingAddressLine3 { get; set; }
    public string? BillingSuburbOrPlaceOrLocality { get; set; }
    public string? BillingStateOrTerritory { get; set; }
    public string? BillingPostcode { get; set; }
    public string? BillingCountry { get; set; }

    /// <summary>
    /// NotMapped keeps this out of the database mapping. The value is recomputed from the site
    /// fields on every read and passes no addressee.
    /// </summary>
    [NotMapped]
    public string? SingleLineAddress =>
        GetFullAddress(SiteAddressLine, SiteAddressLine2, SiteAddressLine3,
            SiteAddressSuburb, SiteAddressState, SiteAddressPostCode);

    /// <summary>
    /// The billing line adds BillingAddressee as the first street part, which the site line never
    /// includes.
    /// </summary>
    [NotMapped]
    public string? BillingSingleLineAddress => GetFullAddress(BillingAddressLine, BillingAddressLine2,
        BillingAddressLine3, BillingSuburbOrPlaceOrLocality, BillingStateOrTerritory, BillingPostcode, BillingAddressee);

    public bool Active { get; set; }
    public string AccountStatus { get; set; } = string.Empty;

    public DateTime ActualStartDate { get; set; }
    public DateTime ActualEndDate { get; set; }
    public virtual Customer Customer { get; set; }
    /// <summary>
    /// Two collections of the same mapping type: one for mappings where this account is the parent
    /// (AccountId), one for mappings where it is the child (ChildAccountId).
    /// </summary>
    public virtual ICollection<AccountChildConnectionMapping> AccountChildConnectionMappingAccounts { get; set; } = new List<AccountChildConnectionMapping>();
    public virtual ICollection<AccountChildConnectionMapping> AccountChildConnectionMappingChildAccounts { get; set; } = new List<AccountChildConnectionMapping>();
    public virtual ICollection<AccountMeterDataMetric> AccountMeterDataMetrics { get; set; } = new List<AccountMeterDataMetric>();
    public virtual ICollection<Allocation> Allocations { get; set; } = new List<Allocation>();
    public virtual ICollection<BankTransaction> BankTransactions { get; set; } = new List<BankTransaction>();
    public virtual ICollection<FileLink> FileLinks { get; set; } = new List<FileLink>();
    public virtual ICollection<FileRequestDownload> FileRequestDownloads { get; set; } = new List<FileRequestDownload>();
    public virtual ICollection<Account> ChildAccounts { get; set; } = new List<Account>();
    public virtual ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();
    public virtual ICollection<LabelLink> LabelLinks { get; set; } = new List<LabelLink>();
    public virtual ICollection<MetricInvoiceChargeBreakDown> MetricInvoiceChargeBreakDowns { get; set; } = new List<MetricInvoiceChargeBreakDown>();
    public virtual ICollection<MetricInvoiceSummary> MetricInvoiceSummaries { get; set; } = new List<MetricInvoiceSummary>();
    public virtual ICollection<NoteLink> NoteLinks { get; set; } = new List<NoteLink>();
    public virtual Org Org { get; set; }
    public virtual ICollection<Payment> Payments { get; set; } = new List<Payment>();
    public virtual ICollection<Statement> Statements { get; set; } = new List<Statement>();
    public virtual ICollection<UserAccount> UserAccounts { get; set; } = new List<UserAccount>();
    public virtual ICollection<ContactLink> ContactLinks { get; set; } = new List<ContactLink>();
    public virtual Account? ParentAccount { get; set; }
    public virtual ICollection<AccountDocument> Documents { get; set; } = new List<AccountDocument>();
}
