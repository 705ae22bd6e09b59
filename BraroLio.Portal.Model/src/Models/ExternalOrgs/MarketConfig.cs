/*
 * Describes a metered site's market setup: participant roles, loss factor, region, status, its
 * register streams and any child sites. SettlementDirection compares a participant code with the
 * FRMP and LR roles to give a sign for settled values. SettlementDirectionWithValue narrows that
 * sign so it is never zero. MeterTypeCode takes the first letter of the first Interval or
 * Consumption stream type.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class BillingSite
{
    public string Nmi { get; set; } = string.Empty;
    public string CheckSumValue { get; set; } = string.Empty;
}

public class MarketConfig : AbstractMarketConfig
{
    public override string Site { get; set; } = string.Empty;
    public DateTime Date { get; set; }
    public override string MDP { get; set; } = string.Empty;
    public override string TNI { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public string? ParentEmbeddedNetworkIdentifier { get; set; }
    public string? ChildEmbeddedNetworkIdentifier { get; set; }
    public string Region { get; set; } = string.Empty;
    public override string FRMP { get; set; } = string.Empty;
    public override string LR { get; set; } = string.Empty;
    public string LNSP { get; set; } = string.Empty;
    public string NmiClassificationCode { get; set; } = string.Empty;
    public override string DLFCODE { get; set; } = string.Empty;
    public decimal DlfValue { get; set; } = 1M;
    public string Status { get; set; } = string.Empty;
    public List<MarketConfigStream> Profiles { get; set; } = [];
    public List<MarketConfig> Children { get; set; } = [];
    public decimal UFEF { get; set; }
    /// <summary>
    /// The type match ignores case, but the letter keeps the stored casing, so a type of "interval"
    /// gives 'i'. When no stream matches, the result is a space.
    /// </summary>
    public char MeterTypeCode => Profiles.Where(x => new[] { "Interval", "Consumption" }.Contains(x.Type, StringComparer.OrdinalIgnoreCase)).FirstOrDefault()?.Type[0] ?? ' ';
    public bool IsParentNetwork => !string.IsNullOrWhiteSpace(ParentEmbeddedNetworkIdentifier);
    public string? ParentSite { get; set; }
    public bool ChildSite { get; set; }
    public string Customer { get; set; } = string.Empty;
    public string CustomerName { get; set; } = string.Empty;
    public ProductDefn SwapProduct { get; set; } = new ProductDefn();
    /// <summary>
    /// Only the exact, case-sensitive status "A" counts as active.
    /// </summary>
    public bool ActiveSite => Status == "A";

    /// <summary>
    /// Indicates the direction of settlement for an active participant.
    /// 1 : Participant is on the FRMP (exporter)
    /// -1 : Participant is on the LR (importer)
    /// 0 : Inactive NMI
    /// </summary>
    /// <param name="participant">A code assigned by AEMO to a role that is responsible for some function. Below are Retailer Codes</param>
    /// <returns>1, -1, or 0</returns>
    public int SettlementDirection(string participant)
    {
        // Only status "X" returns 0 at once; any other status, including ones other than "A",
        // still goes through the role checks.
        if (Status == "X")
            return 0;
        // Role codes match ignoring case, and a participant holding both FRMP and LR, or neither,
        // gets 0. For example, FRMP "abc", LR "xyz" and participant "ABC" give 1.
        if(FRMP.Equals(participant, StringComparison.OrdinalIgnoreCase) && !LR.Equals(participant, StringComparison.OrdinalIgnoreCase))
            return 1;
        if(LR.Equals(participant, StringComparison.OrdinalIgnoreCase) && !FRMP.Equals(participant, StringComparison.OrdinalIgnoreCase))
            return -1;

        return 0;
    }

    public int SettlementDirectionWithValue(string participant)
    {
        // Both 0 and 1 map to 1, so only a participant that holds LR alone flips the sign.
        return SettlementDirection(participant) == -1 ? -1 : 1;
    }

    public class MarketConfigStream
    {
        public decimal Adl { get; set; }
        public string Channel { get; set; } = string.Empty;
        public string Profile { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public MarketConfigRegister? Register { get; set; }
    }

    public class MarketConfigRegister
    {
        public string SerialNumber { get; set; } = string.Empty;
        public string RegisterId { get; set; } = string.Empty;
        public string Suffix { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string Tariff { get; set; } = string.Empty;
    }
}
