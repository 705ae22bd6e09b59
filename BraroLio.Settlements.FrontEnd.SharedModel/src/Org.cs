/*
 * Holds an organisation's identity, database and server settings, and flags as a plain settable
 * property bag, with no behaviour of its own.
 */
namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class Org
{
    public int OrgId { get; set; }

    public string OrgCode { get; set; }

    public string OrgName { get; set; }

    public string ServerLocation { get; set; }

    public string MasterDb { get; set; }

    public string ServiceCode { get; set; }

    public string OrgDb { get; set; }

    public bool IsTest { get; set; }

    public bool IsPortalCore { get; set; }

    public bool IsOrgMaster { get; set; }

    public string AllowedTenants { get; set; }
}
