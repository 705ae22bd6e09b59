/*
 * Carries a customer row for list results together with a short summary of the customer's
 * accounts, built by projecting a Customer query.
 */
using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class CustomerItemDto
{
    public int CustomerId { get; set; }
    public int OrgId { get; set; }
    public string CustomerCode { get; set; }
    public string CustomerName { get; set; }
    public bool Active { get; set; }
    public int? ExternalIntIdRef { get; set; }
    /// <summary>
    /// Returns a deferred projection that does not run until the caller enumerates it. Accounts
    /// keeps only accounts whose Active flag is true, and each is reduced to id, number and name.
    /// </summary>
    public static IQueryable<CustomerItemDto> Select(IQueryable<Customer> source)
            => source.Select(v => new CustomerItemDto
            {
                CustomerId = v.CustomerId,
                OrgId = v.OrgId,
                CustomerCode = v.CustomerCode,
                CustomerName = v.CustomerName,
                Active = v.Active,
                ExternalIntIdRef = v.ExternalIntIdRef,
                Accounts = v.Accounts.Where(n => n.Active).Select(n => new AccountItemDto { AccountId = n.AccountId, AccountNumber = n.AccountNumber, AccountName = n.AccountName }).ToList()
            });
    /// <summary>
    /// Defaults to an empty list, so an item built without the projection still has a usable
    /// collection.
    /// </summary>
    public List<AccountItemDto> Accounts { get; set; } = new List<AccountItemDto>();
}
