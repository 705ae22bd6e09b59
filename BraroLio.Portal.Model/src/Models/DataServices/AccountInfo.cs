/*
 * Immutable record describing one customer account at a site, with optional actual start and end
 * dates.
 */
namespace BraroLio.Portal.Model.Models.DataServices;

public record AccountInfo(
    string OrgCode,
    string CustomerCode,
    string AccountNumber,
    string SiteCode,
    bool Active,
    DateTime? ActualStartDate,
    DateTime? ActualEndDate,
    string ConnectedSites);
