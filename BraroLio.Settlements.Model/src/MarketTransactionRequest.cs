/*
 * Wraps one transaction of any type with its org and transaction type, and stamps it with the
 * given request time or, when none is passed, the current UTC time at construction.
 */
using System;

using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Portal.Model.Models.ExternalOrgs;

namespace BraroLio.Settlements.Model;

public class MarketTransactionRequest<T>(string org, T transaction, MarketTransactionType type, DateTime? requestDateUtc = null) : IMarketTransactionRequest<T>
{
  public DateTime RequestDateUtc { get; set; } = requestDateUtc ?? DateTime.UtcNow;
  public string Org { get ; set ; } = org;
  public MarketTransactionType Type { get; set; } = type;
  public T Transaction { get; set ; } = transaction;
}
