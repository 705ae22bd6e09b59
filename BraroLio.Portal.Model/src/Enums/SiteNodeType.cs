/*
 * Names the kinds of node shown for a site, numbered from LNSP at 0 to Meter at 9, with
 * Description text for display.
 */
using System.ComponentModel;

namespace BraroLio.Portal.Model.Enums;
/// <summary>
/// Descriptions give display text, which differs from several member names.
/// </summary>
public enum SiteNodeType
{
    [Description("Network")]
    LNSP = 0,
    [Description("Meter Coordinator")]
    RP,
    [Description("Meter Data Provider")]
    MDP,
    [Description("MPB")]
    MPB,
    [Description("SiteInfo")]
    SiteInfo,
    /// <summary>
    /// The three aliases carry no Description, so attribute lookup by their name finds none.
    /// </summary>
    SiteInformation = SiteInfo,
    [Description("ConnetionDetails")]
    ConnetionDetails,
    ConnectionDetails = ConnetionDetails,
    [Description("SiteType")]
    SiteType,
    HouseInformation = SiteType,
    [Description("StandingDataStreams")]
    StandingDataStreams,
    [Description("EmbeddedNetwork")]
    EmbeddedNetwork,
    [Description("Meter")]
    Meter,
}
