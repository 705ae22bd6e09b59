/*
 * Models a tree of accounts in which each record carries balances, site details and billing
 * details, and Children link it to sub-accounts. The recursive methods walk Children only, never
 * Parent, so each result covers the called node and everything below it. SetCustomer pushes one
 * Customer down the whole subtree. AbstractMarketConfig declares six abstract string properties
 * that subclasses must supply.
 */
using System.Diagnostics.CodeAnalysis;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public abstract class AbstractMarketConfig
{
    public abstract string Site { get; set; }
    public abstract string MDP { get; set; }
    public abstract string TNI { get; set; }
    public abstract string FRMP { get; set; }
    public abstract string LR { get; set; }
    public abstract string DLFCODE { get; set; }
}

public class AccountRecordDto
{
    public int Id { get; set; }
    public DateTime ActualStartDate { get; set; }
    public DateTime ActualEndDate { get; set; }
    public decimal Balance { get; set; }
    public decimal BalanceOverDue { get; set; }
    public int? ParentAccountId { get; set; }
    public string AccountNumber { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public bool IsRoot { get; private set; }
    public string Nmi { get; set; } = string.Empty;
    public string? SiteAddressLine { get; set; }
    public string? SiteAddressLine2 { get; set; }
    public string? SiteAddressLine3 { get; set; }
    public string? SiteSuburbOrPlaceOrLocality { get; set; }
    public string? SiteStateOrTerritory { get; set; }
    public string? SitePostcode { get; set; }
    public string? SiteCountry { get; set; }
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
    public AccountRecordDto? Parent { get; set; }
    public List<AccountRecordDto> Children { get; set; } = [];
    /// <summary>
    /// True only when Nmi is non-blank, Nmi is not "NOSITE" in any letter case, and Name does not
    /// start with "Occupier" in any case.
    /// </summary>
    public bool IsSiteAndNotOccupier => !(Nmi ?? string.Empty).Equals("NOSITE", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrWhiteSpace(Nmi) && !Name.StartsWith("Occupier", StringComparison.OrdinalIgnoreCase);
    /// <summary>
    /// Counts this node plus all nodes beneath it. For example, a root with two childless children
    /// gives 1 + (1 + 1) = 3.
    /// </summary>
    public int Descendants()
    {
        return 1 + Children.Sum(x => x.Descendants());
    }

    /// <summary>
    /// Counts the levels on the longest downward path. A childless node gives 1, and a root whose
    /// only child has one child gives 3.
    /// </summary>
    public int Depth()
    {
        return 1 + (Children.Count > 0
            ? Children.Max(x => x.Depth())
            : 0);
    }
    /// <summary>
    /// Flattens the subtree depth first: this node comes first, then each child's subtree in
    /// Children order.
    /// </summary>
    public List<AccountRecordDto> GetMySelfAndDescendants()
    {
        var list = new List<AccountRecordDto> { this };
        foreach (var childNode in Children)
        {
            list.AddRange(childNode.GetMySelfAndDescendants());
        }
        return list;
    }

    public Customer? Customer { get; private set; }
    /// <summary>
    /// Only the node called directly receives the isRoot argument; every descendant is set to
    /// false.
    /// </summary>
    public void SetCustomer(Customer customer, bool isRoot = false)
    {
        IsRoot = isRoot;
        Customer = customer;
        foreach (var child in Children)
        {
            child.SetCustomer(customer, false);
        }
    }
    public Entities.Account? Account { get; set; }
    public decimal TotalBalance()
    {
        return Balance + Children.Sum(x => x.TotalBalance());
    }

    /// <summary>
    /// Returns 0 when this subtree's total balance is 0 or less. Otherwise it adds this node's
    /// overdue to each child's own TotalOverDue, and each child repeats the check for itself. For
    /// example, a root with balance 100 and overdue 20, plus one child with balance -50 and overdue
    /// 10, gives 20, because the child's own total is -50.
    /// </summary>
    public decimal TotalOverDue()
    {
        if (TotalBalance() <= 0) return 0;
        return BalanceOverDue + Children.Sum(x => x.TotalOverDue());
    }
}
