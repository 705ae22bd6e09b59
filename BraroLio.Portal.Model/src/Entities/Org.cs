/*
 * An organisation: code, name, server location, master and org database names, a service code,
 * test and portal flags, allowed tenants and an optional external org id. It is the parent of the
 * org-scoped collections: accounts, calendars, connections, customers, groups, memberships, users,
 * invoices, payments, statements, labels, files, purchase groups and settings.
 */
using System;
using System.Collections.Generic;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Org 
{
    public int OrgId { get; set; }

    /// <summary>
    /// Has no initializer, so it is null until assigned, unlike the null!-initialised strings
    /// below.
    /// </summary>
    public string OrgCode { get; set; }

    public string OrgName { get; set; } = null!;

    public string? ServerLocation { get; set; } = null!;

    public string MasterDb { get; set; } = null!;

    public string ServiceCode { get; set; } = null!;

    public string OrgDb { get; set; } = null!;

    public bool IsTest { get; set; }

    public bool IsPortalCore { get; set; }

    public bool IsOrgMaster { get; set; }

    /// <summary>
    /// AllowedTenants is a single nullable string, not a collection.
    /// </summary>
    public string? AllowedTenants { get; set; }

    public Guid? AlsalioOrgId { get; set; }

    /// <summary>
    /// Each collection starts as an empty List, so code can add to it or iterate it before anything
    /// is loaded.
    /// </summary>
    public virtual ICollection<Account> Accounts { get; set; } = new List<Account>();

    public virtual ICollection<Calendar> Calendars { get; set; } = new List<Calendar>();

    public virtual ICollection<Connection> Connections { get; set; } = new List<Connection>();

    public virtual ICollection<Customer> Customers { get; set; } = new List<Customer>();

    public virtual ICollection<FileRequestDownload> FileRequestDownloads { get; set; } = new List<FileRequestDownload>();

    public virtual ICollection<Grant> Grants { get; set; } = new List<Grant>();

    public virtual ICollection<Group> Groups { get; set; } = new List<Group>();

    public virtual ICollection<Invitation> Invitations { get; set; } = new List<Invitation>();

    public virtual ICollection<Invoice> Invoices { get; set; } = new List<Invoice>();

    public virtual ICollection<Label> Labels { get; set; } = new List<Label>();

    public virtual ICollection<Membership> Memberships { get; set; } = new List<Membership>();

    public virtual ICollection<Payment> Payments { get; set; } = new List<Payment>();

    public virtual ICollection<ReplicationJobNode> ReplicationJobNodes { get; set; } = new List<ReplicationJobNode>();

    public virtual ICollection<Statement> Statements { get; set; } = new List<Statement>();

    public virtual ICollection<User> Users { get; set; } = new List<User>();

    
    public virtual ICollection<PortalFile> PortalFiles { get; set; } = new List<PortalFile>();

    public virtual ICollection<PurchaseGroup> PurchaseGroups { get; set; } = new List<PurchaseGroup>();

    public virtual ICollection<OrgSetting> OrgSettings { get; set; } = new List<OrgSetting>();
}
