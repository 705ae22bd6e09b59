/*
 * Gathers the role, master, register and stream lists for one Nmi, with parent-site, child-site
 * and unknown-Nmi flags; lists start empty and flags false.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs.MsatsModels;

public class TaldazaMarketConfig
{
    public List<NmiRole> StandingDataRoles { get; set; } = [];
    public List<NmiMaster> StandingDataMaster { get; set; } = [];
    public List<StandingDataRegister> MetersRegisters { get; set; } = [];
    public List<StandingDataStream> Streams { get; set; } = [];

    public string? Nmi { get; set; }
    public bool IsParentSite { get; set; } = false;
    public bool IsChildSite { get; set; } = false;
    public string? ParentNmi { get; set; }

    public bool NmiUnknown { get; set; } = false;

    /// <summary>
    /// ParentSite and ChildSites nest configs into a tree and are set independently of the flags
    /// and ParentNmi.
    /// </summary>
    public TaldazaMarketConfig? ParentSite { get; set; }
    public List<TaldazaMarketConfig> ChildSites { get; set; } = [];
}
