/*
 * Holds the transfer objects used to read, list, update and query accounts, plus their
 * FluentValidation validators. AccountDataDto is built from an account entity through its explicit
 * cast. AccountHierarchyDto nests children recursively, while AccountNodeDto and
 * ChildrenAccountDto are flat and carry a parent id or a child flag instead.
 * AccountUpdateDtoValidator checks the contact fields of an update, and its ValidateValue delegate
 * can run the rules for one named property at a time.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

using FluentValidation;

using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The explicit cast below fills Contacts but leaves Labels as an empty list, so labels must be
/// added separately after casting.
/// </summary>
public class AccountDataDto : ILabelDataDto
{
    public int AccountId { get; set; }
    public string SiteNickName { get; set; } = string.Empty;
    public string AccountNumber { get; set; } = string.Empty;
    public string AccountName { get; set; } = string.Empty;
    /// <summary>
    /// Has no initializer; the cast sets it to "Active" or "Inactive" from the entity's Active
    /// flag.
    /// </summary>
    public string AccountStatus { get; set; }

    public int? ParentAccountId { get; set; }

    /// <summary>
    /// The cast takes this from the ParentAccount navigation. If that navigation is null or not
    /// loaded, this becomes an empty string even when ParentAccountId has a value.
    /// </summary>
    public string ParentAccountNumber { get; set; }

    public string SiteCode { get; set; } = string.Empty;

    public DateTime ActualStartDate { get; set; }

    public DateTime ActualEndDate { get; set; }

    public decimal AccountBalance { get; set; }

    public DateTime? LastInvoiceDate { get; set; }

    public decimal? LastInvoiceAmount { get; set; }

    /// <summary>
    /// The cast fills this from the entity's SingleLineAddress, not from a site-named property.
    /// </summary>
    public string SiteSingleLineAddress { get; set; } = string.Empty;

    public string BillingSingleLineAddress { get; set; } = string.Empty;

    public string BillingAddressee { get; set; }

    public string BillingAddressLine { get; set; }

    public string BillingAddressLine2 { get; set; }

    public string BillingAddressLine3 { get; set; }

    public string BillingCountry { get; set; }

    public string BillingPostcode { get; set; }

    public string BillingStateOrTerritory { get; set; }

    public string BillingSuburbOrPlaceOrLocality { get; set; }

    public string SiteAddressLine { get; set; }

    public string SiteAddressLine2 { get; set; }

    public string SiteAddressLine3 { get; set; }

    public string SiteAddressPostCode { get; set; }

    public string SiteAddressState { get; set; }

    public string SiteAddressSuburb { get; set; }

    public string SiteAddressCountry { get; set; }

    public string BusinessName { get; set; } = string.Empty;

    public string AbnAcn { get; set; } = string.Empty;

    /// <summary>
    /// The cast gives an empty name and code when the account has no Customer.
    /// </summary>
    public string CustomerName { get; set; } = string.Empty;

    public string CustomerCode { get; set; } = string.Empty;

    public string Path { get; set; } = string.Empty;

    public List<LabelItemDto> Labels { get; set; } = new();

    /// <summary>
    /// The cast turns each ContactLinks item into a ContactDataDto through that type's own cast. A
    /// null ContactLinks would make Select throw.
    /// </summary>
    public List<ContactDataDto> Contacts { get; set; } = new();

    /// <summary>
    /// Null balance maps to 0, and null text fields such as nickname, ABN and business name map to
    /// empty strings; other fields keep nulls.
    /// </summary>
    public static explicit operator AccountDataDto(
       BraroLio.Portal.Model.Entities.Account acc) =>
           new()
           {
               AccountId = acc.AccountId,
               AccountNumber = acc.AccountNumber,
               AccountName = acc.AccountName,
               AccountStatus = acc.Active ? "Active" : "Inactive",
               AccountBalance = acc.AccountBalance ?? 0,
               SiteCode = acc.SiteCode,
               BillingSingleLineAddress = acc.BillingSingleLineAddress,
               BillingAddressee = acc.BillingAddressee,
               BillingAddressLine = acc.BillingAddressLine,
               BillingAddressLine2 = acc.BillingAddressLine2,
               BillingAddressLine3 = acc.BillingAddressLine3,
               BillingCountry = acc.BillingCountry,
               BillingPostcode = acc.BillingPostcode,
               BillingStateOrTerritory = acc.BillingStateOrTerritory,
               BillingSuburbOrPlaceOrLocality = acc.BillingSuburbOrPlaceOrLocality,
               SiteSingleLineAddress = acc.SingleLineAddress,
               SiteAddressLine = acc.SiteAddressLine,
               SiteAddressLine2 = acc.SiteAddressLine2,
               SiteAddressLine3 = acc.SiteAddressLine3,
               SiteAddressPostCode = acc.SiteAddressPostCode,
               SiteAddressState = acc.SiteAddressState,
               SiteAddressSuburb = acc.SiteAddressSuburb,
               SiteAddressCountry = acc.SiteAddressCountry,
               AbnAcn = acc.AbnAcn ?? string.Empty,
               ActualStartDate = acc.ActualStartDate,
               ActualEndDate = acc.ActualEndDate,
               SiteNickName = acc.SiteNickName ?? string.Empty,
               ParentAccountId = acc.ParentAccountId,
               ParentAccountNumber = acc.ParentAccount?.AccountNumber ?? string.Empty,
               BusinessName = acc.BusinessName ?? string.Empty,
               LastInvoiceAmount = acc.LastInvoiceAmount,
               LastInvoiceDate = acc.LastInvoiceDate,
               CustomerName = acc.Customer?.CustomerName ?? string.Empty,
               CustomerCode = acc.Customer?.CustomerCode ?? string.Empty,
               Path = acc.Path,
               Contacts = acc.ContactLinks.Select(x => (ContactDataDto)x).ToList()
           };
}

/// <summary>
/// A list row for an account; the internal AccountId stays server-side.
/// </summary>
public class AccountItemDto
{
    /// <summary>
    /// Kept out of JSON; clients see UserAccountId instead.
    /// </summary>
    [JsonIgnore]
    public int AccountId { get; set; }
    /// <summary>
    /// The id that clients use in place of the hidden AccountId.
    /// </summary>
    public int UserAccountId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;

    public string AccountStatus { get; set; }

    public string AccountName { get; set; } = string.Empty;

    public string SiteCode { get; set; }

    public string PhysicalAddress { get; set; } = string.Empty;

    public string Suburb { get; set; }

    public string AccountType { get; set; }
    public decimal AccountBalance { get; set; }

    public DateTime ActualStartDate { get; set; }
    public DateTime ActualEndDate { get; set; }
    public List<LabelItemDto> Labels { get; set; } = new();
    public List<ContactDataDto> Contacts { get; set; } = new();

    /// <summary>
    /// Internal search text, never serialised.
    /// </summary>
    [JsonIgnore]
    public string PhysicalAddressQuery { get; set; } = string.Empty;
}

/// <summary>
/// IsHasChild here is a plain settable flag, unlike the computed one on AccountHierarchyDto, so
/// whoever builds this object must set it.
/// </summary>
public class ChildrenAccountDto
{
    public int AccountId { get; set; }

    public string AccountNumber { get; set; } = string.Empty;

    public string PhysicalAddress { get; set; } = string.Empty;

    public string SiteCode { get; set; }

    public bool IsHasChild { get; set; }
}

/// <summary>
/// Only PrimaryContactEmail, PhoneNumber and Mobile have rules in AccountUpdateDtoValidator; the
/// other fields, including BillingAddressDetail, are not checked there.
/// </summary>
public class AccountUpdateDto
{
    public string AccountNumber { get; set; }

    public string SiteNickName { get; set; } = string.Empty;

    public string BillingAddress { get; set; } = string.Empty;
    public int? AccountId { get; set; }

    /// <summary>
    /// Defaults to an empty string, not null, so an instance whose email is never set runs the
    /// email rule and fails NotEmpty.
    /// </summary>
    public string PrimaryContactEmail { get; set; } = string.Empty;

    public string PhoneNumber { get; set; } = string.Empty;

    public string Mobile { get; set; } = string.Empty;

    public string AccessDetails { get; set; }

    public string Hazard { get; set; }

    public AddressUpdateDto BillingAddressDetail { get; set; }

}
public class AccountQueryDto : QueryRequestWithLabels
{
    public string AccountNumber { get; set; }
    public string AccountStatus { get; set; }
    public string Suburb { get; set; }
    public AccountBalance? Balance { get; set; }
    /// <summary>
    /// Dates arrive as raw strings; no parsing or format check happens in this type.
    /// </summary>
    public string FromDate { get; set; }
    public string ToDate { get; set; }
    /// <summary>
    /// Null means no account-number filter, distinct from an empty set.
    /// </summary>
    public HashSet<string> AccountNumbers { get; set; } = null;
    public bool IsChildAccountOnly { get; set; }
}

/// <summary>
/// Adds a Balance rule on top of the rules it inherits from
/// QueryRequestValidator&lt;AccountQueryDto&gt;.
/// </summary>
public class AccountQueryDtoValidator : QueryRequestValidator<AccountQueryDto>
{
    public AccountQueryDtoValidator()
    {
        // Only defined AccountBalance enum values pass; a null Balance passes because IsInEnum
        // ignores nulls.
        RuleFor(n => n.Balance)
            .IsInEnum().WithMessage("Invalid value in Balance. Balance can be ‘Zero’ or ‘Negative’ only");
    }
}

public class AccountQueryByHierarchyDto : QueryRequest
{
    public int? AccountId { get; set; }
}

/// <summary>
/// Every amount and the due date are nullable, so a missing value stays null rather than becoming
/// 0.
/// </summary>
public class AccountSummaryDto
{
    public int AccountId { get; set; }

    public string AccountNumber { get; set; } = string.Empty;

    public decimal? PreviousAmount { get; set; }

    public decimal? LastAmount { get; set; }

    public decimal? EstimatedConsumption { get; set; }

    public DateTime? DueDate { get; set; }

    public decimal? AccountBalance { get; set; }

    public decimal? AccountBalanceOverDue { get; set; }
}

/// <summary>
/// A flat tree node: the parent is referenced by ParentAccountId, not by nesting.
/// </summary>
public class AccountNodeDto
{
    public int AccountId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;

    public string AccountName { get; set; } = string.Empty;

    public string PhysicalAddress { get; set; }

    public string ClassName { get; set; } = string.Empty;

    public string SiteCode { get; set; }

    public bool IsHasChild { get; set; }

    public int? ParentAccountId { get; set; }
}

/// <summary>
/// A recursive tree: each node holds its children in Childs, and leaves have an empty list.
/// </summary>
public class AccountHierarchyDto
{
    public int AccountId { get; set; }

    public string AccountNumber { get; set; } = string.Empty;

    public string AccountName { get; set; } = string.Empty;

    public string PhysicalAddress { get; set; }

    public string SiteCode { get; set; }

    /// <summary>
    /// Derived from Childs, so setting the list to null makes this getter throw.
    /// </summary>
    public bool IsHasChild { get => Childs.Any(); }

    public int? ParentAccountId { get; set; }

    public List<AccountHierarchyDto> Childs { get; set; } = new List<AccountHierarchyDto>();
}

public class AccountUpdateDtoValidator : AbstractValidator<AccountUpdateDto>
{
    public AccountUpdateDtoValidator()
    {
        // A null email skips the rule entirely, but an empty string is rejected by NotEmpty, so
        // clients must send null, not "", to leave the email unchecked.
        When(x => x.PrimaryContactEmail != null, () =>
        {
            // WithMessage applies only to the Must check. Under the default cascade, an empty
            // string fails both NotEmpty and Must, so it produces two messages, one of them
            // FluentValidation's default NotEmpty text.
            RuleFor(x => x.PrimaryContactEmail)
                .NotEmpty().Must(x => IsValidEmail(x ?? string.Empty))
                .WithMessage("Email address is invalid");
        });

        // Null or empty phone and mobile values pass; only a supplied value must satisfy the
        // Australian phone check.
        RuleFor(x => x.PhoneNumber)
            .Must(x => x == null || x == "" || IsValidPhoneNumber(x))
            .WithMessage("�A valid phone number of 10 digits including area code must be provided");

        // Uses the same check as PhoneNumber, so mobile and landline numbers are judged by one
        // rule.
        RuleFor(x => x.Mobile)
            .Must(x => x == null || x == "" || IsValidPhoneNumber(x))
            .WithMessage("�A valid mobile number of 10 digits including area code must be provided");
    }

    /// <summary>
    /// The whole string is passed to a single-address check, so a list is accepted only if that
    /// check accepts it.
    /// </summary>
    public static bool IsValidEmail(string email)
    {
        // The Must wrapper above already turns null into "", so this branch is where an empty
        // email is rejected.
        if (string.IsNullOrEmpty(email))
        {
            return false;
        }

        if (!email.IsValidEmailAddress())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false for null or empty input, so rules that allow a blank value must test for blank
    /// before calling it, as the rules above do.
    /// </summary>
    public static bool IsValidPhoneNumber(string phoneNumber)
    {
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return false;
        }

        if (phoneNumber.IsValidAustralianPhoneNumber())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Validates just one named property, for per-field checks; model must be an AccountUpdateDto
    /// or the cast throws.
    /// </summary>
    public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
    {
        // Only rules whose property name matches propertyName exactly, for example "Mobile", are
        // run. A name that matches no rule runs nothing and comes back valid.
        var result = await ValidateAsync(
            ValidationContext<AccountUpdateDto>.CreateWithOptions((AccountUpdateDto)model,
                x => x.IncludeProperties(propertyName)));
        // Returns an empty sequence on success so callers can treat "no messages" as valid.
        if (result.IsValid)
        {
            return Array.Empty<string>();
        }

        // Only the message text is returned, so the caller cannot tell which rule failed.
        return result.Errors.Select(e => e.ErrorMessage);
    };
}
