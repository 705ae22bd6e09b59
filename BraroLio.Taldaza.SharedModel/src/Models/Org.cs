/*
 * Organisation record holding its code, name, server location, master and organisation database
 * names, service code, allowed tenants as text, and flags for test, portal core and master status.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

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
