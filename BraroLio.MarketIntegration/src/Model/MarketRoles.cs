/*
 * Holds role code strings as constants so callers can refer to them by name; each value is a short
 * code, for example LocalRetailer is "LR".
 */
namespace BraroLio.MarketIntegration.Model;


public class MarketRoles
{
    public const string MarketParticipant = "FRMP";
    public const string NetworkServiceProvider = "LNSP";
    public const string LocalRetailer = "LR";
    public const string MeteringDataProviderCategoryD = "MDP";
    public const string MeteringProviderCategoryB = "MPB";
    public const string MeteringDataProviderCategoryC = "MPC";
    public const string ResponsiblePerson = "RP";
    public const string RetailerOfLastResort = "ROLR";
    public const string SecondNetworkServiceProvider = "NSP2";
}
