/*
 * A mapping from an account to a child account through a connection. It is valid between StartDate
 * and EndDate, and Multiplier scales the link. It has required navigations to both accounts and to
 * the connection.
 */
using System;

namespace BraroLio.Portal.Model.Entities;

public class AccountChildConnectionMapping
{
    public int AccountChildSiteMappingId { get; set; }

    public int AccountId { get; set; }

    public int ConnectionId { get; set; }

    public int ChildAccountId { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public decimal Multiplier { get; set; }

    public virtual Account Account { get; set; } = null!;

    public virtual Account ChildAccount { get; set; } = null!;

    public virtual Connection Connection { get; set; } = null!;
}
