/*
 * A customer within an org, with a code, a name, an active flag and an external integer reference.
 * Its user links, accounts and purchase groups start as empty collections, so a new customer can
 * be filled without null checks.
 */
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Customer : IOrgEntity
{
    public int CustomerId { get; set; }

    public int OrgId { get; set; }

    [ForeignKey(nameof(OrgId))]
    public virtual Org? Org { get; set; }

    public string? CustomerCode { get; set; }
    public string? CustomerName { get; set; }
    public bool Active { get; set; }
    public int ExternalIntIdRef { get; set; }

    public virtual List<UserCustomer> UserCustomers { get; set; } = new();
    public virtual List<Account> Accounts { get; set; } = new();
    public virtual ICollection<PurchaseGroup> PurchaseGroups { get; set; } = new List<PurchaseGroup>();
}
