/*
 * Holds one account's details for display: its identity and parent link, site and supply data,
 * primary contact fields, billing address, labels, balance and last payment. It has no behaviour,
 * and every property is settable, so callers fill it and read it back as needed.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.ViewModel.Account;

public class AccountDetailViewModel
{
    public int? AccountId { get; set; }
    public string AccountNumber { get; set; }
    public string AccountName { get; set; }
    public string AccountType { get; set; }
    public string AccountStatus { get; set; }
    /// <summary>
    /// Null when no parent id is set; ParentAccountNumber is a separate string and nothing here
    /// keeps the two in step.
    /// </summary>
    public int? ParentAccountId { get; set; }
    public string ParentAccountNumber { get; set; }
    public string NickName { get; set; }
    public string SiteCode { get; set; }
    public string SupplyAddress { get; set; }
    public string BillingAddressee { get; set; }
    public string AccessDetails { get; set; }
    public string Hazards { get; set; }
    public string BusinessName { get; set; } = string.Empty;
    public string AbnAcn { get; set; } = string.Empty;
    public string ContactType { get; set; }
    public string PrimaryContactName { get; set; }
    public string PhoneNumber { get; set; }
    public string Mobile { get; set; }
    public string PrimaryContactEmail { get; set; }
    public string ContactAddress { get; set; }
    public bool? CdnContact { get; set; }
    public string PreferredContactMethod { get; set; }
    /// <summary>
    /// These dates are not nullable, so an unset start or end date reads as DateTime.MinValue
    /// rather than null.
    /// </summary>
    public DateTime ActualStartDate { get; set; }
    public DateTime ActualEndDate { get; set; }

    /// <summary>
    /// These defaults let a new instance be read without null checks, unlike the earlier strings,
    /// which start null.
    /// </summary>
    public string CustomerCode { get; set; } = string.Empty;
    public AddressDataDto BillingAddressDetail { get; set; } = new();
    public string SingleLineBillingAddress { get; set; } = string.Empty;
    public string Path { get; set; } = string.Empty;
    public List<LabelItemDto> Labels { get; set; } = new();

    /// <summary>
    /// The balance reads zero when unset, while the last payment date and amount stay null.
    /// </summary>
    public decimal AccountBalance { get; set; }
    public DateTime? LastPaymentDate { get; set; }
    public decimal? LastPaymentAmount { get; set; }
    public List<ContactDataDto> Contacts { get; set; } = new();
}
